/*
 * Runs a top-level UI canvas singleton that plays reward and feedback effects over the game.
 * Reward coins burst out around a start point, then fly one after another to the coin counter, and
 * only the last coin adds the reward and updates the label. Info banners are picked by tip type
 * and fade out with growing speed. ObjectMoveTo copies move with iTween while flyingLetter counts
 * them, so the extra-word step runs once the last copy lands. Awake must run before Instance is
 * read, and coinIndex is shared by every coin in flight.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;

public class TopCanvasManager : MonoBehaviour {

	GameObject reward;
	/// <summary>
	/// Counts coins that have started their second flight since the last ShowRewardCoin call.
	/// StartCoinFly multiplies it by coinDelay to space them out, and each new call resets it to
	/// zero.
	/// </summary>
	int coinIndex;
	public GameObject rewardCoin;
	public GameObject infoBanner;
	public GameObject touchMask;
	public GameObject starEffect;
	public GameObject fireworksRoot;
	public Canvas canvas;
	/// <summary>
	/// Number of ObjectMoveTo copies still moving. ObjectFLyEnd runs the extra-word completion only
	/// when this count drops back to zero.
	/// </summary>
	public int flyingLetter;
	Vector3 endPos;
	private static TopCanvasManager instance;
	public static TopCanvasManager Instance { get { return instance; } }
	private float coinDelay = 0.1f;
	/// <summary>
	/// In world units per second. StartCoinFly uses dur = distance / 8.5, so a 4.25-unit flight
	/// takes 0.5 s.
	/// </summary>
	private float coinFlyVelocity = 8.5f;
	public int flySpeed = 880;
	static TweenCallback ee;
	/// <summary>
	/// Sets the singleton, moves this canvas under the object named "MyGame", and resets its local
	/// scale and position so it sits at that parent's origin. It throws if no object has that name.
	/// </summary>
	void Awake(){
		instance = this;
		gameObject.transform.SetParent (GameObject.Find ("MyGame").transform);
		gameObject.transform.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 1f, 1f);
		gameObject.transform.GetComponent<RectTransform> ().localPosition = new Vector3 (0f, 0f, 1f);
		touchMask.SetActive (false);
	}

	public void UpdateCamera(){
        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        gameObject.GetComponent<Canvas>().sortingLayerName = "Particles";
        gameObject.GetComponent<Canvas>().sortingOrder = 10;

        AdjustScreen();
	}

	public void AdjustScreen(){
		// orthographicSize is half the visible height, so this keeps the visible width at 7.2
		// world units. For example, 1080×1920 gives 3.6 × 1.778 = 6.4.
		Camera.main.orthographicSize = 3.6f * ((Screen.height *1f) / Screen.width);
    }

	/// <summary>
	/// After delay seconds, spawns coinNum coins at startPos. Each coin moves in 0.4 s to a random
	/// point within ±0.6 of startPos and then hands off to StartCoinFly.
	/// </summary>
	public void ShowRewardCoin(Vector3 startPos, Vector3 targetPos, float delay, int rewardNum = 0, int coinNum = 3){
		coinIndex = 0;
        Timer.Schedule (this, delay, () => {
            for (int i = 0; i < coinNum; i++)
            {
                GameObject coin = Instantiate(rewardCoin);
                coin.transform.SetParent(gameObject.transform, true);
                // Gives each coin its own depth. With three coins, z is -0.1, -0.05 and 0, so the
                // last coin spawned sits at z 0.
                coin.transform.position = new Vector3(startPos.x, startPos.y, -0.05f * (coinNum - (i + 1)));
                var randomValueX = Random.Range(-0.6F, 0.6F);
                var randomValueY = Random.Range(-0.6F, 0.6F);
                Vector3 coinMidVector = new Vector3(startPos.x + randomValueX, startPos.y + randomValueY, -0.05f * (coinNum - (i + 1)));
                Vector3 coinTargetPos = new Vector3(targetPos.x, targetPos.y, -0.05f * (coinNum - (i + 1)));

                // Only the last coin carries rewardNum, so the reward is added once and not once
                // per coin.
                int reward = i == coinNum - 1 ? rewardNum : 0;
                coin.GetComponentInChildren<Animator>().enabled = true;
                var coinAnimTween = coin.transform.DOMove(coinMidVector, 0.4F, false).OnComplete(()=>StartCoinFly(coin, coinTargetPos, reward));

            }
        });
	}

    private void StartCoinFly(GameObject coin, Vector3 endPos, int rewardNum)
    {
        // Increments before the delay is computed, so the first coin to arrive here waits 0.1 s
        // and the third waits 0.3 s.
        coinIndex++;
        float dist = Vector3.Distance(coin.transform.position, endPos);
        // Makes the duration proportional to distance, so every coin moves at about the same speed
        // whatever its path length.
        float dur = dist / coinFlyVelocity;
        var tween = coin.transform.DOMove(endPos, dur, false).SetDelay(coinDelay * coinIndex)
            .SetEase(Ease.InQuad)
               .OnStart(()=> {
                   
               })
                .OnComplete(()=>CoinFlyEnd(coin, endPos, rewardNum));
    }

    /// <summary>
    /// Every coin plays the sound, the star effect and the counter punch. A coin with a nonzero
    /// rewardNum also fires the event and credits the balance.
    /// </summary>
    private void CoinFlyEnd(GameObject coin, Vector3 endPos, int rewardNum)
    {
        Destroy(coin);
        AudioManager.Instance.PlayAudioEffect("coins");
        if (rewardNum != 0)
        {
            EventManager.Instance.TriggerEvent(Constants.CoinFlyComplete);
            // AnimateNum reads the balance before the next line adds rewardNum, so the label
            // counts up from the old value.
            Functions.Instance.AnimateNum(UserData.Instance.GetService().Coin, rewardNum, Functions.Instance.GetCurrentCoinLabel().GetComponent<Text>());
            UserData.Instance.GetService().Coin += rewardNum;
            // The flag is cleared before CheckGameComplete, so later reward coins in the same
            // level don't repeat the completion check.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameScene" && WordRegion.Instance != null && GlobalVariables.FlyCoinWhenFinishLevel)
            {
                GlobalVariables.FlyCoinWhenFinishLevel = false;
                WordRegion.Instance.CheckGameComplete();
            }
        }

        {
            var star = Instantiate(starEffect, canvas.transform);
            star.transform.position = new Vector3(endPos.x + 0.1f, endPos.y, endPos.z);
            star.transform.localScale = new Vector3(1f, 1f, 1f);
            // The star copy is destroyed after 4 s, whether or not its effect has finished.
            Destroy(star, 4f);
             

            Hashtable hashShakeTable = new Hashtable();
            hashShakeTable.Add("amount", new Vector3(0.24F, 0.24F, 0f));
            hashShakeTable.Add("time", 1.6F);
            iTween.PunchScale(Functions.Instance.GetCurrentCoinImage(), hashShakeTable);
        }
    }

    /// <summary>
    /// Resets the banner's image and text alpha to 1 so the fade starts from opaque. A type that
    /// matches none of the cases keeps the prefab's own text.
    /// </summary>
    public void ShowTip(int type){
        Debug.Log("show tip " + type);
        GameObject tip = Instantiate (infoBanner);
		tip.transform.SetParent (gameObject.transform, false);
		tip.transform.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 1f, 1f);
            tip.GetComponent<Image>().color = new Color(tip.GetComponent<Image>().color.r, tip.GetComponent<Image>().color.g, tip.GetComponent<Image>().color.b, 1f);
            tip.GetComponentInChildren<Text>().color = new Color(tip.GetComponentInChildren<Text>().color.r, tip.GetComponentInChildren<Text>().color.g, tip.GetComponentInChildren<Text>().color.b, 1f);

            if (type == Constants.TipFoundWord)
            {
                tip.GetComponentInChildren<Text>().text = "You've found this word already!";
            }
            else if (type == Constants.TipFoundExtra)
            {
                tip.GetComponentInChildren<Text>().text = "You've found this extra word already!";
            }
            else if (type == Constants.TipClickOnlyOne)
            {
                tip.GetComponentInChildren<Text>().text = "Swipe the letters!";
            }
            else if (type == Constants.TipChapterLocked)
            {
                tip.GetComponentInChildren<Text>().text = "Chapter locked. Please continue your challenge!";
            }
            else if (type == Constants.TipLevelLocked)
            {
                tip.GetComponentInChildren<Text>().text = "Level locked. Continue your challenge now!";
            }
            else if (type == Constants.TipFriendsInvited)
            {
                tip.GetComponentInChildren<Text>().text = "Invitions have been successfully sent!";
            }
            else if (type == Constants.TipInviteMoreFrnds) {
                tip.GetComponentInChildren<Text>().text = "Invite more friends to Wor Cafe";
            }
            StartCoroutine(PlayFoundWordAnime(tip));

        
    }

	/// <summary>
	/// Waits 0.4 s, then on each fixed step lerps the alpha toward 0 by t. fadeSpeed grows by 0.1
	/// each step, so at the default 0.02 s step t = 0.001·n(n+1) and reaches 1 after about 31 steps
	/// (0.62 s).
	/// </summary>
	IEnumerator PlayFoundWordAnime(GameObject wordTip){
		bool played = false;
		float t = 0F ;
		float fadeSpeed = 0f;
		yield return new WaitForSeconds (0.4f);
		while (played == false) {
			// The check comes before the lerp, so the loop stops on the pass after alpha reaches
			// 0. Destroy takes effect at the end of the frame, so the lines below still act on the
			// banner in that pass.
			if (wordTip.GetComponent<Image> ().color.a <= 0) {
				played = true;
				Destroy (wordTip);
			}
			wordTip.GetComponent<Image> ().color = Color.Lerp (new Color (wordTip.GetComponent<Image> ().color.r, wordTip.GetComponent<Image> ().color.g, wordTip.GetComponent<Image> ().color.b, 1f), new Color (wordTip.GetComponent<Image> ().color.r, wordTip.GetComponent<Image> ().color.g, wordTip.GetComponent<Image> ().color.b, 0f), t);
			wordTip.GetComponentInChildren<Text> ().color = Color.Lerp (new Color (wordTip.GetComponentInChildren<Text> ().color.r, wordTip.GetComponentInChildren<Text> ().color.g, wordTip.GetComponentInChildren<Text> ().color.b, 1f), new Color (wordTip.GetComponentInChildren<Text> ().color.r, wordTip.GetComponentInChildren<Text> ().color.g, wordTip.GetComponentInChildren<Text> ().color.b, 0f), t);
			yield return new WaitForFixedUpdate();
			fadeSpeed = fadeSpeed + 0.1f;
			t += Time.fixedDeltaTime * fadeSpeed;
		}
	}

    /// <summary>
    /// Adds a copy of srcObj to the count and moves it linearly to targetPos over tm seconds.
    /// </summary>
    public void ObjectMoveTo(GameObject srcObj, Vector3 startPos, Vector3 targetPos, float tm)
    {
        Debug.Log("show reward coin start x" + startPos.x);
        Debug.Log("show reward coin start y" + startPos.y);
        Debug.Log("show reward coin target x" + targetPos.x);
        Debug.Log("show reward coin target y" + targetPos.y);
        flyingLetter++;
        GameObject obj = Instantiate(srcObj);
        obj.transform.SetParent(gameObject.transform, false);
        obj.transform.position = startPos;
        // iTween calls oncomplete by name on oncompletetarget, so renaming ObjectFLyEnd would
        // silently stop the completion step.
        iTween.MoveTo(obj, iTween.Hash("position", targetPos, "time", tm, "isLocal", false, "easeType", iTween.EaseType.linear, "oncomplete", "ObjectFLyEnd", "oncompleteparams", obj, "oncompletetarget", gameObject));
    }

    /// <summary>
    /// Hides the copy rather than destroying it. Only the last arrival increments the extra-word
    /// count and calls ProcessFindExtraWordEnd.
    /// </summary>
    public void ObjectFLyEnd(GameObject obj)
    {
        GameObject star = Instantiate(starEffect, canvas.transform);
        star.transform.position = obj.transform.position;
        Destroy(star, 4f);
        obj.SetActive(false);
        flyingLetter--;
        if (flyingLetter == 0)
        {
            GlobalVariables.CurrentLevelExtraWordFoundNum++;
            WordRegion.Instance.ProcessFindExtraWordEnd();
        }

    }

    public void TestCoinFly()
    {
        // Needs a child at TestPanel/CoinFly under this canvas and throws if it is missing.
        GameObject coinTest = this.transform.Find("TestPanel").Find("CoinFly").gameObject;
        Vector3 coinStartPos = coinTest.transform.position;
        ShowRewardCoin(coinStartPos, Functions.Instance.GetCurrentCoinImage().transform.position, 0f, 10000, 3);
    }

    /// <summary>
    /// Calls ShowRewardCoin once per fixed step for 30 steps, three coins each. Every call resets
    /// coinIndex, and each call's last coin credits 10000.
    /// </summary>
    IEnumerator coinFly(Vector3 pos)
    {
        int i = 0;
        while (i < 30)
        {
            ShowRewardCoin(pos, Functions.Instance.GetCurrentCoinImage().transform.position, 0f, 10000);
            yield return new WaitForFixedUpdate();
            i++;
        }
    }
    
    /// <summary>
    /// Adds fixed amounts to the stored achievement counters, then redraws the achievement dialog.
    /// </summary>
    public void TestAchievement()
    {
        UserData.Instance.GetService().CoinWordsFound += 20;
        UserData.Instance.GetService().ExtraWordsFound += 100;
        UserData.Instance.GetService().WordsFound += 50;
        UserData.Instance.GetService().HintUsed += 50;
        UserData.Instance.GetService().FriendsInvited += 20;
        UserData.Instance.GetService().GiftsSent += 300;
        UserData.Instance.GetService().ConsecutiveLogin += 1;
        AchievementDlg.Instance.RefreshUI();
    }

    /// <summary>
    /// AndroidJavaClass only works in an Android player. The static Java method is called through
    /// JNI.
    /// </summary>
    public void TestNativeAds()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.elbelor.game.wordcafe.UnityPlayerNativeActivity");
        jc.CallStatic("TestCall");
    }

    public void TestSaveData()
    {
        UserData.Instance.Save();
    }
}
