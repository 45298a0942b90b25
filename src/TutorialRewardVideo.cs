/*
 * Points the player at the reward video button. Start sets up the canvas, hides the LineDrawer,
 * sets the tutorial flag, and places a mask, a button copy, a bouncing arrow and a spinning circle
 * over the real button. Confirming saves that the tutorial is finished and hides the info panel.
 * Pressing the copy opens the reward video dialog, clears the flag, restores the LineDrawer and
 * destroys this object.
 */
using System.Collections;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialRewardVideo : MonoBehaviour
{
    public GameObject Arrow;
    public GameObject Circle;
    public GameObject Mask;
    public GameObject BtnRewardVideo;
    public GameObject InfoPanel;

    private void Start()
    {
        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        gameObject.GetComponent<Canvas>().sortingLayerName = "UI";
        gameObject.GetComponent<Canvas>().sortingOrder = UIConfig.DialogSortingOrder;
        LineDrawer.instance.gameObject.SetActive(false);
        GlobalVariables.ShowingTutorial = true;

        // localPosition is copied as is, so the overlay lines up only while its parent and the
        // real button's parent share origin and scale.
        var rewardVideoBtnPos = GameSceneUIManager.Instance.rewardVideoBtn.transform.localPosition;
        Mask.transform.localPosition = rewardVideoBtnPos;
        BtnRewardVideo.transform.localPosition = rewardVideoBtnPos;
        // Keeps the arrow's own x, takes the button's y, and sets z to 0.
        Arrow.transform.localPosition = new Vector3(Arrow.transform.localPosition.x, rewardVideoBtnPos.y);
        BtnRewardVideo.SetActive(true);
        Arrow.SetActive(true);
        // Loops forever, swinging between the start x and 190 every 0.6 s.
        Arrow.transform.DOLocalMoveX(190, 0.6f).SetLoops(-1, LoopType.Yoyo);

        Hashtable ht = new Hashtable();
        ht.Add("z", -1);
        ht.Add("time", 24f);
        ht.Add("easeType", iTween.EaseType.linear);
        ht.Add("loopType", "loop");
        iTween.RotateBy(Circle, ht);
    }

    public void BtnGotItClicked()
    {
        // Saved on confirmation, before the video button is pressed.
        UserData.Instance.GetService().RewardVideoTutorialFinished = true;

        ShowStepTwo();
    }

    public void ShowStepTwo()
    {
        InfoPanel.SetActive(false);
        BtnRewardVideo.SetActive(true);
        Arrow.SetActive(true);
        // Start has already started the arrow's loop, so it is killed before this one starts.
        DOTween.Kill(Arrow.transform);
        Arrow.transform.DOLocalMoveX(190, 0.6f).SetLoops(-1, LoopType.Yoyo);
    }

    public void BtnShowRewardVideoClicked()
    {
        DialogManager.Instance.ShowDialog("RewardVideoDlg");
        GlobalVariables.ShowingTutorial = false;
        LineDrawer.instance.gameObject.SetActive(true);
        Destroy(gameObject);
    }
}
