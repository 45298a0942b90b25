using System;

namespace ElbeLor.Pelnoro.Core
{
    /// <summary>
    /// What the scene managers do when the app goes to the background, comes back or quits.
    /// </summary>
    public static class ApplicationController
    {
        public static void ProcessApplicationPause(bool isPause)
        {
            if (isPause)
            {
                Leave();
            }
            else
            {
                NotificationManager.UnregisterAllNotifications();
                if (GlobalVariables.SwitchOutRate)
                {
                    GlobalVariables.SwitchOutRate = false;
                    DialogManager.Instance.HideDialog("RateDlg");
                    DialogManager.Instance.ShowDialog("RateRewardDlg");
                }
                GlobalVariables.ResumeFromDesktop = true;
            }
        }

        public static void ProcessApplicationQuit()
        {
            Leave();
        }

        /// <summary>
        /// Saves with the quit time that TimeManager.GetLeaveDay reads, and schedules the reminders
        /// when the player allows them.
        /// </summary>
        private static void Leave()
        {
            UserData.Instance.GetService().LastQuitTime = DateTime.Now.Ticks;
            UserData.Instance.Save();
            if (UserData.Instance.GetService().NotificationEnabled)
            {
                NotificationManager.RegisterNotifications();
            }
        }
    }
}
