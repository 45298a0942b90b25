/*
 * Shows the tutorial. Its OK and close buttons both close it, and Awake registers the dialog as
 * the static Instance.
 */
using UnityEngine;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class TutorialDlg : Dialog
    {
        public Animator titleAnim;

        static TutorialDlg instance = null;

        public static TutorialDlg Instance
        {
            get
            {
                return instance;
            }
        }

        protected override void Awake()
        {
            instance = this;
        }

        public void BtnOkClicked()
        {
            Close();
            
        }
        public void BtnCloseClicked()
        {
            Close();
        }
    }
}
