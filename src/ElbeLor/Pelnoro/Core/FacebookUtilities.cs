using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using ElbeLor.GameEngine.Libs.DataStore;
using ElbeLor.Pelnoro.Core.UI;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace ElbeLor.Pelnoro.Core
{
    /// <summary>
    /// Facebook login, friends, gifts, invites and the cloud save. Friends and requests come from
    /// Facebook; levels and the cloud save come from the game server, keyed by Facebook id.
    /// </summary>
    public class FacebookUtilities : MonoBehaviour
    {
        /// <summary>Friend id to "name" and "picture".</summary>
        public Dictionary<string, Dictionary<string, string>> friendsData = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>The friends' ids; the player's own id is not among them.</summary>
        public List<string> friendsId = new List<string>();
        /// <summary>Invitable friend id to "name" and "picture".</summary>
        public Dictionary<string, Dictionary<string, string>> invitableFriendsData = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>The friends and the player's own row, each with "name", "picture" and "level", highest level first.</summary>
        public List<KeyValuePair<string, Dictionary<string, string>>> sortedFriendsData = new List<KeyValuePair<string, Dictionary<string, string>>>();
        /// <summary>Gift requests to the player: sender's friend id to request id.</summary>
        public Dictionary<string, string> messages = new Dictionary<string, string>();

        /// <summary>The player's own "name" and "picture".</summary>
        private Dictionary<string, string> myData;

        private static FacebookUtilities instance;

        public static FacebookUtilities Instance { get { return instance; } }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Makes the share a dialog asks for with GlobalVariables.IsSharing: the game's store link
        /// through FB.ShareLink, answered by ShareLinkSuccess, or by ShareLinkFailed when the share
        /// was cancelled or failed.
        /// </summary>
        private void Update()
        {
            if (GlobalVariables.IsSharing)
            {
                GlobalVariables.IsSharing = false;
                FB.ShareLink(new Uri("https://play.google.com/store/apps/details?id=" + GeneralConfig.PackageName), callback: result =>
                    EventManager.Instance.TriggerEvent(result.Cancelled || !string.IsNullOrEmpty(result.Error) ? Constants.ShareLinkFailed : Constants.ShareLinkSuccess));
            }
        }

        public bool CheckFacebookLogin()
        {
            return FB.IsInitialized && FB.IsLoggedIn;
        }

        public void LoginWithFacebook()
        {
            FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, OnLoggedIn);
        }

        private void OnLoggedIn(ILoginResult result)
        {
            EventManager.Instance.TriggerEvent(Constants.FacebookStatusChanged);
            StartCoroutine(ShowLoginNotice(AccessToken.CurrentAccessToken.UserId));
        }

        /// <summary>
        /// The first-login bonus is the account's: an account the cloud keeps no save of gets it,
        /// which LoginNoticeDlg pays when it is confirmed; once its save is in the cloud, logins
        /// on any device show the notice without it. The data is loaded after the cloud answered.
        /// </summary>
        private IEnumerator ShowLoginNotice(string userId)
        {
            UnityWebRequest www = UnityWebRequest.Get(NetworkConfig.LoadDataURL + "?id=" + userId);
            yield return www.SendWebRequest();
            UserData.Instance.GetService().FirstTimeLogin = string.IsNullOrEmpty(www.error) && www.downloadHandler.text == string.Empty;
            DialogManager.Instance.ShowDialog("LoginNoticeDlg");
            GetAllData();
        }

        /// <summary>
        /// Loads the player, friends (ranked by the levels on the server), invitable friends and the
        /// gift requests, and compares the cloud save with this device's data until they have been
        /// reconciled (RecoveredData).
        /// </summary>
        public void GetAllData()
        {
            FB.API("/me?fields=id,name,picture", HttpMethod.GET, OnMeLoaded);
            FB.API("/me/invitable_friends?fields=id,name,picture", HttpMethod.GET, result => invitableFriendsData = ReadPeople(result));
            if (!UserData.Instance.GetService().RecoveredData)
            {
                StartCoroutine(CheckCloudData(AccessToken.CurrentAccessToken.UserId));
            }
        }

        private void OnMeLoaded(IGraphResult result)
        {
            myData = ReadPerson(result.ResultDictionary);
            FB.API("/me/friends?fields=id,name,picture", HttpMethod.GET, OnFriendsLoaded);
        }

        private void OnFriendsLoaded(IGraphResult result)
        {
            friendsData = ReadPeople(result);
            friendsId = new List<string>(friendsData.Keys);
            FB.API("/me/apprequests?fields=id,from", HttpMethod.GET, OnRequestsLoaded);
            StartCoroutine(GetFriendsLevel(AccessToken.CurrentAccessToken.UserId));
        }

        private void OnRequestsLoaded(IGraphResult result)
        {
            messages = new Dictionary<string, string>();
            foreach (Dictionary<string, object> request in (List<object>)result.ResultDictionary["data"])
            {
                messages[(string)((Dictionary<string, object>)request["from"])["id"]] = (string)request["id"];
            }
            if (MainSceneUIManager.Instance != null)
            {
                MainSceneUIManager.Instance.CheckMessages();
            }
        }

        private Dictionary<string, Dictionary<string, string>> ReadPeople(IGraphResult result)
        {
            Dictionary<string, Dictionary<string, string>> people = new Dictionary<string, Dictionary<string, string>>();
            foreach (Dictionary<string, object> person in (List<object>)result.ResultDictionary["data"])
            {
                people[(string)person["id"]] = ReadPerson(person);
            }
            return people;
        }

        private Dictionary<string, string> ReadPerson(IDictionary<string, object> person)
        {
            Dictionary<string, object> picture = (Dictionary<string, object>)((Dictionary<string, object>)person["picture"])["data"];
            return new Dictionary<string, string> { { "name", (string)person["name"] }, { "picture", (string)picture["url"] } };
        }

        /// <summary>
        /// Builds sortedFriendsData from the friends' levels on the server and the player's own
        /// level. Friends with no level there get an empty "level" and go last.
        /// </summary>
        private IEnumerator GetFriendsLevel(string userId)
        {
            UnityWebRequest www = UnityWebRequest.Get(NetworkConfig.FriendsLevelURL + "?ids=" + string.Join(",", friendsId));
            yield return www.SendWebRequest();
            Dictionary<string, object> levels = Functions.Instance.GetJsonDeserializedData(www.downloadHandler.text) ?? new Dictionary<string, object>();

            List<KeyValuePair<string, Dictionary<string, string>>> rows = new List<KeyValuePair<string, Dictionary<string, string>>>();
            rows.Add(new KeyValuePair<string, Dictionary<string, string>>(userId,
                new Dictionary<string, string>(myData) { { "level", UserData.Instance.GetService().Level.ToString() } }));
            foreach (KeyValuePair<string, Dictionary<string, string>> friend in friendsData)
            {
                object level;
                levels.TryGetValue(friend.Key, out level);
                rows.Add(new KeyValuePair<string, Dictionary<string, string>>(friend.Key,
                    new Dictionary<string, string>(friend.Value) { { "level", level == null ? string.Empty : level.ToString() } }));
            }
            sortedFriendsData = rows.OrderByDescending(row => row.Value["level"] == string.Empty ? 0 : int.Parse(row.Value["level"])).ToList();
        }

        /// <summary>
        /// When the cloud save is at a higher level than this device, the player chooses: data
        /// already linked to this account is only behind, so ForceRecoverDlg offers the cloud
        /// alone; other data (never linked, or another account's) gets RecoverDlg with both
        /// sides. Otherwise this device's data is linked to the account and becomes the cloud
        /// save. A failed request leaves the data unreconciled, to be tried again.
        /// </summary>
        private IEnumerator CheckCloudData(string userId)
        {
            UnityWebRequest www = UnityWebRequest.Get(NetworkConfig.LoadDataURL + "?id=" + userId);
            yield return www.SendWebRequest();
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Failed to load the cloud save: " + www.error);
                yield break;
            }

            UserDataStruct local = UserData.Instance.GetService();
            UserDataStruct cloud = www.downloadHandler.text == string.Empty ? null : Decode(www.downloadHandler.text);
            if (cloud != null && cloud.Level > local.Level)
            {
                if (local.FacebookID == userId)
                {
                    DialogManager.Instance.ShowDialog("ForceRecoverDlg");
                    ForceRecoverDlg.Instance.DisplayUserData(cloud);
                }
                else
                {
                    DialogManager.Instance.ShowDialog("RecoverDlg");
                    RecoverDlg.Instance.SetCloudData(cloud);
                    RecoverDlg.Instance.DisplayUserData();
                }
            }
            else
            {
                local.FacebookID = userId;
                local.RecoveredData = true;
                UserData.Instance.Save();
            }
        }

        /// <summary>
        /// Uploads the save once this device's data has been reconciled with the cloud save, so a
        /// save made before that cannot overwrite progress kept in the cloud.
        /// </summary>
        public void SaveAllData(UserDataStruct data)
        {
            if (data.RecoveredData)
            {
                StartCoroutine(Send(NetworkConfig.SaveDataURL + "?id=" + AccessToken.CurrentAccessToken.UserId
                    + "&level=" + data.Level + "&data=" + Uri.EscapeDataString(Encode(data))));
            }
        }

        public void SubmitCurrentLevel()
        {
            StartCoroutine(Send(NetworkConfig.SubmitLevelURL + "?id=" + AccessToken.CurrentAccessToken.UserId
                + "&level=" + UserData.Instance.GetService().Level));
        }

        private IEnumerator Send(string url)
        {
            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();
            if (www.downloadHandler.text != "success")
            {
                Debug.Log("Game server request failed: " + www.error);
            }
        }

        /// <summary>The save as UserData writes it (BinaryFormatter, then DES), in base64.</summary>
        private string Encode(UserDataStruct data)
        {
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, data);
            return Convert.ToBase64String(new DesEncryption().Encrypt(stream.ToArray()));
        }

        private UserDataStruct Decode(string text)
        {
            byte[] decrypted = new DesEncryption().Decrypt(Convert.FromBase64String(text));
            return (UserDataStruct)new BinaryFormatter().Deserialize(new MemoryStream(decrypted));
        }

        /// <summary>
        /// Sends a gift request to each id. The ids go to SentFriends, which disables their gift
        /// buttons, and count toward the gifts-sent achievement (GiftsSent).
        /// </summary>
        public void SendGift(List<string> ids)
        {
            FB.AppRequest("Here is a gift of coins for you!", ids, null, null, null, "gift", "Send a gift", result =>
            {
                UserData.Instance.GetService().SentFriends.AddRange(result.To);
                AchievementManager.Instance.AchievementProgressForward(Constants.TypeGiftSent, result.To.Count());
                if (FriendListDlg.Instance != null)
                {
                    FriendListDlg.Instance.CheckSentFriends();
                }
                UserData.Instance.Save();
            });
        }

        /// <summary>Sends an invite to each id; they count toward the friends-invited achievement (FriendsInvited).</summary>
        public void InviteFriend(List<string> ids)
        {
            FB.AppRequest("Come and play with me!", ids, null, null, null, "invite", "Invite friends", result =>
            {
                AchievementManager.Instance.AchievementProgressForward(Constants.TypeFriendInvited, result.To.Count());
                UserData.Instance.Save();
            });
        }

        /// <summary>
        /// Deletes a gift request, drops its message (the inbox badge follows) and pays its coins;
        /// InboxDlg only flies coins worth nothing and removes the row.
        /// </summary>
        public void DeleteRequest(string requestId)
        {
            FB.API("/" + requestId, HttpMethod.DELETE, result =>
            {
                messages.Remove(messages.First(message => message.Value == requestId).Key);
                MainSceneUIManager.Instance.CheckMessages();
                UserData.Instance.GetService().Coin += GameConfig.Prices[GameConfig.SendGiftReward];
                UserData.Instance.Save();
                EventManager.Instance.TriggerEvent(Constants.UserDataChanged);
            });
        }

        /// <summary>
        /// Logs out and forgets the Facebook data. The next login compares the cloud save again,
        /// since it may be another account's.
        /// </summary>
        public void LogOutFacebook()
        {
            FB.LogOut();
            friendsData.Clear();
            friendsId.Clear();
            invitableFriendsData.Clear();
            sortedFriendsData.Clear();
            messages.Clear();
            UserData.Instance.GetService().RecoveredData = false;
            UserData.Instance.Save();
            if (FriendListDlg.Instance != null)
            {
                FriendListDlg.Instance.ClearListAfterLogout();
            }
            if (InboxDlg.Instance != null)
            {
                InboxDlg.Instance.ClearListAfterLogout();
            }
            if (InviteFriendsDlg.Instance != null)
            {
                InviteFriendsDlg.Instance.ClearListAfterLogout();
            }
            EventManager.Instance.TriggerEvent(Constants.FacebookStatusChanged);
        }
    }
}
