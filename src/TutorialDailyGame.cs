/*
 * Drives the daily game tutorial, which asks the player to play the butterfly word. Show activates
 * the object after 0.4 s; Start then fills in the prompt, blocks the buttons, sets the global
 * tutorial flag and puts a mask over the pan. ShowStepTwo removes the pan mask and saves
 * completion. FinishTutorial undoes the blocking and the flag and destroys the object, after which
 * Instance is null.
 */
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDailyGame : MonoBehaviour
{
    private static TutorialDailyGame instance;
    public static TutorialDailyGame Instance
    {
        get
        {
            return instance;
        }
    }

    public GameObject mask;
    public GameObject panMask;

    public GameObject info1, info2;

    public Text infoText;
    void Awake()
    {
        instance = this;
        UpdateCamera();
    }

    void OnEnable()
    {

    }

    void Start()
    {
        // The word is wrapped in a rich-text color tag so it stands out in the prompt.
        infoText.text = "Play the word <color=#0086eeff>" + WordRegion.Instance.currButterflyWord + "</color> to collect a butterfly!";
        GameSceneUIManager.Instance.ToggleAllBtnClickEvents(false);
        GlobalVariables.ShowingTutorial = true;
        panMask.transform.position = Pan.Instance.transform.position;
    }
    void Update()
    {
    }

    public void UpdateCamera()
    {
        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        gameObject.GetComponent<Canvas>().sortingLayerName = "UI";
        gameObject.GetComponent<Canvas>().sortingOrder = UIConfig.DialogSortingOrder;
    }

    public void Show()
    {
        // Start runs only once the object is active, so it happens after this 0.4 s delay.
        Timer.Schedule(this, 0.4f, () =>
      {
          gameObject.SetActive(true);
      });

    }
    public void ShowStepTwo()
    {
        info1.SetActive(false);
        info2.SetActive(true);
        panMask.SetActive(false);
        // Completion is saved here at step two, before FinishTutorial runs.
        UserData.Instance.GetService().IfDailyTutorialCompleted = true;
    }

    public void FinishTutorial()
    {
        GameSceneUIManager.Instance.ToggleAllBtnClickEvents(true);
        GlobalVariables.ShowingTutorial = false;
        Destroy(gameObject);
    }

    public void OnDestroy()
    {
        instance = null;
    }
}
