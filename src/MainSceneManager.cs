/*
 * Controls the main menu scene. Awake sets fullscreen, sizes the camera and copies any TestConfig
 * overrides into the saved user data. Start refreshes and shows the UI and may fetch Facebook
 * data. It then plays a fade-in unless the game arrived from startup into the scene named
 * "MainScene", drops the logo in and starts background music. Update opens the quit dialog on
 * Escape, and the pause and quit events are forwarded to ApplicationController.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using System.Threading;
using DG.Tweening;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;
using ElbeLor.Pelnoro.Conf;
using UnityEngine.SceneManagement;

public class MainSceneManager : MonoBehaviour {

    bool adDisplayed;

    GameObject transition;

    public GameObject Logo;


	// Use this for initialization

	void Awake()
    {
        // TestConfig values replace saved data only when set: level above 1, coin or
        // ExtraWordLevel above 0. A level override writes both CurrentLevel and Level.
        UnityEngine.Screen.fullScreen = true;
        AdjustScreen();

        if (TestConfig.Instance.level > 1) {
            UserData.Instance.GetService().CurrentLevel = TestConfig.Instance.level;
            UserData.Instance.GetService().Level = TestConfig.Instance.level;
        }

        if (TestConfig.Instance.coin > 0) { 
            UserData.Instance.GetService().Coin = TestConfig.Instance.coin;
        }

        if (TestConfig.Instance.ExtraWordLevel > 0) {
            UserData.Instance.GetService().LevelExtraWordFound = TestConfig.Instance.ExtraWordLevel;
        }

    }

    void Start()
    {
        Debug.Log("Main Scene Start from scene" + GlobalVariables.fromScene);
        Debug.Log("Is first time enter: " + GlobalVariables.FirstEnter);
        
        adDisplayed = false;

        UIManager.Instance.RefreshUI();

        CheckIfRecovered();

        if (!UserData.Instance.GetService().GetUpdatedUsersAchievement)
        {
            AchievementManager.Instance.CheckAchievementProgressForPreviousVersion();
        }

        MainSceneUIManager.Instance.ShowUI();

        if (TestConfig.Instance.Silence)
        {
            AudioManager.Instance.SetAudioEffectMute(true);
            AudioManager.Instance.SetAudioMusicMute(true);
        }

        // Only the arrival from the startup scene, which sets fromScene to "LogoScene", shows the
        // "GameStart" interstitial, after 0.6 seconds.
        if(GlobalVariables.fromScene == "LogoScene") {
            Timer.Schedule(this, 0.6f, () =>
            {
                ElbeLorAdManager.Instance.ShowInterstitial("GameStart");
               
            });
        }

        // The empty branch skips the fade-in only for the startup-to-"MainScene" route; every
        // other arrival plays it.
        if (SceneManager.GetActiveScene().name == "MainScene" && GlobalVariables.fromScene == "LogoScene")
        {

        }
        else
        {
            Transition.Instance.GetComponent<Transition>().PlayFadeInAnim();
        }

        PlayLogoAnime();

        AudioManager.Instance.PlayAudioMusic("background");

    }

    void PlayLogoAnime()
    {   
        // The logo starts 8 units above its placed position, with x forced to 0, and eases back to
        // that position in 0.5 seconds with an OutBack overshoot.
        Vector3 pos = Logo.transform.position;
        Logo.transform.position = new Vector3(0, pos.y+8, pos.z);
        Logo.SetActive(true);
        Logo.transform.DOMove(pos , 0.5f).SetEase(Ease.OutBack);
    }

    void CheckIfRecovered()
    {
        // Data is fetched only when FacebookUtilities exists, a login is present and RecoveredData
        // is still false.
        if (FacebookUtilities.Instance != null && FacebookUtilities.Instance.CheckFacebookLogin() && !UserData.Instance.GetService().RecoveredData)
        {
            FacebookUtilities.Instance.GetAllData();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Debug.Log("escape clicked");
            // While any dialog is open, Escape is ignored, so the quit dialog never opens over
            // another dialog.
            if (!DialogManager.Instance.IsDialogShowing())
            {
                AudioManager.Instance.PlayAudioEffect("button_click");
                Debug.Log("escape clicked");
                DialogManager.Instance.ShowDialog("QuitDlg");
            }

        }

        if (Input.GetKey(KeyCode.Home))
        {
            Debug.Log("###home clicked");

        }

        if (Input.GetKey(KeyCode.Menu))
        {
            Debug.Log("###menu clicked");
        }

    }

  

   

    public void AdjustScreen()
    {
        // Uses the same formula as InitGame.AdjustScreen, keeping the visible width at 7.2 world
        // units.
        Camera.main.orthographicSize = 3.6f * (UnityEngine.Screen.height * 1.0f / UnityEngine.Screen.width);
    }

    void OnApplicationPause(bool isPause)
    {
        Debug.Log("###MainScene OnApplicationPause");
        ApplicationController.ProcessApplicationPause(isPause);
    }

    void OnApplicationQuit()
    {
        Debug.Log("on applicaiton quit");
        ApplicationController.ProcessApplicationQuit();
    }

}
