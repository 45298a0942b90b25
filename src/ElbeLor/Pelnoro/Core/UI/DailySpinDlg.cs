/*
 * Runs the daily roulette. Awake lays out one item per DailySpinConfig.Rewards entry, and a single
 * button first spins and then claims. A spin draws a weighted reward and turns the wheel for five
 * seconds. iTween's completion then leads through FadeOut and a 0.8 s Invoke to ShowReward, whose
 * coroutine fades the wheel, lifts out the won item and renames the button to Claim. Claiming a
 * coin reward flies coins and waits for Constants.CoinFlyComplete, while a hint discount is
 * written to user data at once. Both paths then either offer a reward video or close. button.name
 * and rewardIndex carry the state between these steps.
 */
namespace ElbeLor.Pelnoro.Core.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    /// <summary>
    /// Daily Spin Dlg.
    /// </summary>
    public class DailySpinDlg : Dialog
    {
        /// <summary>
        /// roulette
        /// </summary>
        public GameObject roulette;
        /// <summary>
        /// rouletteBg
        /// </summary>
        public GameObject rouletteBg;
        /// <summary>
        /// button
        /// </summary>
        public GameObject button;
        /// <summary>
        /// buttonWatchVid
        /// </summary>
        public GameObject buttonWatchVid;
        /// <summary>
        /// pointer
        /// </summary>
        public GameObject pointer;
        /// <summary>
        /// bgLight
        /// </summary>
        public GameObject bgLight;
        /// <summary>
        /// mask
        /// </summary>
        public GameObject mask;
        /// <summary>
        /// close
        /// </summary>
        public GameObject close;
        /// <summary>
        /// congrats
        /// </summary>
        public GameObject congrats;
        /// <summary>
        /// info
        /// </summary>
        public GameObject info;
        /// <summary>
        /// reward num
        /// </summary>
        public Text[] rewardNum;
        /// <summary>
        /// event listeners
        /// </summary>
        private UnityAction eventListener;
        /// <summary>
        /// reward index
        /// </summary>
        private int rewardIndex;

        /// <summary>
        /// instance
        /// </summary>
        private static DailySpinDlg instance = null;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static DailySpinDlg Instance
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
            // Cleared before base.Awake, so a fresh dialog starts with no won entry.
            this.rewardIndex = 0;
            base.Awake();
            // Each Awake overwrites the static, so Instance refers to the most recently awoken
            // dialog.
            instance = this;
            // Built once so OnEnable, OnDisable and ShowCoinCallBack all pass the same delegate to
            // EventManager.
            this.eventListener = new UnityAction(this.ShowCoinCallBack);
            ElbeLor.Pelnoro.Core.Functions.Instance.LoopRotate(this.bgLight, 24f);
            // Items are built here, once per dialog object, before any spin can look them up.
            this.InitRewards();
        }

        /// <summary>
        /// Inits the rewards.
        /// </summary>
        private void InitRewards()
        {
            for (int i = 0; i < DailySpinConfig.Rewards.Length; i++)
            {
                // The entry's index picks its slot in RoulettePos and RouletteRads and gives the
                // item its name. The claim path also reads DailySpinConfig.Rewards[rewardIndex],
                // so it expects each entry's index to equal its position in the array.
                int index = DailySpinConfig.Rewards[i]["index"];
                GameObject roulletReward = Instantiate(Resources.Load("Prefabs/UI/Widgets/RouletteRewardItem")) as GameObject;
                roulletReward.transform.SetParent(this.roulette.transform, false);
                roulletReward.transform.localPosition = DailySpinConfig.RoulettePos[index];
                Quaternion q;
                q = new Quaternion();
                // Counter-rotating by the slot angle keeps the item upright once the wheel stops.
                // With a slot angle of 45 the item sits at 315, Spin turns the wheel to 45 - 1800
                // = -1755, and the sum -1440 is four whole turns.
                q.eulerAngles = new Vector3(0f, 0f, 360f - DailySpinConfig.RouletteRads[index]);
                roulletReward.transform.localRotation = q;
                // Names are one-based, so index 0 becomes "1". BtnClicked and _ShowReward find the
                // won item by this name.
                roulletReward.name = (index + 1).ToString();
                Text rewardText = roulletReward.transform.Find("CoinRewardNum").GetComponent<Text>();
                Text discountText = roulletReward.transform.Find("DiscountNum").GetComponent<Text>();
                GameObject hintRewardTime = roulletReward.transform.Find("HintRewardTime").gameObject;

                // Any type other than the coin type is laid out as a one-hour hint discount.
                if (DailySpinConfig.Rewards[i]["type"] == DailySpinConfig.SpinRewardCoin)
                {
                    rewardText.gameObject.SetActive(true);
                    discountText.gameObject.SetActive(false);
                    hintRewardTime.SetActive(false);
                    rewardText.text = "x" + DailySpinConfig.Rewards[i]["num"].ToString();
                    roulletReward.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Element2/zhuanpan_jiangli2");
                }
                else
                {
                    roulletReward.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Element2/zhuanpan_jiangli1");
                    rewardText.gameObject.SetActive(true);
                    rewardText.text = "1 Hour";
                    discountText.gameObject.SetActive(true);
                    // num is the percent off. With num 20 and a hint price of 100 this shows 100 *
                    // 80 / 100 = 80, rounded down as the hint is charged.
                    discountText.text = (GameConfig.Prices[GameConfig.HintPrice] * (100 - DailySpinConfig.Rewards[i]["num"]) / 100).ToString();
                }

                // The sprite's native size is shrunk by 1.85 on each axis, so a 185 by 100 sprite
                // ends up 100 by about 54.
                roulletReward.GetComponent<Image>().SetNativeSize();
                Vector2 size = roulletReward.GetComponent<RectTransform>().sizeDelta;
                roulletReward.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x / 1.85f, size.y / 1.85f);
            }
        }

        /// <summary>
        /// Btns the clicked.
        /// </summary>
        public void BtnClicked()
        {
            // The button's name holds the dialog state: it is "Spin" until ChangeBtnName renames
            // it to "Claim", and any other name takes the claim branch.
            if (this.button.name == "Spin")
            {
                int totalWeight = 0;
                int partTotalWeight = 0;
                float rewardRad = 0;
                AudioManager.Instance.PlayAudioEffect("Spinner_Final");
                Dictionary<string, int>[] Rewards;
                // Below level 50 only coin entries can be drawn.
                if (UserData.Instance.GetService().Level < 50)
                {
                    List<Dictionary<string, int>> eligibleRewards = new List<Dictionary<string, int>>();
                    for (int i = 0; i < DailySpinConfig.Rewards.Length; i++)
                    {
                        if (DailySpinConfig.Rewards[i]["type"] == DailySpinConfig.SpinRewardCoin)
                        {
                            eligibleRewards.Add(DailySpinConfig.Rewards[i]);
                        }
                    }
                    Rewards = eligibleRewards.ToArray();
                }
                else
                {
                    // With a discount already running, the draw is limited to coin entries and
                    // hint entries of the same percentage, so a new spin can't land on a different
                    // discount. With no discount running, every entry is eligible.
                    if (UserData.Instance.GetService().HintDiscountAmount != 0)
                    {
                        Debug.Log("Current discount is: " + UserData.Instance.GetService().HintDiscountAmount);
                        List<Dictionary<string, int>> eligibleRewards = new List<Dictionary<string, int>>();
                        for (int i = 0; i < DailySpinConfig.Rewards.Length; i++)
                        {
                            // The bitwise & and | on bools give the same result as && and ||; they
                            // just evaluate every operand.
                            if (((DailySpinConfig.Rewards[i]["type"] == DailySpinConfig.SpinRewardHintDiscount) & (DailySpinConfig.Rewards[i]["num"] == UserData.Instance.GetService().HintDiscountAmount)) | (DailySpinConfig.Rewards[i]["type"] == DailySpinConfig.SpinRewardCoin))
                            {
                                eligibleRewards.Add(DailySpinConfig.Rewards[i]);
                            }
                        }
                        Rewards = eligibleRewards.ToArray();
                    }
                    else
                    {
                        Rewards = DailySpinConfig.Rewards;
                    }
                }

                for (int i = 0; i < Rewards.Length; i++)
                {
                    totalWeight += Rewards[i]["weight"];
                }

                // Integer Range excludes its upper bound, so the draw runs from 1 to totalWeight
                // inclusive. With weights 5, 3 and 2 the total is 10, and a draw of 6 falls in the
                // second entry's band (5, 8].
                float randomWeight = UnityEngine.Random.Range(1, totalWeight + 1);

                for (int i = 0; i < Rewards.Length; i++)
                {
                    int startWeight = partTotalWeight;
                    partTotalWeight += Rewards[i]["weight"];
                    // Each entry owns the band from just above the previous cumulative weight up
                    // to its own. If every weight is zero, Range(1, 1) returns 1 and nothing
                    // matches, so rewardRad stays 0 and rewardIndex keeps its previous value.
                    if ((randomWeight > startWeight) && (randomWeight <= partTotalWeight))
                    {
                        rewardIndex = Rewards[i]["index"];
                        rewardRad = DailySpinConfig.RouletteRads[rewardIndex];
                        Debug.Log("The reward type is: " + Rewards[i]["type"] + " ,reward amount is:" + Rewards[i]["num"] + " ,reward weight is: " + Rewards[i]["weight"]);
                        partTotalWeight = 0;
                        break;
                    }
                }
                this.Spin(rewardRad);
            }
            else
            {
                // Both buttons stay disabled through the claim; close is re-enabled only when a
                // video is offered, either here or in ShowCoinCallBack.
                this.ToggleButtonClick(false);
                if (DailySpinConfig.Rewards[rewardIndex]["type"] == DailySpinConfig.SpinRewardCoin)
                {
                    // _ShowReward moved the won item from the wheel to its parent, so it is looked
                    // up there by its one-based name, and the coins fly from it to the current
                    // coin image.
                    TopCanvasManager.Instance.ShowRewardCoin(roulette.transform.parent.Find((rewardIndex + 1).ToString()).position, ElbeLor.Pelnoro.Core.Functions.Instance.GetCurrentCoinImage().transform.position, 0f, DailySpinConfig.Rewards[rewardIndex]["num"], 3);

                    Umeng.GA.Bonus(DailySpinConfig.Rewards[rewardIndex]["num"], Umeng.GA.BonusSource.Source2);

                    // The coin path saves the spin as used right away, and what follows waits for
                    // CoinFlyComplete in ShowCoinCallBack.
                    UserData.Instance.GetService().Spinned = true;
                    UserData.Instance.Save();
                }
                else
                {
                    // The start time is reset to now, the duration is added to the stored one
                    // rather than replacing it, and the percentage is overwritten.
                    UserData.Instance.GetService().HintDiscountInitTime = DateTime.Now.Ticks;
                    UserData.Instance.GetService().HintDiscountDuration += Constants.HintDiscountDuration;
                    UserData.Instance.GetService().HintDiscountAmount = DailySpinConfig.Rewards[rewardIndex]["num"];
                    UserData.Instance.GetService().Spinned = true;
                    UserData.Instance.Save();
                    // Refreshes the hint price shown in the game scene after the save.
                    GameSceneUIManager.Instance.UpdateHintPrice();
                    // ToggleButtonClick(false) above disabled close. It is re-enabled only when
                    // the video option is offered, and then it only closes.
                    if (!UserData.Instance.GetService().RewardSpinUsed && ElbeLorAdManager.Instance.IsRewardVideoLoaded())
                    {
                        this.close.GetComponent<UnityEngine.UI.Button>().interactable = true;
                        this.buttonWatchVid.SetActive(true);
                        this.button.SetActive(false);
                        this.close.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
                        this.close.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                        {
                            this.Close();
                        });
                    }
                    else
                    {
                        Close();
                    }
                }
            }
        }

        /// <summary>
        /// Show the InviteFriendDlg.
        /// </summary>
        private void ShowInviteFriendDlg()
        {
            // With int bounds the upper limit is excluded, so showChange is 1 and that test always
            // passes.
            int showChange = UnityEngine.Random.Range(1, 2);
            // The invite dialog shows only with a logged-in Facebook user, in MainScene, and with
            // at least one invitable friend.
            if (FacebookUtilities.Instance != null && FacebookUtilities.Instance.CheckFacebookLogin() && showChange == 1)
            {
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainScene")
                {
                    if (FacebookUtilities.Instance.invitableFriendsData.Count > 0)
                    {
                        DialogManager.Instance.ShowDialog("InviteFriendsDlg");
                    }
                }
            }
        }

        /// <summary>
        /// Shows the reward.
        /// </summary>
        private void ShowReward()
        {
            // The fade coroutine starts first, and the clip played is the same for both reward
            // types.
            StartCoroutine(this._ShowReward());
            if (DailySpinConfig.Rewards[rewardIndex]["type"] == DailySpinConfig.SpinRewardCoin)
            {
                AudioManager.Instance.PlayAudioEffect("show_reward");
            }
            else
            {
                AudioManager.Instance.PlayAudioEffect("show_reward");
            }
        }

        /// <summary>
        /// _s the show reward.
        /// </summary>
        /// <returns>The show reward.</returns>
        private IEnumerator _ShowReward()
        {
            float t = 0f;
            // Every faded element lerps from the wheel's starting color, not its own, toward
            // transparent white.
            Color32 color = this.roulette.GetComponent<Image>().color;
            Image[] images = roulette.GetComponentsInChildren<Image>();
            Text[] texts = roulette.GetComponentsInChildren<Text>();
            // The loop ends when the wheel's alpha reaches 0, at t = 1. t grows by twice the fixed
            // step on each pass, so with a 0.02 s step it takes 25 passes, about half a second.
            while (this.roulette.GetComponent<Image>().color.a > 0)
            {
                this.roulette.GetComponent<Image>().color = Color.Lerp(color, new Color32(255, 255, 255, 0), t);
                this.rouletteBg.GetComponent<Image>().color = Color.Lerp(color, new Color32(255, 255, 255, 0), t);
                this.pointer.GetComponent<Image>().color = Color.Lerp(color, new Color32(255, 255, 255, 0), t);
                for (int i = 0; i < images.Length; i++)
                {
                    // The won item is detached to the wheel's parent, keeping its world position,
                    // and drawn last. It is then turned upright, moved to world point (0, 0.7, 0)
                    // and scaled 2.5 times. images was gathered once, so these steps repeat on
                    // every pass of the loop.
                    if (images[i].gameObject.name != (rewardIndex + 1).ToString())
                    {
                        images[i].color = Color.Lerp(color, new Color32(255, 255, 255, 0), t);
                    }
                    else
                    {
                        images[i].gameObject.transform.SetParent(roulette.transform.parent, true);
                        images[i].gameObject.transform.SetAsLastSibling();
                        images[i].gameObject.transform.GetChild(0).gameObject.SetActive(false);
                        iTween.RotateTo(images[i].gameObject, new Vector3(0, 0, 0), 0.2f);
                        iTween.MoveTo(images[i].gameObject, new Vector3(0, 0.7f, 0), 0.7f);
                        iTween.ScaleTo(images[i].gameObject, new Vector3(2.5f, 2.5f, 2.5f), 0.7f);
                    }
                }
                for (int i = 0; i < texts.Length; i++)
                {
                    // Texts whose parent is the won item keep their color.
                    if (texts[i].transform.parent.gameObject.name != (rewardIndex + 1).ToString())
                    {
                        texts[i].color = Color.Lerp(color, new Color32(255, 255, 255, 0), t);
                    }
                }
                t += 2f * Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }
            // Once the wheel has faded, the congratulation and the message for the won type
            // appear, and the button becomes Claim.
            this.bgLight.SetActive(true);
            this.congrats.SetActive(true);
            if (DailySpinConfig.Rewards[rewardIndex]["type"] == DailySpinConfig.SpinRewardCoin)
            {
                this.info.GetComponent<Text>().text = "You have earned " + DailySpinConfig.Rewards[rewardIndex]["num"] + " coins.";
            }
            else
            {
                this.info.GetComponent<Text>().text = "You can use hint by " + DailySpinConfig.Rewards[rewardIndex]["num"] + "% off for an hour.";
            }
            this.info.SetActive(true);
            this.ChangeBtnName();
        }

        /// <summary>
        /// Spin the specified rad.
        /// </summary>
        /// <returns>The spin.</returns>
        /// <param name="rad">Rad.</param>
        private void Spin(float rad)
        {
            Hashtable hash = new Hashtable();
            hash.Add("time", 5f);
            hash.Add("easeType", iTween.EaseType.easeOutQuad);
            // The target is five full turns (1800) short of the slot angle, eased out over 5 s, so
            // the wheel slows onto the won slot.
            hash.Add("rotation", new Vector3(0f, 0f , rad - 1800f));
            // iTween calls FadeOut by name on this object when the rotation ends, which is how
            // this private method is reached.
            hash.Add("oncomplete", "FadeOut");
            hash.Add("oncompleteparams", "end");
            hash.Add("oncompletetarget", this.gameObject);
            // Both buttons are off while the wheel turns; ChangeBtnName turns them back on.
            this.ToggleButtonClick(false);
            iTween.RotateTo(roulette, hash);
        }

        /// <summary>
        /// Fades out.
        /// </summary>
        private void FadeOut()
        {
            // Waits 0.8 s after the wheel stops before calling ShowReward, also by name.
            Invoke("ShowReward", 0.8f);
        }

        /// <summary>
        /// Changes the name of the button.
        /// </summary>
        private void ChangeBtnName()
        {
            this.button.name = "Claim";
            this.button.GetComponentInChildren<Text>().text = "Claim";
            // From here close also claims, so closing after a win still grants the reward.
            this.close.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
            this.close.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                this.BtnClicked();
            });
            this.ToggleButtonClick(true);
        }

        /// <summary>
        /// Shows the coin call back.
        /// </summary>
        private void ShowCoinCallBack()
        {
            // Unsubscribes at once, so further CoinFlyComplete events are ignored until OnEnable
            // subscribes again.
            EventManager.Instance.StopListening(Constants.CoinFlyComplete, this.eventListener);
            // If the dialog was already closed, nothing more happens.
            if (this.gameObject.activeSelf)
            {
                // Offers the reward video only if it was not used and one is loaded, and close
                // then only closes. Otherwise the dialog closes at once.
                if (!UserData.Instance.GetService().RewardSpinUsed && ElbeLorAdManager.Instance.IsRewardVideoLoaded())
                {
                    this.close.GetComponent<UnityEngine.UI.Button>().interactable = true;
                    this.buttonWatchVid.SetActive(true);
                    this.button.SetActive(false);
                    this.close.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
                    this.close.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
                    {
                        this.Close();
                    });
                }
                else
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Closes the button clicked.
        /// </summary>
        public void CloseBtnClicked()
        {
            Functions.Instance.RecreateDailySpinDlg();
            Close();
            ToggleButtonClick(false);
        }

        /// <summary>
        /// Activated after a claim in place of the main button. It sets the video type and starts
        /// the reward video, then recreates and closes the dialog in the same order CloseBtnClicked
        /// uses.
        /// </summary>
        public void BtnWatchVideoClicked()
        {
            Umeng.Analytics.Event("ShowSpinVideo");
            GlobalVariables.RewardVideoType = 1;
            AudioManager.Instance.PlayAudioEffect("button_click");
            ElbeLorAdManager.Instance.ShowRewardVideo();
            Functions.Instance.RecreateDailySpinDlg();
            Close();
        }

        /// <summary>
        /// Toggles the button click.
        /// </summary>
        /// <param name="isEnable">If set to <c>true</c> is enable.</param>
        private void ToggleButtonClick(bool isEnable)
        {
            this.close.GetComponent<UnityEngine.UI.Button>().interactable = isEnable;
            this.button.GetComponent<UnityEngine.UI.Button>().interactable = isEnable;
        }

        /// <summary>
        /// Show this dialog.
        /// </summary>
        public override void Show()
        {
            base.Show();
            this.ToggleButtonClick(true);
            // Listeners added here accumulate across Show calls until ChangeBtnName or a claim
            // path clears them with RemoveAllListeners.
            this.close.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                this.Close();
            });
            // Clears the first-show flag the first time the dialog is shown.
            if (GlobalVariables.FirstTimeShownSpin)
            {
                GlobalVariables.FirstTimeShownSpin = false;
            }
        }
        /// <summary>
        /// Raises the enable event.
        /// </summary>
        private void OnEnable()
        {
            // The listener is subscribed only while enabled, and the main scene's spin control is
            // refreshed on both enable and disable.
            EventManager.Instance.StartListening(Constants.CoinFlyComplete, this.eventListener);
            MainSceneUIManager.Instance.ShowHideSpin();
        }
        /// <summary>
        /// Raises the disable event.
        /// </summary>
        private void OnDisable()
        {
            EventManager.Instance.StopListening(Constants.CoinFlyComplete, this.eventListener);
            MainSceneUIManager.Instance.ShowHideSpin();
        }
        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        private void OnDestroy()
        {
        }
        private void Update()
        {
        }
    }
}
