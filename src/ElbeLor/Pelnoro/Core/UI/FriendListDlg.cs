/*
 * Builds a friend leaderboard inside slideArea from FacebookUtilities.sortedFriendsData each time
 * the dialog is shown. ShowFriendList destroys the previous rows, sizes the content area, then
 * creates one prefab row per friend that has a level. Each row is filled with rank, name, picture
 * and level, and gets a gift button. Every row GameObject is named with the friend's id, and
 * CheckSentFriends, UpdateMyLevel and the gift button listeners all find rows through that name.
 * ClearListAfterLogout removes the rows without rebuilding them, and the static Instance is set in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class FriendListDlg : Dialog
    {
        private static FriendListDlg instance;

        public GameObject slideArea;
        /// <summary>
        /// Rows created by ShowFriendList, in list order. The list is recreated in Awake, so it is
        /// empty before the first Show.
        /// </summary>
        public List<GameObject> friendItemList;

        public static FriendListDlg Instance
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
            friendItemList = new List<GameObject>();
        }

        protected override void Start()
        {
            base.Start();
        }

        public override void Show()
        {
            base.Show();

            ShowFriendList();
        }
        /// <summary>
        /// Called from Show. It rebuilds the whole list from the current sortedFriendsData rather
        /// than updating the rows already present.
        /// </summary>
        public void ShowFriendList()
        {

            // Old rows are destroyed first so that showing the dialog again does not stack a
            // second copy of every row.
            for (int i = 0; i < friendItemList.Count; i++)
            {
                Destroy(friendItemList[i]);
            }
            friendItemList.Clear();

            List <KeyValuePair<string,Dictionary<string, string>>> friendsDataDic = FacebookUtilities.Instance.sortedFriendsData;
           
            
            
            Vector2 size = slideArea.GetComponent<RectTransform>().sizeDelta;
            // The content height is 105 units per entry and counts every entry, including those
            // skipped below. For example, 12 entries give a height of 1260.
            slideArea.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, 105 * friendsDataDic.Count);

            for (int i = 0; i < friendsDataDic.Count; i++)
            {
                Debug.Log(friendsDataDic[i].Key);

                // Entries with a null or empty level get no row. The indexer needs every entry to
                // carry a "level" key, because Dictionary throws on a missing key.
                if (friendsDataDic[i].Value["level"] == null || friendsDataDic[i].Value["level"] == string.Empty) continue;
               
                GameObject friendListItem = Instantiate(Resources.Load("Prefabs/UI/Widgets/FriendDataItem")) as GameObject;
                friendListItem.name = friendsDataDic[i].Key;
                friendItemList.Add(friendListItem);
                // Passing false keeps the prefab's local position, scale and size under the scroll
                // content instead of preserving its world placement.
                friendListItem.transform.SetParent(slideArea.transform, false);

                Text name = friendListItem.transform.Find("Name").GetComponent<Text>();
                Text level = friendListItem.transform.Find("Level").GetComponent<Text>();
                Button btnSendGift = friendListItem.transform.Find("SendGift").GetComponent<Button>();
                // friendListItem is declared inside the loop, so each closure holds its own row
                // and sends that row's friend id when clicked.
                btnSendGift.onClick.AddListener(() => BtnSendGiftClicked(friendListItem.name));
                Image picture = friendListItem.transform.Find("ProfilePicture").GetComponent<Image>();

                // The player's own row is tinted and has no gift button.
                if (friendListItem.name == UserData.Instance.GetService().FacebookID)
                {
                    Image background = friendListItem.GetComponent<Image>();
                    background.color = new Color32(240, 215, 170, 255);
                    btnSendGift.gameObject.SetActive(false);
                }

                // The rank comes from i, the position in the sorted list, and skipped entries
                // still use up a rank. Indices 0 to 2 load the sprites no1 to no3; index 3 shows
                // the text "4".
                if(i <= 2)
                {
                    Image rank = friendListItem.transform.Find("RankImg").GetComponent<Image>();
                    rank.sprite = Resources.Load<Sprite>("Textures/Element2/no"+(i+1));
                    rank.gameObject.SetActive(true);

                }
                else
                {
                    Text rank = friendListItem.transform.Find("RankText").GetComponent<Text>();
                    rank.text = (i+1).ToString();
                    rank.gameObject.SetActive(true);
                }
                               

                // Only the "name", "picture" and "level" keys are used, and other keys are
                // ignored. A level value of 12 becomes "Level  12".
                foreach (var item in friendsDataDic[i].Value)
                {
                    if(item.Key == "name")
                    {
                        Debug.Log("name: "+item.Key);
                        name.text = item.Value ;
                    }
                    else if(item.Key == "picture")
                    {
                        Debug.Log("picture: " + item.Key);
                        Functions.Instance.GetPictureFromUrl(picture, item.Value);                        
                    }
                    else if(item.Key == "level")
                    {
                        Debug.Log("level: " + item.Key);
                        level.text = "Level " + " " + item.Value;
                    }
                }

            }
            // This runs after every row exists, so friends who were already gifted get their
            // buttons disabled.
            CheckSentFriends();
        }

        public void BtnSendGiftClicked(string friendId)
        {
            FacebookUtilities fbu = FacebookUtilities.Instance;
            List<string> ids = new List<string>();
            ids.Add(friendId);
            fbu.SendGift(ids);
        }

        /// <summary>
        /// Gifts every friend id that is neither in SentFriends nor the player's own id, all in a
        /// single SendGift call. The call is still made when the list ends up empty.
        /// </summary>
        public void BtnSendToAllFrndsClicked()
        {
            List<string> ids = new List<string>();
            for (int i = 0; i < FacebookUtilities.Instance.friendsId.Count; i++)
            {
                if(!UserData.Instance.GetService().SentFriends.Contains(FacebookUtilities.Instance.friendsId[i])
                    && FacebookUtilities.Instance.friendsId[i] != UserData.Instance.GetService().FacebookID)
                {
                    ids.Add(FacebookUtilities.Instance.friendsId[i]);
                }
            }
            FacebookUtilities.Instance.SendGift(ids);
        }

        public void BtnCloseClicked()
        {
            Close();
        }

        /// <summary>
        /// Compares every sent id with every row name and disables the first Button found under a
        /// matching row.
        /// </summary>
        public void CheckSentFriends()
        {
            for (int i = 0; i < UserData.Instance.GetService().SentFriends.Count; i++)
            {
                for (int j = 0; j < friendItemList.Count; j++)
                {
                    if(UserData.Instance.GetService().SentFriends[i] == friendItemList[j].name)
                    {
                        friendItemList[j].GetComponentInChildren<Button>().interactable = false;
                    }
                }
            }
        }


        /// <summary>
        /// Rewrites only the player's own row, using the current UserData level. Nothing happens
        /// when no rows exist.
        /// </summary>
        public void UpdateMyLevel()
        {
            if (friendItemList.Count > 0)
            {
                for (int i = 0; i < friendItemList.Count; i++)
                {
                    if (friendItemList[i].name == UserData.Instance.GetService().FacebookID)
                    {
                        Text level = friendItemList[i].transform.Find("Level").GetComponent<Text>();
                        level.text = "Level " + " " + UserData.Instance.GetService().Level;
                    }
                }
            }

        }

        public void BtnInviteFriendsClicked()
        {
            DialogManager.Instance.ShowDialog("InviteFriendsDlg");
            Hide();
        }

        /// <summary>
        /// Does the same teardown that ShowFriendList starts with, but builds no new rows.
        /// </summary>
        public void ClearListAfterLogout()
        {
            for (int i = 0; i < friendItemList.Count; i++)
            {
                Destroy(friendItemList[i]);
            }
            friendItemList.Clear();
        }


    }
}
