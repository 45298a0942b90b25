/*
 * Shows the daily UI tutorial canvas; FinishTutorial saves that the tutorial was completed and
 * destroys the object.
 */
using ElbeLor.Pelnoro.Core;
using UnityEngine;
using UnityEngine.UI;

public class TutorialDailyUI : MonoBehaviour
{
    private static TutorialDailyUI instance;
    public static TutorialDailyUI Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        UpdateCamera();
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Binds the canvas to the main camera on the UI layer at the dialog order; Awake runs it once.
    /// </summary>
    void UpdateCamera()
    {
        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        gameObject.GetComponent<Canvas>().sortingLayerName = "UI";
        gameObject.GetComponent<Canvas>().sortingOrder = UIConfig.DialogSortingOrder;
    }

    public void FinishTutorial()
    {
        UserData.Instance.GetService().IfDailyUITutorialCompleted = true;
        Destroy(gameObject);
    }
}
