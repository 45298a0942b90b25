/*
 * Builds the inbox of gift requests from FacebookUtilities.Instance.messages. Each entry in that
 * dictionary is keyed by friend id, holds a request id as its value, and gets one prefab row. Show
 * clears the old rows and rebuilds them. Each row's Collect button deletes its request, plays a
 * coin fly, and removes both its dictionary entry and its row, while Collect All deletes every
 * listed request at once. CheckMessageCount keeps the empty-state text and the Collect All button
 * in step with the shared dictionary, and OnEnable and OnDisable pair the CoinFlyComplete
 * subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using ElbeLor.Pelnoro.Core.Layout;

namespace ElbeLor.Pelnoro.Core.UI
{
	public  class InboxDlg:Dialog
	{
		public GameObject slideArea;
		/// <summary>
		/// Rows created by ShowMessageList; each row's name holds its request id, which
		/// BtnCollectAllClicked reads back.
		/// </summary>
		public List<GameObject> messageList;
		public GameObject noMsgInfo;
		public GameObject collectAll;

		/// <summary>
		/// Kept in a field so OnDisable passes StopListening the same delegate that OnEnable
		/// registered.
		/// </summary>
		UnityEngine.Events.UnityAction eventListener;

		/// <summary>
		/// Set in Awake, so it points at the most recently awakened instance.
		/// </summary>
		private static InboxDlg instance;
		public static InboxDlg Instance {
			get {
				return instance;
			}
		}

		protected override void Awake ()
		{
			base.Awake ();
			messageList = new List<GameObject> ();
			instance = this;
            eventListener = new UnityEngine.Events.UnityAction(CoinFlyEnd);
        }

		protected override void Start ()
		{
			base.Start ();
		}
        public override void Show()
        {
            base.Show();
            // Clearing before building keeps rows from an earlier Show from staying next to the
            // new ones.
            ClearListAfterLogout();
            ShowMessageList();
        }
        public void ShowMessageList()
        {
            if (FacebookUtilities.Instance.messages.Count > 0)
            {
                noMsgInfo.SetActive(false);
                // Content height is 150 units per message, e.g. 4 messages give a height of 600,
                // so the scroll area fits every row.
                Vector2 sizeDelta = slideArea.GetComponent<RectTransform>().sizeDelta;
                slideArea.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeDelta.x, 150 * FacebookUtilities.Instance.messages.Count);
                foreach (KeyValuePair<string, string> message in FacebookUtilities.Instance.messages)
                {
                    GameObject tempInboxItem = Instantiate(Resources.Load("Prefabs/UI/Widgets/InboxItem")) as GameObject;
                    messageList.Add(tempInboxItem);
                    tempInboxItem.transform.SetParent(slideArea.transform, false);
                    // The request id becomes the row's name, which lets BtnCollectAllClicked pass
                    // it to DeleteRequest later.
                    tempInboxItem.name = message.Value;
                    Text name = tempInboxItem.transform.Find("Name").GetComponent<Text>();
                    Button collect = tempInboxItem.transform.Find("Collect").GetComponent<Button>();
                    Text collectReward = collect.transform.Find("Reward").GetComponent<Text>();
                    collectReward.text = "+" + GameConfig.Prices[GameConfig.SendGiftReward];
                    Image profilePicture = tempInboxItem.transform.Find("ProfilePicture").GetComponent<Image>();
                    name.text = FacebookUtilities.Instance.friendsData[message.Key]["name"];
                    Functions.Instance.GetPictureFromUrl(profilePicture, FacebookUtilities.Instance.friendsData[message.Key]["picture"]);
                    // The lambda captures this row's message and button, so each row removes its
                    // own dictionary entry by friend id, then its own row, and refreshes the empty
                    // state.
                    collect.onClick.AddListener(() => { BtnCollectClicked(message.Value);
                        TopCanvasManager.Instance.ShowRewardCoin(collect.gameObject.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0, 0, 3);
                        FacebookUtilities.Instance.messages.Remove(message.Key);
                        messageList.Remove(collect.transform.parent.gameObject);
                        Destroy(collect.transform.parent.gameObject);
                        CheckMessageCount();
                    });
                }
            }
            else
            {
                noMsgInfo.SetActive(true);
            }
        }
        public void BtnCollectClicked(string requestId)
        {
            FacebookUtilities.Instance.DeleteRequest(requestId);
        }
        public void BtnCollectAllClicked()
        {
            // The row count is read before any deletion so the analytics bonus covers every row,
            // e.g. 3 rows with a reward price of 10 report 30.
            int messageCount = messageList.Count;
            TopCanvasManager.Instance.ShowRewardCoin(collectAll.transform.position, Functions.Instance.GetCurrentCoinImage().transform.position, 0, 0, 3);
            Umeng.GA.Bonus(GameConfig.Prices[GameConfig.SendGiftReward] * messageCount, Umeng.GA.BonusSource.Source10);
            for (int i = 0; i < messageCount; i++)
            {
                FacebookUtilities.Instance.DeleteRequest(messageList[i].name);
                FacebookUtilities.Instance.messages.Remove(messageList[i].name);
            }
            // Empties the shared dictionary outright after the per-row removals;
            // ClearListAfterLogout then destroys the rows and refreshes the empty state.
            FacebookUtilities.Instance.messages.Clear();
            Debug.Log("Current messages num: " + FacebookUtilities.Instance.messages.Count);
            ClearListAfterLogout();
        }
        public void OnEnable()
        {
            CheckMessageCount();
            EventManager.Instance.StartListening(Constants.CoinFlyComplete, eventListener);
        }
        void OnDisable()
        {
            EventManager.Instance.StopListening(Constants.CoinFlyComplete, eventListener);
        }
        public void CheckMessageCount()
        {
            Debug.Log(FacebookUtilities.Instance.messages.Count);
            // Checks the shared dictionary rather than messageList, so the state follows the data
            // even before any rows exist.
            if (FacebookUtilities.Instance.messages.Count == 0)
            {
                noMsgInfo.SetActive(true);
                collectAll.SetActive(false);
            }
            else
            {
                noMsgInfo.SetActive(false);
                collectAll.SetActive(true);
            }
        }
        void CoinFlyEnd()
        {

        }
        public void BtnCloseClicked()
        {
            Close();
        }
        //Remove all items after re-login otherwise there will be duplicated items.
        public void ClearListAfterLogout()
        {
            // Destroys every row, empties the list, then refreshes the empty-state controls
            // through CheckMessageCount.
            for (int i = 0; i < messageList.Count; i++)
            {
                Destroy(messageList[i]);
            }
            messageList.Clear();
            CheckMessageCount();
        }

    }
}
