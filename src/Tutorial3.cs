/*
 * Shows the third tutorial's mask over the word TIP and hands completion to TutorialManager when
 * the player confirms.
 */
using ElbeLor.Pelnoro.Core;
using UnityEngine;

public class Tutorial3 : MonoBehaviour
{

    public GameObject mask;
    private static Tutorial3 instance;
    public static Tutorial3 Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        instance = this;
        UpdateCamera();
    }

    void Start()
    {
        WordRegion.Instance.GetRegion("TIP", mask);
    }

    /// <summary>
    /// Same lookup as Start, for calling again after the layout changes.
    /// </summary>
    public void UpdateMaskPosition()
    {
        WordRegion.Instance.GetRegion("TIP", mask);
    }

    public void BtnGotItClicked()
    {
        TutorialManager.Instance.FinishTutorial();
    }

    public void UpdateCamera()
    {
        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        gameObject.GetComponent<Canvas>().sortingLayerName = "UI";
        gameObject.GetComponent<Canvas>().sortingOrder = UIConfig.DialogSortingOrder;
    }
}
