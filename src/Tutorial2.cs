/*
 * Runs the second tutorial. It first points at the shuffle and hint buttons and then, after the
 * player confirms, only at the hint button, with a free hint. On Start, progress above 2 skips
 * straight to the second step, and BtnGotItClicked saves 3 and shows that step. Masks and spinning
 * circles are placed on the buttons' world positions, and UpdateMaskPosition can reapply them.
 */
using System.Collections;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;
using UnityEngine;

public class Tutorial2 : MonoBehaviour
{
    private static Tutorial2 instance;
    public static Tutorial2 Instance
    {
        get
        {
            return instance;
        }
    }

    public GameObject infoStep1, infoStep2;

    public GameObject maskHint;
    public GameObject maskShuffle;
    public GameObject leftCircle, rightCircle;
    public GameObject leftArrow, rightArrow;
    private void Awake()
    {
        instance = this;
        UpdateCamera();
    }

    public void UpdateCamera()
    {
        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        gameObject.GetComponent<Canvas>().sortingLayerName = "UI";
        gameObject.GetComponent<Canvas>().sortingOrder = UIConfig.DialogSortingOrder;
    }

    void Start()
    {
        // Progress 3 is written by BtnGotItClicked, so a resumed tutorial opens on step two.
        if (UserData.Instance.GetService().TutorialProgress > 2)
        {
            ShowStepTwo();
        }

        UpdateMaskPosition();
        // RotateBy amounts are in full turns, so z = -1 turns each circle once in the negative
        // direction about z every 24 s, looping linearly; both circles share this table.
        Hashtable ht = new Hashtable();
        ht.Add("z", -1);
        ht.Add("time", 24f);
        ht.Add("easeType", iTween.EaseType.linear);
        ht.Add("loopType", "loop");
        iTween.RotateBy(leftCircle, ht);
        iTween.RotateBy(rightCircle, ht);
    }

    public void UpdateMaskPosition()
    {
        Vector3 hint = GameSceneUIManager.Instance.hintBtn.transform.position;
        Vector3 shuffle = GameSceneUIManager.Instance.shuffleBtn.transform.position;

        maskHint.transform.position = hint;
        rightCircle.transform.position = hint;

        maskShuffle.transform.position = shuffle;
        leftCircle.transform.position = shuffle;
    }

    private void OnEnable()
    {
        GameSceneUIManager.Instance.ToggleAllBtnClickEvents(false);
        // Also hides the LineDrawer next to the word region, so no words can be drawn.
        WordRegion.Instance.transform.parent.Find("LineDrawer").gameObject.SetActive(false);
    }

    public void BtnGotItClicked()
    {
        UserData.Instance.GetService().TutorialProgress = 3;
        ShowStepTwo();
    }

    public void ShowStepTwo()
    {
        infoStep1.SetActive(false);
        leftCircle.SetActive(false);
        leftArrow.SetActive(false);
        rightArrow.SetActive(false);
        maskShuffle.SetActive(false);

        infoStep2.SetActive(true);

        // Leaves only the hint mask and circle in place, makes the hint free with a discount
        // amount of 100, and re-enables clicks on the Hint button alone.
        GameSceneUIManager.Instance.ShowFreeHint(true);
        UserData.Instance.GetService().HintDiscountAmount = 100;
        GameSceneUIManager.Instance.ToggleSelectBtnClickEvents("Hint", true);
    }
}
