/*
 * Walks the player through an extra word in two steps. On enable it blocks buttons and word
 * drawing and sizes a mask to the word under check. The second button press records that word as
 * found, shows the feedback and finishes the tutorial.
 */
using System;
using ElbeLor.Pelnoro.Core;
using UnityEngine;
using ElbeLor.Pelnoro.Core.UI;

public class Tutorial4 : MonoBehaviour
{
    private static Tutorial4 instance;
    public static Tutorial4 Instance
    {
        get
        {
            return instance;
        }
    }
    public GameObject infoStep1, infoStep2;
    public GameObject mask;
    /// <summary>
    /// A copy of the word under check, taken in OnEnable; it stays usable after WordRegion's field
    /// is cleared.
    /// </summary>
    string checkword = String.Empty;
    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
    }

    public void UpdateCamera()
    {
        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        gameObject.GetComponent<Canvas>().sortingLayerName = "UI";
        gameObject.GetComponent<Canvas>().sortingOrder = UIConfig.DialogSortingOrder;
    }

    private void OnEnable()
    {
        GameSceneUIManager.Instance.ToggleAllBtnClickEvents(false);
        checkword = WordRegion.Instance.currCheckWord;
        int wordLen = checkword.Length;
        // Width grows 56.67 units per letter at a fixed height of 75, so a 4-letter word gives a
        // 226.68 by 75 mask.
        mask.GetComponent<RectTransform>().sizeDelta = new Vector2(56.67f * wordLen, 75);
        WordRegion.Instance.transform.parent.Find("LineDrawer").gameObject.SetActive(false);
    }

    public void BtnStepOneClicked()
    {
        ShowStepTwo();
    }

    public void ShowStepTwo()
    {
        infoStep1.SetActive(false);
        infoStep2.SetActive(true);
    }

    public void BtnStepTwoClicked()
    {
        // Uses the copy from OnEnable, then clears the shared word before handing over to
        // TutorialManager.
        WordRegion.Instance.ProcessFoundExtraWord(checkword);
        WordRegion.Instance.ShowCheer();
        TextPreview.instance.FadeOut();
        TextPreview.instance.ShowExtraWordAnime();
        WordRegion.Instance.currCheckWord = String.Empty;
        TutorialManager.Instance.FinishTutorial();
    }

}
