/*
 * Lazily created singleton holding the player's save data as a UserDataStruct, stored as a
 * binary-serialized file encrypted with DesEncryption under Application.persistentDataPath. Load
 * must run before GetService returns loaded data: it decrypts and deserializes the file and fills
 * in collections that came back null, or creates and saves fresh data on first launch, then sets
 * dataLoaded. Save reverses Load and also uploads through FacebookUtilities while logged in;
 * RecoverDataFromServer swaps in a cloud copy.
 */
using UnityEngine;
using ElbeLor.GameEngine.Libs.DataStore;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ElbeLor.Pelnoro.Core
{
	public class UserData
	{
		/// <summary>
		/// Each Save overwrites this single file whole.
		/// </summary>
		private string dataFilePath = Application.persistentDataPath + "/GameData.dat";

		private UserDataStruct userData;
		private UserDataStruct cloudData;
		public bool dataLoaded = false;
		private DesEncryption desEncrypt = new DesEncryption();
		IFormatter form = new BinaryFormatter ();

		static UserData instance = null;

		public static UserData Instance {
			get {
				if (instance == null) {
					instance = new UserData ();
				}
				return instance;
			}
		}

		public UserDataStruct GetService ()
		{
			return userData;
		}

		public void Load ()
		{
			Debug.Log ("load data");

			DesEncryption desEncrypt = new DesEncryption ();
			IFormatter form = new BinaryFormatter ();
			Debug.Log ("dataFilePath  " + dataFilePath);

			if (File.Exists (dataFilePath)) {
				Debug.Log ("User Data Exists");
				GlobalVariables.FirstEnter = false;
				byte[] encrypted;
				byte[] decrypted;

				encrypted = File.ReadAllBytes (dataFilePath);
				// Decrypt must invert Encrypt in Save exactly; its output goes straight to
				// BinaryFormatter, so any mismatch makes Deserialize fail.
				decrypted = desEncrypt.Decrypt (encrypted);

				MemoryStream encryptStream = new MemoryStream (decrypted);
				userData = (UserDataStruct)form.Deserialize (encryptStream);
				if (userData.SentFriends == null) {
					userData.SentFriends = new List<string> ();
				}
				if (userData.FinishedAchievements == null) {
					userData.FinishedAchievements = new List<string> ();
				}

				if (userData.MonthlyProgress == null) {
					userData.MonthlyProgress = new List<int> ();
				}

				if (userData.AchievementData == null) {
					// Every achievement counter type starts at 0 so later lookups by these keys
					// find an entry.
					userData.AchievementData = new Dictionary<string, int> () {
						{ Constants.TypeHintUsed.ToString (), 0 }, { Constants.TypeWordFound.ToString (), 0 }, { Constants.TypeExtraWordFound.ToString (), 0 }, { Constants.TypeCoinWordFound.ToString (), 0 }, { Constants.TypeConsecutiveLogin.ToString (), 0 }, { Constants.TypeGiftSent.ToString (), 0 }, { Constants.TypeFriendInvited.ToString (), 0 }
					};
				}

				// A zero tick count would mean year one; it is replaced with the start of today.
				if (userData.LastLoginTime.ToString () == "0") {
					userData.LastLoginTime = System.DateTime.Today.Ticks;
					Debug.Log (userData.LastLoginTime);
				}

				if (userData.DailyBonusClaimed == null) {
					// Defaults to four unclaimed (false) flags.
					userData.DailyBonusClaimed = new bool[4];
				}

				Debug.Log ("Has Progress " + userData.HasSavedProgress);
				Debug.Log ("Progress Level" + userData.ProgressLevel);

			} else {

				Debug.Log ("User Data Not Exists");
				Umeng.GA.SetUserLevel(1);//实现需主动调用的setUserLevel()接口用于传入玩家的等级信息

				userData = new UserDataStruct ();
				GlobalVariables.FirstEnter = true;
				// Save a new empty user data when game is first started.
				Save ();
			}

			Debug.Log("remove ad purchased "+ userData.RemoveAdPurchased);
			// If every level was finished and TotalLevel has since grown, level and chapter
			// counters each advance by one and the flag clears, e.g. Level 200 with TotalLevel 240
			// becomes 201.
			if (userData.AllLevelPassed && userData.Level < GameConfig.TotalLevel) {
				Debug.Log ("has new levels");
				userData.Level ++;
				userData.CurrentLevel ++;
				userData.Chapter ++;
				userData.CurrentChapter ++;
				userData.AllLevelPassed = false;
				Save ();
			}

			dataLoaded = true;
		}

		// Should be called when user quits the game or minimize the game.
		public void Save ()
		{
			Debug.Log ("Save Data");
			// The cloud upload needs a live login and runs before the local write, which happens
			// regardless.
			if (FacebookUtilities.Instance != null && FacebookUtilities.Instance.CheckFacebookLogin ()) {
				Debug.Log ("Finished " + Instance.GetService ().FinishedAchievements.Count + " Achievements.");
				for (int i = 0; i < Instance.GetService ().FinishedAchievements.Count; i++) {
					Debug.Log ("Finished Achievenment index: " + i);
				}
				FacebookUtilities.Instance.SaveAllData (userData);

			}

			MemoryStream Ms = new MemoryStream ();
			form.Serialize (Ms, userData);
			byte[] encrypted = desEncrypt.Encrypt (Ms.ToArray ());
			File.WriteAllBytes (dataFilePath, encrypted);
			Debug.Log ("Encrypted: " + encrypted.Length);

		}

		public void SaveToServer ()
		{
			if (FacebookUtilities.Instance != null && FacebookUtilities.Instance.CheckFacebookLogin ()) {
				FacebookUtilities.Instance.SaveAllData (userData);
			}
		}
		//同步云存档
		public void RecoverDataFromServer (UserDataStruct userData)
		{
			if (userData.AchievementData == null) {
				userData.AchievementData = new Dictionary<string, int> () {
					{ Constants.TypeHintUsed.ToString (), 0 }, { Constants.TypeWordFound.ToString (), 0 }, { Constants.TypeExtraWordFound.ToString (), 0 }, { Constants.TypeCoinWordFound.ToString (), 0 }, { Constants.TypeConsecutiveLogin.ToString (), 0 }, { Constants.TypeGiftSent.ToString (), 0 }, { Constants.TypeFriendInvited.ToString (), 0 }
				};
			}
			this.userData = userData;
			// Copying into a new list keeps later changes here from altering the caller's list
			// object.
			this.userData.FinishedAchievements = new List<string> (userData.FinishedAchievements);
		}

		private void CheckCompatibility (UserDataStruct userData)
		{
			UserDataStruct tmp = new UserDataStruct ();

			System.Reflection.FieldInfo[] tfields, ufields;

			tfields = tmp.GetType ().GetFields ();
			ufields = userData.GetType ().GetFields ();

			foreach (System.Reflection.FieldInfo tf in tfields) {
				foreach (System.Reflection.FieldInfo uf in ufields) {
					if (tf.Name == uf.Name) {
						tf.SetValue (uf.Name, uf.GetValue (uf.Name));
					}
				}
			}

		}
	}
}
