/*
 * Runs the chapter screen. On start it refreshes the shared UI, shows the chapter UI and then
 * fades the scene in. Escape switches back to the main scene, naming ChapterScene as the source,
 * and pause and quit are passed on to ApplicationController.
 */
using UnityEngine;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;

public class ChapterSceneManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        UIManager.Instance.RefreshUI();

        ChapterSceneUIManager.Instance.ShowUI();

        Transition.Instance.gameObject.GetComponent<Transition>().PlayFadeInAnim();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("escape clicked");
            SceneSwitch.Instance.SwitchToMainScene("ChapterScene");
        }
    }

    void OnApplicationPause(bool isPause)
    {
        Debug.Log("###ChapterScene OnApplicationPause");
        ApplicationController.ProcessApplicationPause(isPause);
    }

    void OnApplicationQuit()
    {
        ApplicationController.ProcessApplicationQuit();
    }
}
