/*
 * Drives the startup scene. Awake loads configs, SDK and saved user data. Start begins the loading
 * spinner, resets some globals, starts an asynchronous Firebase dependency check and, after a
 * 0.1-second timer, starts AsyncLoad and CheckVersion side by side. AsyncLoad instantiates shared
 * prefabs and dialogs, spreading them over frames, and then loads build scene 2 or scene 1,
 * depending on GlobalVariables.FirstEnter. CheckVersion fetches a version string and sets the
 * update flags; nothing orders it against AsyncLoad, so it may finish before or after the next
 * scene starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Conf;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UObject = UnityEngine.Object;
using ElbeLor.GameEngine.Libs.Log;

using UnityEngine.Networking;
using Facebook.Unity;

using UTask = System.Threading.Tasks.Task;
using Firebase;
using Firebase.Analytics;

public class InitGame : MonoBehaviour
{
	/// <summary>
	/// Holds the pending scene load for whichever load coroutine runs; both write to this one
	/// field.
	/// </summary>
	private AsyncOperation asyncMainScene;

    /// <summary>
    /// Keeps UnavailableOther until the Firebase dependency check completes.
    /// </summary>
    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

    /// <summary>
    /// Runs before Start, so configs, the SDK and saved user data are ready before Start and the
    /// coroutines read UserData.
    /// </summary>
    void Awake()
    {
        ConfigManager.LoadConfigs();
        SdkManager.InitSDK();
        UserData.Instance.Load();

        LogManager.Debug(LogTags.GENERAL, "***********   Game Init   ************");
        //INITIALIZE SOME BASIC VARIABLES AND SETTINGS
        Input.multiTouchEnabled = false;
        Application.targetFrameRate = 60;
        AdjustScreen();



    }

    void Start()
    {
        //Loading Image
        Hashtable ht = new Hashtable();
        // iTween treats the rotation amount as whole turns, so z = -1 with time 2.4 and a looping
        // linear ease gives one full turn about z every 2.4 seconds, repeated.
        ht.Add("z", -1);
        ht.Add("time", 2.4);
        ht.Add("easeType", iTween.EaseType.linear);
        ht.Add("loopType", "loop");

        GameObject bgObj = GameObject.Find("LoadingImg");
        iTween.RotateBy(bgObj, ht);


        GlobalVariables.RewardRecallDay = 0;
        GlobalVariables.DialogOpenList = new Queue<String>();

        GlobalVariables.updateText = string.Empty;
        Debug.Log("Is First Enter " + GlobalVariables.FirstEnter);

        
        Debug.Log("Remove Ads " + UserData.Instance.GetService().RemoveAdPurchased);
        // The async result decides whether analytics is set up; if dependencies are missing, only
        // an error is logged and startup goes on.
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                InitializeFirebase();
            }
            else
            {
                UnityEngine.Debug.LogError(
                  "Could not resolve all Firebase dependencies: " + dependencyStatus);

            }
        });
        // Both coroutines start in the same callback on this component, so they run interleaved
        // and neither waits for the other.
        Timer.Schedule(this, 0.1f, () =>
        {
            StartCoroutine(AsyncLoad());
            StartCoroutine(CheckVersion());
        });

    }

    void InitializeFirebase()
    {
        UnityEngine.Debug.Log("Enabling data collection.");
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

        // Set the user's sign up method.
        UnityEngine.Debug.Log("Set user properties.");
    
        // The sign-up-method user property is always set to the fixed value "Google".
        FirebaseAnalytics.SetUserProperty(
          FirebaseAnalytics.UserPropertySignUpMethod,
          "Google");
        
    }


    /// <summary>
    /// Requests the version string and waits for the request to finish. Given "12#1#Please update",
    /// newVersion is 12 and the force field is 1, so ForceUpdate is set. If 12 exceeds
    /// GeneralConfig.Version and FoundNewVersion is not already 12, ShowUpdate is set and 12 is
    /// stored, so each new version prompts only once.
    /// </summary>
    IEnumerator CheckVersion()
    {
        using UnityWebRequest www = UnityWebRequest.Get(NetworkConfig.GetVersionURL);
        yield return www.Send();

        var rawData = www.downloadHandler.text;
        
        // Expected format is "version#force#text"; any other body leaves the update flags as
        // they are.
        if (rawData != null && rawData != string.Empty && rawData != "null" && System.Text.RegularExpressions.Regex.IsMatch(rawData, @"^\d+#\d+#")) {
            // The regex guarantees two '#' separators, so version_data[2] exists even when the
            // text is empty. Text that contains a further '#' is cut at it, and a version number
            // too large for int makes int.Parse throw.
            string[] version_data = rawData.Split('#');
            int newVersion = int.Parse(version_data[0]);
            int forceUpdate = int.Parse(version_data[1]);
            GlobalVariables.updateText = version_data[2];
            Debug.Log("New Version " + newVersion);
            Debug.Log("Current Version " + GeneralConfig.Version);
            Debug.Log("Already show update version " + UserData.Instance.GetService().FoundNewVersion);
            Debug.Log("updateText " + GlobalVariables.updateText);
            if (newVersion > GeneralConfig.Version && UserData.Instance.GetService().FoundNewVersion != newVersion)
            {
                GlobalVariables.ShowUpdate = true;
                UserData.Instance.GetService().FoundNewVersion = newVersion;
                Debug.Log("Show Need Update " + GlobalVariables.ShowUpdate.ToString());
            }

            if (forceUpdate == 1)
            {
                GlobalVariables.ForceUpdate = true;
            }
            else
            {
                GlobalVariables.ForceUpdate = false;
            }   
        }

        // Runs whether or not the fetch matched, recording the current version the first time each
        // saved field is still 0.
        if (UserData.Instance.GetService().StartVersion == 0)
        {
            UserData.Instance.GetService().StartVersion = GeneralConfig.Version;
        }

        if (UserData.Instance.GetService().PreviousVersion == 0)
        {
            UserData.Instance.GetService().PreviousVersion = GeneralConfig.Version;
        }    
    }

    IEnumerator AsyncLoad()
    {
        Transform MyGameObj = GameObject.Find("MyGame").transform;

        AchievementManager.Init();
        yield return null;
        //do scene initialize base data load

        GameObject audio = Instantiate(Resources.Load<GameObject>("Prefabs/Common/AudioManager"));
        // Yielding null after each instantiation spreads the work over frames. Only the audio,
        // transition and scene-switcher objects are placed under "MyGame"; the canvases and scene
        // UIs stay at the scene root.
        audio.transform.SetParent(MyGameObj);
        yield return null;
        GameObject sceneTransition = Instantiate(Resources.Load<GameObject>("Prefabs/Common/SceneTransition"));
        sceneTransition.transform.SetParent(MyGameObj);
        yield return null;
        GameObject sceneSwitch = Instantiate(Resources.Load<GameObject>("Prefabs/Common/sceneSwitcher"));
        sceneSwitch.transform.SetParent(GameObject.Find("MyGame").transform);
        yield return null;
        GameObject topCanvas = Instantiate(Resources.Load<GameObject>("Prefabs/Common/TopCanvas"));
        yield return null;

        GameObject mainScene = Instantiate(Resources.Load<GameObject>("Prefabs/UI/MainSceneUI"));
        yield return null;

        GameObject gameScene = Instantiate(Resources.Load("Prefabs/UI/GameSceneUI")) as GameObject;
        yield return null;

        GameObject chapSceneUI = Instantiate(Resources.Load<GameObject>("Prefabs/UI/ChapterSceneUI"));
        yield return null;

        GameObject challengeSceneUI = Instantiate(Resources.Load<GameObject>("Prefabs/UI/DailySceneUI"));
        yield return null;

        GameObject dialogs = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Dialogs/Dialogs"));
        yield return null;

        GameObject maskDlg = Instantiate(Resources.Load("Prefabs/UI/Dialogs/MaskDlg")) as GameObject;
        yield return null;

        // Creates one dialog per frame, each inside the Dialogs instance made above.
        foreach (var dlg in DialogManager.Instance.GameDialogs)
        {
            DialogManager.Instance.CreateDialog(dialogs, dlg);
            yield return null;
        }

        // The tutorial manager is created only while the saved TutorialProgress is below 7, and it
        // is placed under MyGame/UI.
        if (UserData.Instance.GetService().TutorialProgress < 7)
        {
            GameObject tutorial = Instantiate(Resources.Load("Prefabs/UI/TutorialManager")) as GameObject;
            tutorial.transform.SetParent(MyGameObj.Find("UI"));
        }

    
        GlobalVariables.SuperSaleDisplayed = false;

        Debug.Log("notification enabled " + UserData.Instance.GetService().NotificationEnabled);
        Debug.Log("super sale cd start timestamp " + UserData.Instance.GetService().SaleCDStartTimeStamp);

        NotificationManager.RegisterForNotification();
        NotificationManager.UnregisterAllNotifications();

        Debug.Log("init spinned " + UserData.Instance.GetService().Spinned);

        DialogManager.Instance.CloseAllDialogs();

		// Encodes the title texture to PNG and writes it to myImage.png under persistentDataPath,
		// replacing the file on every launch.
		Texture2D img = Resources.Load<Texture2D>("Textures/Bg/title");
		byte[] bytes = img.EncodeToPNG();
		var imgPath = System.IO.Path.Combine(Application.persistentDataPath, "myImage.png");
		System.IO.File.WriteAllBytes(imgPath, bytes);

        // The chosen load runs as its own coroutine, so AsyncLoad does not wait for the scene to
        // finish loading before it ends.
        if (GlobalVariables.FirstEnter)
        {
            //load the Game Scene
            StartCoroutine(LoadGameScene());
        }
        else
        {
            StartCoroutine(LoadMainScene());
        }

        yield return null;
    }

   

   
    /// <summary>
    /// With allowSceneActivation false, Unity keeps progress at 0.9 once the load is ready. At that
    /// point fromScene is set to "LogoScene" and activation is allowed, so the new scene's Start
    /// already sees it, and isDone turns true to end the loop.
    /// </summary>
    IEnumerator LoadMainScene()
    {
        Debug.Log("LoadMainScene");
        asyncMainScene = SceneManager.LoadSceneAsync(1);
        asyncMainScene.allowSceneActivation = false;

        while (!asyncMainScene.isDone)
        {
            Debug.Log("asyncMainScene.progress " + asyncMainScene.progress);
            if (asyncMainScene.progress == 0.9f)
            {
                GlobalVariables.fromScene = "LogoScene";
                asyncMainScene.allowSceneActivation = true;
            }
            yield return null;

        }

        yield return asyncMainScene;
    }

	/// <summary>
	/// Follows the same activation sequence as LoadMainScene, but loads build scene 2.
	/// </summary>
	IEnumerator LoadGameScene()
	{
		asyncMainScene = SceneManager.LoadSceneAsync(2);
		asyncMainScene.allowSceneActivation = false;

		while (!asyncMainScene.isDone) {
            Debug.Log("asyncMainScene.progress " + asyncMainScene.progress);
            if (asyncMainScene.progress == 0.9f)
			{
                GlobalVariables.fromScene = "LogoScene";
                asyncMainScene.allowSceneActivation = true;
			}
			yield return null;

		}
			
		yield return asyncMainScene;
	}

    /// <summary>
    /// Sets the orthographic half-height to 3.6 times height/width, which keeps the visible width
    /// at 7.2 world units. A 1080x1920 screen gives 3.6*1.778 = 6.4.
    /// </summary>
    public void AdjustScreen()
    {
        Camera.main.orthographicSize = 3.6f * (Screen.height * 1.0f / Screen.width);
    }
}
