/*
 * Offers a rewarded video for a spin: OK sets the video type to 1, starts the video and hides the
 * dialog, and Close dismisses it.
 */
using ElbeLor.Pelnoro.Core;
using UnityEngine;

public class RewardVideoSpinDlg : Dialog
{
    public GameObject bgLight;

    protected override void Awake()
    {
        base.Awake();
        Functions.Instance.LoopRotate(bgLight, 24f);
    }
    public void BtnOkClicked()
    {
        GlobalVariables.RewardVideoType = 1;
        AudioManager.Instance.PlayAudioEffect("button_click");
        ElbeLorAdManager.Instance.ShowRewardVideo();
        Hide();
    }
    public void BtnCloseClicked()
    {
        Close();
    }
}
