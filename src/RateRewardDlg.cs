/*
 * Pays a fixed 50 coins for rating, flown from the claim button to the coin counter, then closes.
 * A light behind the button turns continuously.
 */
using ElbeLor.Pelnoro.Core;
using UnityEngine;

public class RateRewardDlg : Dialog
{
    public GameObject btnClaim;
    public UnityEngine.UI.Text rewardText;
    public GameObject bgLight;

    protected override void Awake()
    {
        base.Awake();
        Functions.Instance.LoopRotate(bgLight, 24f);
    }

    public void BtnClaimClicked()
    {
        TopCanvasManager.Instance.ShowRewardCoin(btnClaim.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0f, 50, 3);
        Close();
    }

    void Update()
    {
        
    }
}
