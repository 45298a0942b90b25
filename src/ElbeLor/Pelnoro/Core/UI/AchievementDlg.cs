/*
 * Lists the player's achievements as scrollable rows with progress bars and handles claiming their
 * rewards. Show rebuilds every row through RefreshUI and ShowProgressAchievement, and
 * UpdateItemData fills each row from its string dictionary, using GetProgress for the player's
 * counter. A claim plays a reward sequence and then picks one of three iTween completion callbacks
 * by name. StretchItem removes the row, GetNextAchievement swaps in the next achievement in place,
 * and StretchAndMove followed by MoveItemToBottom moves the next achievement to the end of the
 * list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class AchievementDlg : Dialog
    {
        /// <summary>
        /// Row objects created by the last rebuild, kept so RefreshUI can destroy them before
        /// making new ones.
        /// </summary>
        List<GameObject> items;
        /// <summary>
        /// Achievement id paired with its field dictionary (GOAL_NUM, TYPE, NAME and so on),
        /// re-read and re-sorted on each rebuild.
        /// </summary>
        List<KeyValuePair<string, Dictionary<string, string>>> achievements;
        public GameObject slideArea;

        /// <summary>
        /// Set in Awake, so it stays null until a dialog has awoken and then points to the most
        /// recent one.
        /// </summary>
        static AchievementDlg instance = null;
        public static AchievementDlg Instance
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
            this.items = new List<GameObject>();
            // Taken here so ShowProgressAchievement has a list to clear extra keys from on its
            // first call.
            this.achievements = AchievementManager.Instance.CurrentAchievementInfos.ToList();
        }
        // Use this for initialization
        protected override void Start()
        {
            base.Start();
        }

        void OnEnable()
        {
            
        }

        public override void Show()
        {
            base.Show();
            RefreshUI();
            // Only the first opening sets the tutorial flag, so the extra achievement check runs
            // once per saved profile.
            if (!UserData.Instance.GetService().AchievementTutorial)
            {
                UserData.Instance.GetService().AchievementTutorial = true;
                MainSceneUIManager.Instance.CheckAchievement();
            }
        }
        /// <summary>
        /// Destroys the existing rows and then builds them again, so calling it twice does not
        /// duplicate rows.
        /// </summary>
        public void RefreshUI()
        {
            //destory old item
            for (int i = 0; i < this.items.Count; i++)
            {
                Destroy(this.items[i]);
            }
            this.items.Clear();

            //create new item
            ShowProgressAchievement();
            MainSceneUIManager.Instance.CheckAchievement();
        }

        public void ShowProgressAchievement()
        {
            for (int i = 0; i < this.achievements.Count; i++)
            {
                // Drops keys that a previous call added, because Dictionary.Add throws if the key
                // is already present.
                this.achievements[i].Value.Remove("PROGRESS");
                this.achievements[i].Value.Remove("PERCENT");
            }
            this.achievements = AchievementManager.Instance.CurrentAchievementInfos.ToList();
            Debug.Log("Show Achievement Progress");
            if (this.achievements == null || this.achievements.Count == 0)
            {
                return;
            }
            for (int i = 0; i < this.achievements.Count; i++)
            {
                int progress = 0;
                float per = 0.0f;
                // GOAL_NUM must be an integer string, or int.Parse throws and stops the rebuild.
                int goal = int.Parse(this.achievements[i].Value["GOAL_NUM"]);
                progress = this.GetProgress(this.achievements[i].Value["TYPE"]);
                // A ratio clamped to 0..1, for example 3 of 10 gives 0.3 and 15 of 10 gives 1.
                per = Mathf.Clamp(((float)progress / (float)goal), 0f, 1f);
                this.achievements[i].Value.Add("PROGRESS", progress.ToString());
                Debug.Log("Percent is: " + per.ToString());
                this.achievements[i].Value.Add("PERCENT", per.ToString());
            }
            // The parameters are swapped so the sort is descending: rows at 1.0 (ready to claim)
            // come before 0.5 and 0.
            this.achievements.Sort((pair2, pair1) =>
            {
                return float.Parse(pair1.Value["PERCENT"]).CompareTo(float.Parse(pair2.Value["PERCENT"]));
            }
            );
            Vector2 size = slideArea.GetComponent<RectTransform>().sizeDelta;
            // Each row takes 125 units of height, so four achievements make the content 500 tall.
            slideArea.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, 125 * achievements.Count);
            // Resets the scroll position to the top after the rebuild.
            slideArea.transform.localPosition = new Vector3(slideArea.transform.localPosition.x, 0f, slideArea.transform.localPosition.z);
            foreach (var achievement in achievements)
            {
                // Naming each row after its id lets GetNextAchievement and MoveItemToBottom work
                // out the next id from the name.
                GameObject item = CreateItem(achievement);
                item.name = achievement.Key;
                item.transform.SetParent(slideArea.transform, false);
                items.Add(item);
            }
        }

        /// <summary>
        /// Loads the item prefab from Resources for each row and fills it with this achievement's
        /// data.
        /// </summary>
        private GameObject CreateItem(KeyValuePair<string, Dictionary<string, string>> achievement)
        {
            GameObject item = Instantiate(Resources.Load("Prefabs/UI/Widgets/AchievementItem")) as GameObject;
            UpdateItemData(item, achievement.Key, achievement.Value);

            return item;
        }

        /// <summary>
        /// Also called again on a row that already exists, with the next id, so it resets every
        /// part of the row it changes: the Claimed mark, the reward scale, the sprites and the
        /// button listeners.
        /// </summary>
        private void UpdateItemData(GameObject item, string key, Dictionary<string, string> info)
        {
            GameObject body = item.transform.Find("Body").gameObject;
            Text name = body.transform.Find("Name").GetComponent<Text>();
            Text description = body.transform.Find("Description").GetComponent<Text>();

            Image icon = body.transform.Find("Icon").GetComponent<Image>();
            Text level = icon.transform.Find("Level").GetComponent<Text>();
            GameObject done = icon.transform.Find("Done").gameObject;

            GameObject progressBar = body.transform.Find("ProgressBar").gameObject;
            Text progressText = progressBar.transform.Find("ProgressText").GetComponent<Text>();
            Image fill = progressBar.transform.Find("Fill").GetComponent<Image>();
            GameObject reward = body.transform.Find("Reward").gameObject;
            GameObject claimed = body.transform.Find("Claimed").gameObject;
            // Hidden until MoveItem shows it after a claim.
            claimed.SetActive(false);


            // MoveItem scales the reward to zero, so a reused row needs full scale again.
            reward.transform.localScale = new Vector3(1, 1, 1);
            Button rewardButton = reward.GetComponent<Button>();
            Text rewardNum = reward.transform.Find("RewardNum").GetComponent<Text>();
            // Only level achievements write the goal into the icon's Level label.
            if (info["TYPE"] == Constants.TypeLevel.ToString())
            {
                level.text = info["GOAL_NUM"];
            }
            name.text = info["NAME"];
            description.text = info["DESCRIPTION"];
            rewardNum.text = "+" + info["REWARD_NUM"];
            icon.sprite = Resources.Load<Sprite>(info["ICON"]);
            icon.SetNativeSize();
            if (info["TYPE"] == Constants.TypeExtraWordFound.ToString())
            {
                icon.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(88, 100);
            }
            // This is recomputed here rather than read from the PROGRESS key, so rows built for
            // the next id after a claim also get current values.
            int currProgress = GetProgress(info["TYPE"]);
            int goal = int.Parse(info["GOAL_NUM"]);
            progressText.text = currProgress + "/" + info["GOAL_NUM"];
            // Unclamped, for example 3 of 10 fills 0.3; at or past the goal the reward turns
            // claimable below.
            fill.fillAmount = (float)currProgress / (float)goal;

            if (currProgress >= goal)
            {
                reward.GetComponent<Image>().raycastTarget = true;
                reward.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Element2/lvsedi");
                done.SetActive(true);
                // Clears listeners from earlier fills of this row so that one click claims only
                // once.
                rewardButton.onClick.RemoveAllListeners();
                rewardButton.onClick.AddListener(() =>
                {
                    AudioManager.Instance.PlayAudioEffect("show_reward");
                    // Stops further clicks while the claim animation runs.
                    reward.GetComponent<Image>().raycastTarget = false;

                    AchievementManager.Instance.ClaimAchievement(key);
                    Umeng.GA.Bonus(int.Parse(info["REWARD_NUM"]), Umeng.GA.BonusSource.Source5);
                    TopCanvasManager.Instance.ShowRewardCoin(
                        reward.transform.position,
                        Functions.Instance.GetCurrentCoinImage().transform.position,
                        0.6f,
                        int.Parse(info["REWARD_NUM"]),
                        3);
                    // By default the claimed row collapses and is not replaced.
                    string callback = "StretchItem";
                    // Achievements of one chain have consecutive numeric ids, for example claiming
                    // "12" checks "13".
                    string nextKey = (int.Parse(key) + 1).ToString();
                    Dictionary<string, string> nextInfo = new Dictionary<string, string>();
                    // When key + 1 exists but has a different TYPE, the chain has ended too and the
                    // row collapses.
                    if (AchievementManager.Instance.CurrentAchievementInfos.TryGetValue(nextKey, out nextInfo))
                    {
                        if (nextInfo["TYPE"] == info["TYPE"])
                        {
                            //get next and move in to bottom
                            int nextGoal = int.Parse(AchievementManager.Instance.CurrentAchievementInfos[nextKey]["GOAL_NUM"]);
                            // If the player already meets the next goal, for example progress 60
                            // against a next goal of 50, the row swaps to it in place. Otherwise
                            // the row leaves and the next achievement goes to the bottom.
                            if (currProgress >= nextGoal)
                            {
                                callback = "GetNextAchievement";
                            }
                            else
                            {
                                //interpolate and move in to bottom
                                callback = "StretchAndMove";
                            }
                        }
                    }
                    else
                    {
                        //Run out of achievement
                        callback = "StretchItem";
                    }
                    MoveItem(body, callback);
                    MainSceneUIManager.Instance.CheckAchievement();
                });
            }
            else
            {
                reward.GetComponent<Image>().raycastTarget = false;
                reward.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Element2/zongsedi");
                done.SetActive(false);
            }
        }
        /// <summary>
        /// Maps a type string to the matching counter in the player's saved data; an unknown type
        /// logs an error and counts as 0.
        /// </summary>
        private int GetProgress(string type)
        {
            int progress = 0;
            if (type == Constants.TypeLevel.ToString())
            {
                // Level minus one, so a player on level 5 counts 4 levels.
                progress = UserData.Instance.GetService().Level - 1;
            }
            else if (type == Constants.TypeHintUsed.ToString())
            {
                progress = UserData.Instance.GetService().HintUsed;

            }
            else if (type == Constants.TypeWordFound.ToString())
            {
                progress = UserData.Instance.GetService().WordsFound;

            }
            else if (type == Constants.TypeExtraWordFound.ToString())
            {
                progress = UserData.Instance.GetService().ExtraWordsFound;

            }
            else if (type == Constants.TypeCoinWordFound.ToString())
            {
                progress = UserData.Instance.GetService().CoinWordsFound;
            }
            else if (type == Constants.TypeConsecutiveLogin.ToString())
            {
                progress = UserData.Instance.GetService().ConsecutiveLogin;
            }
            else if (type == Constants.TypeFriendInvited.ToString())
            {
                progress = UserData.Instance.GetService().FriendsInvited;
            }
            else if (type == Constants.TypeGiftSent.ToString())
            {
                progress = UserData.Instance.GetService().GiftsSent;
            }
            else
            {
                Debug.LogError("Undefined achievement type.");
            }
            return progress;
        }

        /// <summary>
        /// Shows the Claimed mark, shrinks the reward button, then after 0.7 s nudges the body 10
        /// units right over 0.5 s. When the move ends, iTween calls the method named by callback on
        /// this dialog's GameObject, passing the row (the body's parent).
        /// </summary>
        private void MoveItem(GameObject go, string callback)
        {
            GameObject claimed = go.transform.Find("Claimed").gameObject;
            GameObject reward = go.transform.Find("Reward").gameObject;
            claimed.SetActive(true);
            iTween.ScaleTo(reward, Vector3.zero, 0.2f);
            iTween.ScaleTo(claimed, new Vector3(1.0f, 1.0f, 1.0f), 0.75f);

            Hashtable args = new Hashtable();
            args.Add("x", 10);
            args.Add("time", 0.5f);
            args.Add("easeType", iTween.EaseType.easeInSine);
            args.Add("delay", 0.7f);
            args.Add("oncomplete", callback);
            if (callback == "StretchItem")
            {
                args.Add("oncompletetarget", this.gameObject);
                args.Add("oncompleteparams", go.transform.parent.gameObject);
            }
            else if (callback == "GetNextAchievement")
            {
                // GetNextAchievement needs the row and its current id, so both go in one
                // Hashtable.
                Hashtable param = new Hashtable();
                param.Add("gameObject", go.transform.parent.gameObject);
                param.Add("currId", go.transform.parent.gameObject.name);
                args.Add("oncompletetarget", this.gameObject);
                args.Add("oncompleteparams", param);
            }
            else if (callback == "StretchAndMove")
            {
                args.Add("oncompletetarget", this.gameObject);
                args.Add("oncompleteparams", go.transform.parent.gameObject);
            }
            iTween.MoveBy(go, args);
        }
        /// <summary>
        /// Renames the row to the next id, refills it, and slides its body in from local x -1000 to
        /// 0 over 0.5 s.
        /// </summary>
        private void GetNextAchievement(Hashtable args)
        {
            GameObject go = (GameObject)args["gameObject"];
            string currId = args["currId"].ToString();
            string nextId = (int.Parse(currId) + 1).ToString();
            go.name = (nextId);
            GameObject body = go.transform.Find("Body").gameObject;
            body.transform.localPosition = new Vector3(-1000f, 0, 0);
            UpdateItemData(go, nextId, AchievementManager.Instance.CurrentAchievementInfos[nextId]);
            Hashtable args1 = new Hashtable();
            args1.Add("x", 0);
            args1.Add("islocal", true);
            args1.Add("time", 0.5f);
            args1.Add("easeType", iTween.EaseType.easeInSine);
            iTween.MoveTo(body, args1);
        }
        /// <summary>
        /// Tweens a value from 120 down to 0 over 0.2 s, reporting each step through "Stretch", and
        /// shrinks the scroll content by one 125-unit row.
        /// </summary>
        private void StretchItem(GameObject go)
        {
            Hashtable args = new Hashtable();
            args.Add("from", 120);
            args.Add("to", 0);
            args.Add("ontarget", go);
            args.Add("onupdate", "Stretch");
            args.Add("time", 0.2f);
            args.Add("easeType", iTween.EaseType.easeInSine);
            iTween.ValueTo(go, args);
            // The content height drops by one row and never grows back here, because the row is
            // not replaced.
            Vector2 size = slideArea.GetComponent<RectTransform>().sizeDelta;
            slideArea.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, size.y - 125);
        }
        /// <summary>
        /// Runs the same 120-to-0 tween as StretchItem, but then calls MoveItemToBottom with the
        /// row and its id, so the content height is unchanged.
        /// </summary>
        private void StretchAndMove(GameObject go)
        {
            Hashtable args = new Hashtable();
            args.Add("from", 120);
            args.Add("to", 0);
            args.Add("ontarget", go);
            args.Add("onupdate", "Stretch");
            args.Add("time", 0.2f);
            args.Add("easeType", iTween.EaseType.easeInSine);
            args.Add("oncomplete", "MoveItemToBottom");
            args.Add("oncompletetarget", this.gameObject);
            Hashtable param = new Hashtable();
            param.Add("gameObject", go);
            param.Add("currId", go.name);
            args.Add("oncompleteparams", param);
            iTween.ValueTo(go, args);
        }
        private void MoveItemToBottom(Hashtable args)
        {
            GameObject go = (GameObject)args["gameObject"];
            string nextId = (int.Parse(args["currId"].ToString()) + 1).ToString();
            // Moving the row to the last sibling puts the next achievement at the end of the list.
            go.transform.SetAsLastSibling();
            UpdateItemData(go, nextId, AchievementManager.Instance.CurrentAchievementInfos[nextId]);
            GameObject body = go.transform.Find("Body").gameObject;
            body.transform.localPosition = new Vector3(-1000f, 0, 0);
            // Gives the row its fixed 575 by 120 size again after the stretch.
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(575, 120);
            Hashtable args1 = new Hashtable();
            args1.Add("x", 0);
            args1.Add("time", 0.5f);
            args1.Add("easeType", iTween.EaseType.easeInSine);
            args1.Add("islocal", true);
            iTween.MoveTo(body, args1);
        }
    }
}
