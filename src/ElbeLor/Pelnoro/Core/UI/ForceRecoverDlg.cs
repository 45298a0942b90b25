namespace ElbeLor.Pelnoro.Core.UI
{
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.UI;
	using UnityEngine.SceneManagement;
	/// <summary>
	/// Force recover dlg.
	/// </summary>
	public class ForceRecoverDlg : Dialog
	{
		/// <summary>
		/// Instance
		/// </summary>
		public static ForceRecoverDlg instance;
		/// <summary>
		/// Cloud user data.
		/// </summary>
		private UserDataStruct cloudData;
		/// <summary>
		/// The cloud level text.
		/// </summary>
		public Text cloudLevelText;
		/// <summary>
		/// The cloud coin text.
		/// </summary>
		public Text cloudCoinText;
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static ForceRecoverDlg Instance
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
		/// Display User Data.
		/// </summary>
		/// <param name="userData">User data.</param>
		public void DisplayUserData(UserDataStruct userData)
		{
			// Keep the shown data so SelectCloud applies exactly what the player saw.
			// DisplayUserData must run before SelectCloud.
			this.cloudData = userData;
			this.cloudLevelText.text = this.cloudData.Level.ToString();
			this.cloudCoinText.text = this.cloudData.Coin.ToString();
		}
		/// <summary>
		/// Selects cloud backup.
		/// </summary>
		public void SelectCloud()
		{
			UserData.Instance.RecoverDataFromServer(this.cloudData);
			// These flags are set after the recovery call, so they are the final values. Clearing
			// saved progress stops a local in-progress puzzle from resuming on top of the restored
			// data.
			UserData.Instance.GetService().RecoveredData = true;
			UserData.Instance.GetService().HasSavedProgress = false;
			UserData.Instance.GetService().DailyHasSavedProgress = false;
			// Save after the flags so they are persisted, then refresh the UI and notify
			// listeners.
			UserData.Instance.Save();
			MainSceneUIManager.Instance.UpdateUI();
			EventManager.Instance.TriggerEvent(Constants.UserDataChanged);
			// This runs after the data swap, so achievements start from the restored values.
			AchievementManager.Init();
			Close();
        }
		private void Update(){
        }
	}
}
