/*
 * Welcome-back dialog granting coins looked up in RemindRewardConfig.RewardInfo by
 * GlobalVariables.RewardRecallDay. OK disables both buttons and starts a coin-fly animation; the
 * CoinFlyComplete event, heard only while the dialog is enabled, runs CoinFlyEnd, which hides the
 * dialog after 0.6 seconds and opens the next queued dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ElbeLor.Pelnoro.Core.UI
{
	public class WelcomeBackDlg : Dialog
	{

		private static WelcomeBackDlg instance = null;
		public GameObject CoinImg;

		public static WelcomeBackDlg Instance {
			get { 
				return instance; 
			}
		}

		public GameObject bgLight;
		public GameObject btnOk;
		public GameObject btnClose;
		public Text coinNum;

		private UnityAction coinFly;

		protected override void Awake ()
		{
			base.Awake ();
			instance = this;
			coinFly = new UnityAction (CoinFlyEnd);
			Functions.Instance.LoopRotate (bgLight, 24);
		}

		public void BtnOkClicked ()
		{
			ToggleBtnClick (false);
			int coinCount = RemindRewardConfig.RewardInfo[GlobalVariables.RewardRecallDay];
			TopCanvasManager.Instance.ShowRewardCoin (CoinImg.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0.2f, coinCount, 3);
		}

		public override void Show ()
		{

			Debug.Log("show WelcomeBackDlg");

			// Without a reward for the recall day the dialog never shows, so the indexer in
			// BtnOkClicked is only reached when the key exists.
			if (!RemindRewardConfig.RewardInfo.ContainsKey (GlobalVariables.RewardRecallDay)) {
				return;
			}

			base.Show ();
			coinNum.text = "+" + RemindRewardConfig.RewardInfo [GlobalVariables.RewardRecallDay].ToString ();
		}

		void CoinFlyEnd ()
		{
			if (gameObject.activeSelf) {
				Timer.Schedule (this, 0.6f, () => {

					Hide ();

					if (GlobalVariables.DialogOpenList.Count > 0) {
						DialogManager.Instance.ShowDialog (GlobalVariables.DialogOpenList.Dequeue ());
					}

				});
			}
		}

		public void ToggleBtnClick (bool isEnable)
		{
			btnOk.GetComponent<Image> ().raycastTarget = isEnable;
			btnClose.GetComponent<Image> ().raycastTarget = isEnable;
		}

		void OnEnable ()
		{
			// Re-enabling here undoes BtnOkClicked's disabling for the next showing.
			ToggleBtnClick (true);
			EventManager.Instance.StartListening (Constants.CoinFlyComplete, coinFly);
		}

		void OnDisable ()
		{
			EventManager.Instance.StopListening (Constants.CoinFlyComplete, coinFly);
		}
	}
}
