/*
 * Handles a contact dialog whose Send button starts an email through Functions and hides the
 * dialog, and whose Cancel button closes it.
 */
using UnityEngine;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class ContactUsDlg : Dialog
    {
        /// <summary>
        /// Set in Awake, so it is null until a dialog has awoken.
        /// </summary>
        static ContactUsDlg instance = null;

        public static ContactUsDlg Instance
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

        public void BtnSendClicked()
        {
            AudioManager.Instance.PlayAudioEffect("button_click");
            Functions.Instance.SendMail();
            // Clears the resume flag before hiding.
            GlobalVariables.ResumeFromDesktop = false;
            this.Hide();
        }

        public void BtnCancelClicked()
        {
            AudioManager.Instance.PlayAudioEffect("button_click");
            // Cancel closes the dialog, while Send only hides it.
            Close();
        }
    }
}
