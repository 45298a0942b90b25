namespace ElbeLor.Pelnoro.Core.UI
{
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	/// <summary>
	/// Extra word tutorial dlg.
	/// </summary>
	public class ExtraWordTutorialDlg : Dialog
	{
		/// <summary>
		/// The instance.
		/// </summary>
		private static ExtraWordTutorialDlg instance = null;
		/// <summary>
		/// The title animator.
		/// </summary>
		public Animator titleAnim;
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static ExtraWordTutorialDlg Instance 
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		protected override void Awake()
		{
			// Base Awake runs first, then Instance is set.
			base.Awake();
			instance = this;
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		protected override void Start()
		{
			base.Start();
		}
		
		/// <summary>
		/// Shows the title.
		/// </summary>
		private void ShowTitle()
		{
			// The title animator's controller must have a trigger named "show".
			titleAnim.SetTrigger("show");
		}

		/// <summary>
		/// Buttons the OK clicked.
		/// </summary>
		public void BtnOkClicked()
		{
			// OK and close both just close; neither records anything.
			Close();
		}

		/// <summary>
		/// Buttons the close clicked.
		/// </summary>
		public void BtnCloseClicked()
		{
			Close();
		}
	}
}
