/*
 * Dialog shown for the social login reward, with a bonus badge only while the first-time-login
 * flag is set. On the first confirm it clears the flag, disables both buttons, reports the bonus
 * and starts a coin fly, and the CoinFlyComplete event then closes the dialog through the listener
 * built in Awake. Later confirms just close it, and disabling the dialog clears the flag too, so
 * closing it in any way ends the first-time offer.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace ElbeLor.Pelnoro.Core.UI
{
	public class LoginNoticeDlg:Dialog
	{
		public Image firstTimeLoginBonus;
		public Button buttonConfirm;
		public Button buttonClose;
        public Text rewardText;
        UnityEngine.Events.UnityAction eventListener;
		protected override void Awake ()
		{
			base.Awake ();
            // Close is the handler for CoinFlyComplete, so the dialog closes when the coin
            // animation ends.
            eventListener = new UnityEngine.Events.UnityAction(Close);
        }
		protected override void Start ()
		{
			base.Start ();
            rewardText.text = "+" + GameConfig.Prices[GameConfig.FacebookLoginReward];

            if (UserData.Instance.GetService().FirstTimeLogin)
			{
				firstTimeLoginBonus.gameObject.SetActive (true);
			} else 
			{
				firstTimeLoginBonus.gameObject.SetActive (false);
			}
		}
      
		public void BtnConfirm()
		{
            if (UserData.Instance.GetService().FirstTimeLogin)
            {
                // Both buttons stay disabled until the coin fly completes, so neither can be
                // pressed again while the coins fly.
                buttonConfirm.interactable = false;
                buttonClose.interactable = false;
                UserData.Instance.GetService().FirstTimeLogin = false;

                // Umeng
                Umeng.GA.Bonus(GameConfig.Prices[GameConfig.FacebookLoginReward], Umeng.GA.BonusSource.Source6);
                TopCanvasManager.Instance.ShowRewardCoin(buttonConfirm.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0, GameConfig.Prices[GameConfig.FacebookLoginReward], 3);
            }
            else
            {
                Close();
            }

        }
        public void OnEnable()
        {
            EventManager.Instance.StartListening(Constants.CoinFlyComplete, eventListener);
            // The buttons are re-enabled each time the dialog opens, undoing the lock set by
            // BtnConfirm.
            buttonConfirm.interactable = true;
            buttonClose.interactable = true;
            if (UserData.Instance.GetService().FirstTimeLogin)
            {
                firstTimeLoginBonus.gameObject.SetActive(true);
            }
            else
            {
                firstTimeLoginBonus.gameObject.SetActive(false);
            }
        }
        void OnDisable()
        {
            EventManager.Instance.StopListening(Constants.CoinFlyComplete, eventListener);
            if (UserData.Instance.GetService().FirstTimeLogin)
            {
                UserData.Instance.GetService().FirstTimeLogin = false;
            }
        }
        void OnDestroy()
        {
            
        }

        void Update()
        {
        }

    }
}
