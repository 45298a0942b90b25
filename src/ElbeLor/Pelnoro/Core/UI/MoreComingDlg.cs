/*
 * Dialog with a single OK button that saves user data, plays the fade-out on the object tagged
 * Transition, and loads MainScene after a short timer, marking GameScene as the scene it came
 * from.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using ElbeLor.Pelnoro.Core.Layout;

namespace ElbeLor.Pelnoro.Core.UI
{
	public  class MoreComingDlg:Dialog
	{
		private static MoreComingDlg instance = null;
		public static MoreComingDlg Instance {
			get {
				return instance;
			}
		}
		protected override void Awake() {
			base.Awake ();
			instance = this;
		}
		public void BtnOkClicked()
        {
            AudioManager.Instance.PlayAudioEffect ("button_click");
            UserData.Instance.Save ();
            GameObject transition = GameObject.FindGameObjectWithTag ("Transition");
            transition.GetComponent<Transition> ().PlayFadeOutAnim ();
			// The load waits on the timer so the fade-out can start before the scene changes.
			Timer.Schedule (this, 0.6f, () => {
				GlobalVariables.fromScene = "GameScene";
				SceneManager.LoadScene("MainScene");
			});
		}
	}
}
