/*
 * Lets the player choose between a cloud save and the data on the device. SetCloudData must be
 * called first, because DisplayUserData and both choices read the stored cloudData.
 * DisplayUserData shows level and coins for both copies side by side. SelectCloud replaces local
 * data with the cloud copy and refreshes the game. SelectLocal keeps local progress and takes only
 * account fields from the cloud copy.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class RecoverDlg : Dialog
    {
        public Text cloudLevelText;
        public Text cloudCoinText;

        public Text localLevelText;
        public Text localCoinText;


        public static RecoverDlg instance;
        private UserDataStruct cloudData;

        public static RecoverDlg Instance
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
        protected override void Start()
        {
            base.Start();
        }

        public void DisplayUserData()
        {
            cloudLevelText.text = cloudData.Level.ToString();
            cloudCoinText.text = cloudData.Coin.ToString();
            localLevelText.text = UserData.Instance.GetService().Level.ToString();
            localCoinText.text = UserData.Instance.GetService().Coin.ToString();
    }
        public void SetCloudData(UserDataStruct data)
        {
            cloudData = data;
    }

        public void SelectCloud()
        {
            //When use cloud save, set progres level to -1
            cloudData.ProgressLevel = -1;
            // The progress level is changed on the stored copy before it goes to
            // RecoverDataFromServer, so the recovered data carries the new value.
            UserData.Instance.RecoverDataFromServer(cloudData);
            Debug.Log("Finished " + UserData.Instance.GetService().FinishedAchievements.Count+ " Achievements.");
            UserData.Instance.GetService().RecoveredData = true;
            // Marks the data as recovered and drops any saved in-progress level for both normal
            // and daily play. It then saves before the UI refresh, the UserDataChanged event and
            // the achievement re-init.
            UserData.Instance.GetService().HasSavedProgress = false;
            UserData.Instance.GetService().DailyHasSavedProgress = false;
            UserData.Instance.Save();
            MainSceneUIManager.Instance.UpdateUI();
            EventManager.Instance.TriggerEvent(Constants.UserDataChanged);
            AchievementManager.Init();
            Close();

        }


        public void SelectLocal()
        {
            // Keeps the local level and coins but takes the account-linked fields from the cloud
            // copy, including RemoveAdPurchased, so an earlier ad-removal purchase carries over.
            UserData.Instance.GetService().FacebookID = cloudData.FacebookID;
            UserData.Instance.GetService().FirstTimeLogin = cloudData.FirstTimeLogin;
            UserData.Instance.GetService().SentFriends = cloudData.SentFriends;
            UserData.Instance.GetService().RemoveAdPurchased = cloudData.RemoveAdPurchased;
            UserData.Instance.GetService().RecoveredData = true;
            // Submits the local level before the merged data is saved and the dialog closes.
            FacebookUtilities.Instance.SubmitCurrentLevel();
            UserData.Instance.Save();
            Close();
        }

        private void Update()
        {
        }

    }
}
