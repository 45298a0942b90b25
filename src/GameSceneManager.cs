/*
 * Sets up the game scene. Start sizes the camera, refreshes and shows the UI, fades in, starts the
 * music, and 0.05 seconds later calls GameLogic.StartGame. Escape opens settings when no dialog or
 * tutorial is showing, and pause and quit events go to ApplicationController.
 */
using UnityEngine;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;

public class GameSceneManager : MonoBehaviour
{
    public GameObject rewardCoin;

    private void Awake()
    {
        Screen.fullScreen = true;
    }

    // Use this for initialization
    void Start()
    {

        AdjustScreen();
        UIManager.Instance.RefreshUI();

        GameSceneUIManager.Instance.ShowUI();

        Transition.Instance.gameObject.GetComponent<Transition>().PlayFadeInAnim();
        AudioManager.Instance.PlayAudioMusic("background");

        Timer.Schedule(this, 0.05f, () =>
        {
            GameLogic.Instance.StartGame();
        });
      
    }

    public void AdjustScreen()
    {
        // Keeps the visible width fixed at 7.2 world units. For a 1080 by 1920 portrait screen the
        // size is 3.6 × 1920/1080 = 6.4, and half the width is 6.4 × 1080/1920 = 3.6.
        Camera.main.orthographicSize = 3.6f * (Screen.height * 1.0f / Screen.width);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !DialogManager.Instance.IsDialogShowing() && !GlobalVariables.ShowingTutorial)
        {
            Debug.Log("escape clicked");
            
            DialogManager.Instance.ShowDialog("GameSettingDlg");

        }
    }

    void OnApplicationPause(bool isPause)
    {
        Debug.Log("###GameScene OnApplicationPause");
        ApplicationController.ProcessApplicationPause(isPause);
    }

    void OnApplicationQuit()
    {
        ApplicationController.ProcessApplicationQuit();
    }

    void OnEnable()
    {
       
    }
}
