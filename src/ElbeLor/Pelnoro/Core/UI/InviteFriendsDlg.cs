/*
 * Lists the friends in FacebookUtilities.Instance.invitableFriendsData as toggle rows and collects
 * the ids to invite. Show destroys the previous rows and ids, then ShowList creates one row per
 * friend and starts every id as selected. Each row's toggle adds or removes its id, and the Select
 * All toggle sets every row. BtnSendInvitationClicked passes the selected ids to InviteFriend, and
 * OnEnable hides the list, Select All and Send and shows the info text when no friends can be
 * invited.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using ElbeLor.Pelnoro.Core.Layout;
namespace ElbeLor.Pelnoro.Core.UI
{
	public  class InviteFriendsDlg:Dialog
	{
		public GameObject slideArea;
		public Toggle selectAll;
		public List<GameObject> invitableFriendItemList;
		/// <summary>
		/// Ids that Send will invite; rows fill it as they are created and toggles edit it
		/// afterwards.
		/// </summary>
		public List<string> selectedFriendsList;

		public GameObject Scroll;
		public GameObject BtnSend;
		public GameObject InfoText;

		private static InviteFriendsDlg instance;
		public static InviteFriendsDlg Instance {
			get {
				return instance;
			}
		}
		protected override void Awake ()
		{
			base.Awake ();
			instance = this;
			invitableFriendItemList = new List<GameObject> ();
			selectedFriendsList = new List<string> ();
		}
        /// <summary>
        /// Chooses between the list controls and the info text by the friend count each time the
        /// dialog becomes active.
        /// </summary>
        void OnEnable()
        {
            if(FacebookUtilities.Instance.invitableFriendsData.Count > 0)
            {
                selectAll.gameObject.SetActive(true);
                BtnSend.SetActive(true);
                InfoText.SetActive(false);
                Scroll.SetActive(true);

            }
            else
            {
                selectAll.gameObject.SetActive(false);
                BtnSend.SetActive(false);
                InfoText.SetActive(true);
                Scroll.SetActive(false);
            }
        }
        protected override void Start ()
		{
			base.Start ();
            
        }
        public override void Show()
        {
            base.Show();
            ClearListAfterLogout();
            ShowList();
        }
        public void ShowList()
        {
            Debug.Log("Creating list...");
            Dictionary<string, Dictionary<string, string>> invitableFriends = FacebookUtilities.Instance.invitableFriendsData;
            // Runs before the empty check, so every call adds 35.5 to the height whether or not
            // rows are made.
            Vector2 sizeDelta = slideArea.GetComponent<RectTransform>().sizeDelta;
            // Give the slide area height
            slideArea.GetComponent<RectTransform>().sizeDelta = new Vector2(
                sizeDelta.x, sizeDelta.y + 35.5f);

            Debug.Log(invitableFriends.Count + " friends can be invited.");
            // Returns with no rows for null or empty data.
            if (invitableFriends == null || invitableFriends.Count == 0)
            {
                return;
            }
            foreach(KeyValuePair<string, Dictionary<string, string>> friend in invitableFriends)
            {
                string id = friend.Key;
                GameObject tempFriend = Instantiate(Resources.Load("Prefabs/UI/Widgets/InvitableFriendItem")) as GameObject;
                tempFriend.name = id;
                // Every friend starts selected, so sending without touching the toggles invites
                // everyone listed.
                selectedFriendsList.Add(id);
                Debug.Log(id);
                Text name = tempFriend.transform.Find("Name").GetComponent<Text>();
                invitableFriendItemList.Add(tempFriend);
                Image profilePicture = tempFriend.transform.Find("ProfilePicture").GetComponent<Image>();
                Toggle tog = tempFriend.GetComponent<Toggle>();
                //Add toggle check
                tog.onValueChanged.AddListener((bool a)=> { ToggleOne(id, tog); });
                tempFriend.transform.SetParent(slideArea.transform, false);
                // Iterate through the properties of a friend
                foreach(KeyValuePair<string, string> pair in friend.Value)
                {
                    // Only the name and picture properties are used; other keys are ignored.
                    if (pair.Key == "name")
                        name.text = pair.Value;
                    else if (pair.Key == "picture")
                        Functions.Instance.GetPictureFromUrl(profilePicture, pair.Value);
                }
                Debug.Log("list created!");
            }
        }
        /// <summary>
        /// Called from each row's listener: checked adds the id, unchecked removes one occurrence
        /// of it, then ShowL logs the whole list.
        /// </summary>
        public void ToggleOne(string id, Toggle tog)
        {
            if (tog.isOn)
            {
                selectedFriendsList.Add(id);
            }else
            {
                selectedFriendsList.Remove(id);
            }
            ShowL();
        }
        /// <summary>
        /// Logs every selected id, one per line.
        /// </summary>
        public void ShowL()
        {
            foreach(string n in selectedFriendsList)
            {
                Debug.Log(n);
            }
        }
        public void ToggleAll()
        {
            Debug.Log("ToggleAll"+selectAll.isOn.ToString());
            // Turning off empties the list; turning on keeps the rows already on, and the rows that
            // flip on come back through their onValueChanged calls.
            if (!selectAll.isOn) selectedFriendsList.Clear();
            AudioManager.Instance.PlayAudioEffect("button");
            for (int j = 0; j < invitableFriendItemList.Count; j++)
            {
                invitableFriendItemList[j].GetComponentInChildren<Toggle>().isOn = selectAll.isOn;
            }
        }
        public void BtnSendInvitationClicked()
        {
            // Sends the current selection; the tip is shown as soon as the call returns.
            FacebookUtilities.Instance.InviteFriend(selectedFriendsList);
            TopCanvasManager.Instance.ShowTip(Constants.TipFriendsInvited);
        }
        // Remove all items after re-login otherwise there will be duplicated items.
        public void ClearListAfterLogout()
        {
            // Destroys the rows and also empties the selection, so ids from an earlier list are
            // not sent.
            for (int i = 0; i < invitableFriendItemList.Count; i++)
            {
                Destroy(invitableFriendItemList[i]);
            }
            invitableFriendItemList.Clear();
            selectedFriendsList.Clear();
        }
    }
}
