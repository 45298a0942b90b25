/*
 * Changes scenes behind a fade. Each switch starts the Transition fade-out, then after 0.6 s
 * records an origin in GlobalVariables.fromScene and loads the target scene. Awake stores the
 * singleton and finds the object tagged Transition, so that object must exist when this component
 * wakes.
 */
using ElbeLor.Pelnoro.Core;
using UnityEngine;
using UnityEngine.SceneManagement;



public class SceneSwitch : MonoBehaviour
{
    private static SceneSwitch instance;
    private GameObject transition;
    public static SceneSwitch Instance
    {
        get { return instance; }
    }
    private void Awake()
    {
        instance = this;
        transition = GameObject.FindGameObjectWithTag("Transition");
    }

    public void SwitchToChapterScene(string from)
    {
        transition.GetComponent<Transition>().PlayFadeOutAnim();
        Timer.Schedule(this, 0.6f, () =>
        {
            GlobalVariables.fromScene = from;
            SceneManager.LoadScene("ChapterScene");
        });
        // The save runs immediately, before the timer fires and before the scene load.
        UserData.Instance.Save();
    }

    public void SwitchToMainScene(string from)
    {
        transition.GetComponent<Transition>().PlayFadeOutAnim();
        Timer.Schedule(this, 0.6f, () =>
        {
            GlobalVariables.fromScene = from;
            SceneManager.LoadScene("MainScene");
        });
    }

    public void SwitchToDailyScene()
    {
        transition.GetComponent<Transition>().PlayFadeOutAnim();
        Timer.Schedule(this, 0.6f, () =>
        {
            // The name is read when the timer fires, which is still the scene being left.
            GlobalVariables.fromScene = SceneManager.GetActiveScene().name;
            SceneManager.LoadScene("DailyScene");
        });
    }
}
