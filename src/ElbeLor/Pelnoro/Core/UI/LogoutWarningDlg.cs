/*
 * Confirmation dialog for logging out: confirm calls LogOutFacebook then closes, and cancel only
 * closes; the singleton points at the latest awakened instance.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace ElbeLor.Pelnoro.Core.UI
{
	public  class LogoutWarningDlg:Dialog
	{
		private static LogoutWarningDlg instance;
		public static LogoutWarningDlg Instance
		{
			get {return instance;}
		}
		protected override void Awake ()
		{
			base.Awake ();
			instance = this;
		}
		protected override void Start ()
		{
			base.Start ();
		}
		public void BtnConfirmClicked()
		{
			FacebookUtilities.Instance.LogOutFacebook ();
			Close ();
		}
		public void BtnCancelClicked()
		{
			Close ();
		}
	}
}
