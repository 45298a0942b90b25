/*
 * Runs the daily challenge screen. On start it refreshes the shared UI, shows the daily UI, adds
 * the daily tutorial when needed and fades in last. Escape returns to the main scene, and pause
 * and quit go to ApplicationController.
 */
using UnityEngine;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;

public class DailySceneManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        UIManager.Instance.RefreshUI();

        DailySceneUIManager.Instance.ShowUI();

        // The tutorial prefab is created only while the saved flag is false, and before the
        // fade-in, so it is already present when the screen appears.
        if (!UserData.Instance.GetService().IfDailyUITutorialCompleted)
        {
            Instantiate(Resources.Load(PrefabRes.TutorialDailyUI));
        }

        Transition.Instance.gameObject.GetComponent<Transition>().PlayFadeInAnim();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("escape clicked");
            SceneSwitch.Instance.SwitchToMainScene("DailyScene");
        }
    }

    void OnApplicationPause(bool isPause)
    {
        Debug.Log("###DailyScene OnApplicationPause");
        ApplicationController.ProcessApplicationPause(isPause);
    }

    void OnApplicationQuit()
    {
        ApplicationController.ProcessApplicationQuit();
    }
}
