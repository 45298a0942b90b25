/*
 * Routes the player from a yes/no prompt: yes opens RateDlg, no opens ContactUsDlg, and either
 * choice hides this dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using ElbeLor.Pelnoro.Core;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class HavingFunDlg : Dialog
    {
        private static HavingFunDlg instance = null;

        public static HavingFunDlg Instance { get { return instance; } }

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        public void BtnYesClicked()
        {
            DialogManager.Instance.ShowDialog("RateDlg");
            Hide();
        }

        public void BtnNoClicked()
        {
            Hide();
            DialogManager.Instance.ShowDialog("ContactUsDlg");
        }

    }

}
