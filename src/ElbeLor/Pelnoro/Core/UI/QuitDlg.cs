/*
 * Asks whether to leave the game: Yes ends the application with Application.Quit and No closes the
 * dialog. Awake registers the dialog as the static Instance.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class QuitDlg : Dialog
    {
        public Animator titleAnim;

        static QuitDlg instance = null;

        public static QuitDlg Instance
        {
            get
            {
                return instance;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }
        
        public void BtnQuitYesClicked()
        {
            Application.Quit();

        }

        public void BtnQuitNoClicked()
        {
            Close();
            
        }
    }
}
