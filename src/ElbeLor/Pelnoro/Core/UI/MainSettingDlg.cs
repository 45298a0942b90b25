/*
 * Settings dialog that reflects and toggles saved user preferences for sound, music and
 * notifications, and routes the buttons for login, rating, contact and quit. Show refreshes each
 * icon from UserData. Each toggle flips its flag, applies it to AudioManager or
 * NotificationManager, swaps the sprite and saves. The login button's label and bonus tag follow
 * the login state through a FacebookStatusChanged subscription made in Awake and dropped in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using ElbeLor.Pelnoro.Core.Layout;
namespace ElbeLor.Pelnoro.Core.UI
{
	public class MainSettingDlg:Dialog
	{
		public GameObject loginFacebookBtn;
		public GameObject rateUsBtn;
		public GameObject quitBtn;
		public GameObject musicBtn;
		public GameObject soundBtn;
		public GameObject bonusTag;
		/// <summary>
		/// Bound to UpdateFacebookBookButton and kept so OnDestroy removes the same delegate.
		/// </summary>
		UnityEngine.Events.UnityAction eventListener;
		public GameObject notificationBtn;
		private bool toggleClickEnabled;
		public static MainSettingDlg instance = null;
		public static MainSettingDlg Instance {
			get {
				return instance;
			}
		}
		protected override void Awake ()
		{
			base.Awake ();
			eventListener = new UnityEngine.Events.UnityAction (UpdateFacebookBookButton);
			// Subscribing in Awake rather than OnEnable keeps the label updated while the dialog
			// is inactive.
			EventManager.Instance.StartListening (Constants.FacebookStatusChanged, eventListener);
			instance = this;
			// Sets the label once now; the event only covers later changes.
			UpdateFacebookBookButton ();
		}
		void UpdateFacebookBookButton()
		{
			// When logged in, the button reads LOGOUT and the bonus tag is hidden; when logged
			// out, it reads DATA SYNC and the tag is shown.
			if (FacebookUtilities.Instance.CheckFacebookLogin ()) {
				bonusTag.SetActive (false);
				loginFacebookBtn.GetComponentInChildren<Text> ().text = "LOGOUT";
			} else {
				bonusTag.SetActive (true);
				loginFacebookBtn.GetComponentInChildren<Text> ().text = "DATA SYNC";
			}
		}
		protected override void Start () {
			base.Start ();
		}
		public override void Show()
		{
			base.Show ();
			toggleClickEnabled = false;
			// Icons are reloaded from the saved flags on every Show, so changes made elsewhere
			// appear when the dialog opens.
			if (UserData.Instance.GetService ().NotificationEnabled) {
				notificationBtn.GetComponent<Button> ().GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/ButtonIcons/button_notificatiin_on");
			} else {
				notificationBtn.GetComponent<Button> ().GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/ButtonIcons/button_notificatiin_off");
			}
			if (UserData.Instance.GetService ().SoundEnabled) {
				soundBtn.GetComponent<Button> ().GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/ButtonIcons/button_sound_on");
			} else {
				soundBtn.GetComponent<Button> ().GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/ButtonIcons/button_sound_off");
			}
			if (UserData.Instance.GetService ().MusicEnabled) {
				musicBtn.GetComponent<Button> ().GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/ButtonIcons/button_music_on");
			} else {
				musicBtn.GetComponent<Button> ().GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/ButtonIcons/button_music_off");
			}
			toggleClickEnabled = true;
		}
		public void BtnQuitClicked()
		{
			Debug.Log ("BtnQuitClicked");
			DialogManager.Instance.ShowDialog ("QuitDlg");
		}
		public void BtnRateUsClicked()
		{
			Debug.Log ("BtnRateUsClicked");
			// Opens the store page for rating.
			Application.OpenURL ("market://details?id=com.example.game.wordcafe");
		}
		public void BtnContactUsClicked()
		{
			Debug.Log ("BtnContactUsClicked");
			Functions.Instance.SendMail ();
		}
		public void BtnLoginFacebookClicked()
		{
			Debug.Log ("BtnLoginFacebookClicked");
			// Logging out goes through LogoutWarningDlg for confirmation; logging in starts at
			// once.
			if (FacebookUtilities.Instance.CheckFacebookLogin ()) {
				DialogManager.Instance.ShowDialog("LogoutWarningDlg");
			} else {
				FacebookUtilities.Instance.LoginWithFacebook ();
			}
		}
		public void BtnSoundClicked()
		{
			// Flips SoundEnabled, mutes or unmutes effects to match and swaps the icon; the Save
			// after the branch persists either case.
			if (UserData.Instance.GetService ().SoundEnabled) {
				UserData.Instance.GetService ().SoundEnabled = false;
				AudioManager.Instance.SetAudioEffectMute (true);
				soundBtn.GetComponent<Button> ().GetComponent<Image> ().sprite = Resources.Load<Sprite>("Textures/ButtonIcons/button_sound_off");
			} else {
				soundBtn.GetComponent<Button> ().GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/ButtonIcons/button_sound_on");
				UserData.Instance.GetService ().SoundEnabled = true;
				AudioManager.Instance.SetAudioEffectMute (false);
			}
			UserData.Instance.Save ();
		}
		public void BtnMusicClicked()
		{
			// Same pattern as sound, applied to music through SetAudioMusicMute.
			if (UserData.Instance.GetService ().MusicEnabled) {
				UserData.Instance.GetService ().MusicEnabled = false;
				AudioManager.Instance.SetAudioMusicMute (true);
				musicBtn.GetComponent<Button> ().GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/ButtonIcons/button_music_off");
			} else {
				musicBtn.GetComponent<Button> ().GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/ButtonIcons/button_music_on");
				UserData.Instance.GetService ().MusicEnabled = true;
				AudioManager.Instance.SetAudioMusicMute (false);
			}
			UserData.Instance.Save ();
		}
        public void BtnHowToPlayClicked()
        {

        }
		public void BtnNotificationClicked()
		{
            // Turning off clears pending notifications, and turning on clears them and registers
            // them again; either way the flag and icon change and the result is saved.
            if (UserData.Instance.GetService().NotificationEnabled)
            {
                UserData.Instance.GetService().NotificationEnabled = false;
                notificationBtn.GetComponent<Button>().GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ButtonIcons/button_notificatiin_off");
                NotificationManager.ClearNotifications();
                UserData.Instance.GetService().NotificationEnabled = false;
                Debug.Log("disable notification");
            }
			else {
				notificationBtn.GetComponent<Button> ().GetComponent<Image> ().sprite = Resources.Load<Sprite> ("Textures/ButtonIcons/button_notificatiin_on");
				UserData.Instance.GetService ().NotificationEnabled = true;
				NotificationManager.ClearNotifications();
				NotificationManager.RegisterNotifications();
			}
			UserData.Instance.Save ();
		}
		public void BtnCloseClicked()
		{
			Close ();
		}
		void OnDestroy()
		{
			// Pairs with the StartListening in Awake so a destroyed dialog gets no further status
			// events.
			EventManager.Instance.StopListening (Constants.FacebookStatusChanged, eventListener);
		}
	}
}
