/*
 * Singleton dialog that shows a given title and body text; Show first moves it to the last sibling
 * so it draws above the other UI under its parent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
namespace ElbeLor.Pelnoro.Core.UI
{
	public class InfoDlg:Dialog
	{
		public Text titleText;
		public Text infoText;
		private static InfoDlg instance = null;
		public static InfoDlg Instance {
			get {
				return instance;
			}
		}
		protected override void Awake ()
		{
			base.Awake ();
			instance = this;
		}

        public void Show(string title, string info)
        {
            gameObject.transform.SetAsLastSibling();
            base.Show();
            titleText.text = title;
            infoText.text = info;
        }
        public override void Close()
        {
            base.Close();
        }

    }
}
