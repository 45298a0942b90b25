/*
 * Dialog prompting the player to update, whose close button is hidden when
 * GlobalVariables.ForceUpdate is set so it cannot be dismissed. Cancelling opens the next queued
 * dialog from GlobalVariables.DialogOpenList, then hides this one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElbeLor.Pelnoro.Core.UI
{
	public class UpdateDlg : Dialog
	{
		private static UpdateDlg instance = null;
		public static UpdateDlg Instance {
			get { 
				return instance; 
			}
		}

		public GameObject closeBtn;

		protected override void Awake ()
		{
			base.Awake ();
			instance = this;
		}

		public override void Show ()
		{
			base.Show ();
			// The flag is re-read on every Show, so a reused dialog reflects the current
			// ForceUpdate value.
			if (GlobalVariables.ForceUpdate) {
				closeBtn.SetActive (false);
			} else {
				closeBtn.SetActive (true);
			}

		}

		// Update is clicked.
		public void BtnUpdateClicked ()
		{
			AudioManager.Instance.PlayAudioEffect ("button_click");
			GlobalVariables.ResumeFromDesktop = false;

			// Launch link
			Application.OpenURL ("market://details?id=com.elbelor.game.wordcafe");
		}

		// Skip button is clicked
		public void BtnCancelClicked ()
		{
			AudioManager.Instance.PlayAudioEffect ("button_click");
			if (GlobalVariables.DialogOpenList.Count > 0) {
				DialogManager.Instance.ShowDialog (GlobalVariables.DialogOpenList.Dequeue ());
			}
			Hide ();

		}
	}
}
