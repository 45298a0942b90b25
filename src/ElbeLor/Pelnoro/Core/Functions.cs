/*
 * Holds a single scene-wide helper component that other code reaches through the static Instance,
 * which is set in Awake. Most visual helpers only start a coroutine on this component that steps a
 * value once per fixed update: a counting label, a colour, a size or a fill amount. The daily
 * reset works on the shared save data from UserData: CheckLoginTime compares today against the
 * stored login ticks and calls ClearDailyChallengeData. It then saves once, only when the day
 * moved forward. Other helpers pick scene-specific coin widgets by active scene name, download
 * sprites, and build a feedback mail link.
 */
using Facebook.MiniJSON;
using ElbeLor.Pelnoro.Core.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace ElbeLor.Pelnoro.Core
{
    public class Functions : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and never cleared, so Instance is null until this component has woken and
        /// keeps pointing at it after it is destroyed.
        /// </summary>
        private static Functions instance;
        private static Timer.Task pendingTask;

        public static Functions Instance
        {
            get
            {
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }
        void Start()
        {

        }
        
        //data coin label and add effect
        public void AnimateNum(int currentNum, int increment, Text text)
        {
            StartCoroutine(NumAnimation(currentNum, increment, text));
        }

        /// <summary>
        /// Counts the label up in steps, one step per fixed update, then writes the exact sum at
        /// the end. For increments of 20 or more the step is increment / 20 in integer division, so
        /// the count takes about 20 frames. For example, 100 + 45 steps by 2 (102 … 144, then 146
        /// stops the loop) and ends showing 145. Smaller increments step by 1, and zero or negative
        /// increments skip the loop and show the sum at once.
        /// </summary>
        IEnumerator NumAnimation(int currentNum, int increment, Text text)
        {
            int addNum = currentNum + increment;//add old and new coin number

            while (currentNum < addNum)
            {
                if (increment >= 20)
                {
                    currentNum = currentNum + increment / 20; // show plus number needed to add to label
                }
                else
                {
                    currentNum += 1;
                }
                text.text = currentNum.ToString();//show added number to label
                yield return new WaitForFixedUpdate();
            }

            currentNum = addNum;
            text.text = currentNum.ToString();
        }
        
        public void GetPictureFromUrl(Image img, string url)
        {
            StartCoroutine(GetTextureByUrl(img, url));
        }
        IEnumerator GetTextureByUrl(Image img, string url)
        {
            using UnityWebRequest www = UnityWebRequestTexture.GetTexture(url);
            yield return www.SendWebRequest();
            // A failed download leaves the picture as it was.
            if (!string.IsNullOrEmpty(www.error)) yield break;
            Texture2D texture = DownloadHandlerTexture.GetContent(www);
            // The rect spans the whole downloaded texture and the pivot sits at its centre.
            Sprite pic = Sprite.Create(texture, new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), new Vector2(.5f, .5f));
            img.sprite = pic;
        }

        /// <summary>
        /// Runs the daily reset by comparing a tick value against the stored LastLoginTime; equal
        /// values change nothing.
        /// </summary>
        public void CheckLoginTime()
        {
            long createDateTicks;
            // With TestSpin on, the current instant is used instead of midnight, so any later call
            // counts as a new day.
            if (TestConfig.Instance.TestSpin)
            {
                //测试代码
                createDateTicks = DateTime.UtcNow.Ticks;
                //测试代码
            }
            else
            {
                createDateTicks = DateTime.Today.Ticks;
            }

            Debug.Log("DateTime.Today.Ticks " + DateTime.Today.Ticks);
            Debug.Log("DateTime.UtcNow.Ticks " + DateTime.UtcNow.Ticks);

            // An earlier value than the stored one, such as after the device clock moved back,
            // clears the daily challenge state but keeps the stored time and does not save.
            if (createDateTicks < UserData.Instance.GetService().LastLoginTime)
            {
                ClearDailyChallengeData();
            }

            // A later value starts a new day: daily state, friend sends, spin flags and video
            // count reset, consecutive-login progress advances by one, and the new time is stored
            // and saved.
            if (createDateTicks > UserData.Instance.GetService().LastLoginTime)
            {
                ClearDailyChallengeData();
                UserData.Instance.GetService().SentFriends.Clear();
                //spin
                UserData.Instance.GetService().Spinned = false;
                UserData.Instance.GetService().RewardSpinUsed = false;
                UserData.Instance.GetService().RewardVideoWatchCount = 0;
                //update
                UserData.Instance.GetService().UpdateDlgDisplayed = false;
                //consecutive achievement
                AchievementManager.Instance.AchievementProgressForward(Constants.TypeConsecutiveLogin, 1);

                UserData.Instance.GetService().LastLoginTime = createDateTicks;
                UserData.Instance.Save();
            }
        }

        /// <summary>
        /// Resets monthly progress when the year or month moved on, and always resets the per-day
        /// challenge fields; it changes data in memory only, leaving saving to the caller.
        /// </summary>
        private void ClearDailyChallengeData()
        {
            int month = DateTime.Today.Month;
            int year = DateTime.Today.Year;

            // A stored year of 0 is set to the current year, so the year branch cannot fire for
            // that case; only the month check below can then reset monthly progress.
            if (UserData.Instance.GetService().LastLoginYear == 0)
            {
                UserData.Instance.GetService().LastLoginYear = DateTime.Today.Year;
            }

            // After a year change the stored month is also set to today, which makes the month
            // check below false on the same call.
            if(year > UserData.Instance.GetService().LastLoginYear)
            {
                UserData.Instance.GetService().MonthlyProgress.Clear();
                UserData.Instance.GetService().BeanNum = 0;
                UserData.Instance.GetService().LastLoginYear = year;
                UserData.Instance.GetService().LastLoginMonth = month;

                for (int i = 0; i < UserData.Instance.GetService().DailyBonusClaimed.Length; i++)
                {
                    UserData.Instance.GetService().DailyBonusClaimed[i] = false;
                }
            }

            // Only a later month within the same stored year counts, e.g. stored month 3 and today
            // 5 resets.
            if (month > UserData.Instance.GetService().LastLoginMonth && UserData.Instance.GetService().LastLoginYear == year)
            {
                UserData.Instance.GetService().MonthlyProgress.Clear();
                UserData.Instance.GetService().BeanNum = 0;
                UserData.Instance.GetService().LastLoginMonth = month;

                for (int i = 0; i < UserData.Instance.GetService().DailyBonusClaimed.Length; i++)
                {
                    UserData.Instance.GetService().DailyBonusClaimed[i] = false;
                }
            }

            UserData.Instance.GetService().IfPlayedDailyToday = false;
            UserData.Instance.GetService().DailyHasSavedProgress = false;

            UserData.Instance.GetService().ButterflyNum = 0;
            UserData.Instance.GetService().IfDailyCompleted = false;
            UserData.Instance.GetService().CurrentButterflyWord = string.Empty;
            UserData.Instance.GetService().CurrentButterflyWordIndex = 0;
        }

        /// <summary>
        /// Spins the object around z without end with linear easing; time is the length of each
        /// loop.
        /// </summary>
        public void LoopRotate(GameObject go, float time)
        {
            Hashtable ht = new Hashtable();
            ht.Add("z", -1);
            ht.Add("time", time);
            ht.Add("easeType", iTween.EaseType.linear);
            ht.Add("loopType", "loop");
            iTween.RotateBy(go, ht);
        }

        public string EscapeUrl(string str)
        {
            return WWW.EscapeURL(str).Replace("+", "%20");
        }

        public string GetCurrentTimeZone()
        {
            return System.TimeZone.CurrentTimeZone.StandardName;
        }

        /// <summary>
        /// Opens the platform mail handler with an escaped subject and a body that carries app
        /// version, OS, device model, time zone, resolution and language.
        /// </summary>
        public void SendMail()
        {
            string email = GeneralConfig.ContactUsEmail;
            string subject = Instance.EscapeUrl("Word Cafe Feedback");
            string body = "My suggestion is: \n\n\n\n\n\n\n\n\n\n\n\n\n\nPlease don’t delete the important info below!" +
                "\nGame Version: " + Application.version +
                "\nSystem Info: " + SystemInfo.operatingSystem +
                "\nDevice Info: " + SystemInfo.deviceModel +
                "\nTimezone: " + GetCurrentTimeZone() +
                "\nScreen Resolution: " + Screen.currentResolution.ToString() +
                "\nSystem Language: " + Application.systemLanguage;

            body = Instance.EscapeUrl(body);
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
            Debug.Log(GetCurrentTimeZone());
        }

        public void UmengAnalysis(string eventName)
        {
            Umeng.Analytics.Event(eventName);
        }

        /// <summary>
        /// Picks the coin image by active scene name; any scene other than the main and daily ones
        /// uses the game scene manager.
        /// </summary>
        public GameObject GetCurrentCoinImage()
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainScene")
            {
                return MainSceneUIManager.Instance.coinImage.gameObject;
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "DailyScene")
            {
                return DailySceneUIManager.Instance.coinImg.gameObject;
            }
            else
            {
                return ElbeLor.Pelnoro.Core.UI.GameSceneUIManager.Instance.topCoinImg;
            }
        }

        public GameObject GetCurrentCoinLabel()
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainScene")
            {
                return MainSceneUIManager.Instance.coin.gameObject;
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "DailyScene")
            {
                return DailySceneUIManager.Instance.coinLabel.gameObject;
            }
            else
            {
                return ElbeLor.Pelnoro.Core.UI.GameSceneUIManager.Instance.coinLabel.gameObject;
            }
        }

        public string GetCurrentSceneName()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }

        /// <summary>
        /// Writes a three-letter English month name and the day of the month without padding, e.g.
        /// "5".
        /// </summary>
        public void GetCalenderTextUpdate(Text month, Text day)
        {
            DateTime now = DateTime.Today;

            if (now.Month == 1)
                month.text = "Jan";
            else if (now.Month == 2)
                month.text = "Feb";
            else if (now.Month == 3)
                month.text = "Mar";
            else if (now.Month == 4)
                month.text = "Apr";
            else if (now.Month == 5)
                month.text = "May";
            else if (now.Month == 6)
                month.text = "Jun";
            else if (now.Month == 7)
                month.text = "Jul";
            else if (now.Month == 8)
                month.text = "Aug";
            else if (now.Month == 9)
                month.text = "Sep";
            else if (now.Month == 10)
                month.text = "Oct";
            else if (now.Month == 11)
                month.text = "Nov";
            else if (now.Month == 12)
                month.text = "Dec";

            day.text = now.Day.ToString();
        }

        public Dictionary<string, object> GetJsonDeserializedData(string data)
        {
            // Returns null when the JSON root is not an object, such as an array.
            return (Json.Deserialize(data) as Dictionary<string, object>);
        }

        /// <summary>
        /// Does nothing when the object has no Canvas.
        /// </summary>
        public void UpdateCamera(GameObject gameObject, string sortingLayer = "UI", int sortingOrder = 10)
        {
            Canvas canvas = gameObject.GetComponent<Canvas>();
            if(canvas != null)
            {
                canvas.worldCamera = Camera.main;
                canvas.sortingLayerName = sortingLayer;
                canvas.sortingOrder = sortingOrder;
            }                
        }

        #region transform to color 
        public void FadeTo(GameObject go, Color fromColor, Color toColor, float velocity, float delay, bool ifDestroy = false, string type = "Image")
        {
            StartCoroutine(_FadeTo(go, fromColor, toColor, velocity, delay, ifDestroy, type));
        }

        /// <summary>
        /// Fades from transparent white to opaque white, so the colour of the target is replaced by
        /// white.
        /// </summary>
        public void FadeIn(GameObject go, float velocity, float delay, bool ifDestroy = false, string type = "Image")
        {
            Debug.Log(go.name);
            Color fromColor = new Color(1f, 1f, 1f, 0f);
            Color toColor = new Color(1f, 1f, 1f, 1f);
            FadeTo(go, fromColor, toColor, velocity, delay, ifDestroy, type);
        }

        public void FadeOut(GameObject go, float velocity, float delay, bool ifDestroy = false, string type = "Image")
        {
            Color fromColor = new Color(1f, 1f, 1f, 1f);
            Color toColor = new Color(1f, 1f, 1f, 0f);
            FadeTo(go, fromColor, toColor, velocity, delay, ifDestroy, type);
        }

        /// <summary>
        /// After the delay, steps the alpha with Color.Lerp, whose t is clamped to 1, so the target
        /// alpha is reached exactly and the loop ends. It takes about 1 / velocity seconds, e.g.
        /// 0.5 s at velocity 2. If type does not match a present component, no fade runs, but the
        /// destroy still happens after the delay.
        /// </summary>
        IEnumerator _FadeTo(GameObject go, Color fromColor, Color toColor, float velocity, float delay, bool ifDestroy, string type)
        {
            yield return new WaitForSeconds(delay);
            if (type == "Image" && go.GetComponent<Image>() != null)
            {
                Image img = go.GetComponent<Image>();

                float t = 0f;
                // The null check ends the loop if the image was destroyed while fading.
                while (img != null && img.color.a != toColor.a)
                {
                    img.color = Color.Lerp(fromColor, toColor, t);
                    t += velocity * Time.fixedDeltaTime;
                    yield return new WaitForFixedUpdate();
                }
            }
            else if (go.GetComponent<Text>() != null && type == "Text")
            {
                Text text = go.GetComponent<Text>();
                float t = 0f;
                while (text != null && text.color.a != toColor.a)
                {
                    text.color = Color.Lerp(fromColor, toColor, t);
                    t += velocity * Time.fixedDeltaTime;
                    yield return new WaitForFixedUpdate();
                }
            }


            if (ifDestroy)
            {
                Destroy(go);
            }
        }
        #endregion

        #region transform to size
        public void SizeTo(GameObject go, Vector2 toSize, float velocity, float delay, bool ifDestroy = false)
        {
            StartCoroutine(_SizeTo(go, toSize, velocity, delay, ifDestroy));
        }

        /// <summary>
        /// The start size is read before the delay, so size changes made during the delay are
        /// overwritten by the first step.
        /// </summary>
        IEnumerator _SizeTo(GameObject go, Vector2 toSize, float velocity, float delay, bool ifDestroy)
        {
            RectTransform rect = go.GetComponent<RectTransform>();
            Vector2 fromSize = rect.sizeDelta;
            yield return new WaitForSeconds(delay);
            float t = 0f;
            while (rect != null && Vector2.Distance(rect.sizeDelta, toSize) > 0)
            {
                rect.sizeDelta = Vector2.Lerp(fromSize, toSize, t);
                t += velocity * Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }

            if (ifDestroy)
            {
                Destroy(go);
            }
        }
        #endregion

        #region transform to fill
        public void FillTo(GameObject go, float fillNum, float velocity, float delay, bool ifDestroy = false)
        {
            StartCoroutine(_FillTo(go, fillNum, velocity, delay, ifDestroy));
        }

        /// <summary>
        /// The start fill is read after the delay, unlike the size start; the loop ends within
        /// 0.0001 of the target because Mathf.Lerp clamps t.
        /// </summary>
        IEnumerator _FillTo(GameObject go, float fillNum, float velocity, float delay, bool ifDestroy)
        {
            yield return new WaitForSeconds(delay);
            Image img = go.GetComponent<Image>();

            float currFill = img.fillAmount;
            float t = 0f;
            while (img != null && Mathf.Abs(img.fillAmount - fillNum) >= 0.0001f)
            {
                img.fillAmount = Mathf.Lerp(currFill, fillNum, t);
                t += velocity * Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }
            if (ifDestroy)
            {
                Destroy(go);
            }
        }
        #endregion

        /// <summary>
        /// Waits 0.2 s, then destroys the open spin dialog and removes its entry from
        /// dialogInstances. Only then does CreateDialog build a fresh one rather than reuse the old
        /// key.
        /// </summary>
        public void RecreateDailySpinDlg()
        {
            Timer.Schedule(this, 0.2f, () => {
                Destroy(DailySpinDlg.Instance.gameObject);
                DialogManager.Instance.dialogInstances.Remove("DailySpinDlg");
                DialogManager.Instance.CreateDialog(DialogManager.Instance.gameObject, "DailySpinDlg");
            });
        }
    }
}
