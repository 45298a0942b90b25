/*
 * Shows the daily-reward win dialog. Start writes the coin amount from
 * GameConfig.Prices[GameConfig.DailyReward] into both texts, and Continue flies that many coins
 * from the button to the current coin image. The dialog listens for Constants.CoinFlyComplete only
 * while it is enabled, and when that event fires CoinFlyEnd stops the fireworks and switches to
 * the daily scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class DailyWinDlg : Dialog{
	private static DailyWinDlg instance = null;
	private UnityAction eventListener;
	public GameObject bgLight;
	public GameObject btnClose;
	public GameObject btnContinue;
	public Text rewardNum;
	public Text rewardInfo;

	public static DailyWinDlg Instance{
		get{
			return instance;
		}
	}

	protected override void Awake(){
		base.Awake ();
		instance = this;
		// Built once so OnEnable and OnDisable pass the same delegate to StartListening and
		// StopListening.
		eventListener = new UnityAction (CoinFlyEnd);
		ElbeLor.Pelnoro.Core.Functions.Instance.LoopRotate (this.bgLight, 24f);
	}

    private void OnEnable()
    {
		btnContinue.GetComponent<Image>().raycastTarget = true;
		btnClose.GetComponent<Image>().raycastTarget = true;
		EventManager.Instance.StartListening(Constants.CoinFlyComplete, this.eventListener);
	}

    private void OnDisable()
    {
		EventManager.Instance.StopListening(Constants.CoinFlyComplete, this.eventListener);
	}

    // Use this for initialization
    protected override void Start () {
		base.Start ();
		rewardNum.text = GameConfig.Prices[GameConfig.DailyReward].ToString();
		rewardInfo.text = "You have earned " + GameConfig.Prices[GameConfig.DailyReward] + " coins.";
    }

    public void BtnContinueClicked(){
		// Raycasts stay off until OnEnable runs again, so a second click can't start another coin
		// flight.
		btnContinue.GetComponent<Image>().raycastTarget = false;
		btnClose.GetComponent<Image>().raycastTarget = false;

		Umeng.GA.Bonus(GameConfig.Prices[GameConfig.DailyReward], Umeng.GA.BonusSource.Source9);

		TopCanvasManager.Instance.ShowRewardCoin(btnContinue.transform.position, ElbeLor.Pelnoro.Core.Functions.Instance.GetCurrentCoinImage().transform.position, 0f, GameConfig.Prices[GameConfig.DailyReward], 3);
	}

	private void CoinFlyEnd()
	{
		GameLogic.Instance.StopFireworks();
		SceneSwitch.Instance.SwitchToDailyScene();
	}
}
