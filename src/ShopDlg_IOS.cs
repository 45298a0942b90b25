/*
 * Shop variant without the super sale and no-ad rows. It keeps the config-filled texts, the
 * delayed purchases behind the mask, the Escape close and the rewarded-video offer on close when
 * nothing was bought.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopDlg_IOS : Dialog
{
    public Text[] coinNumTexts;
    public Text[] coinPriceTexts;

    bool buyBtnClicked = false;
    public static ShopDlg_IOS instance;
    public static ShopDlg_IOS Instance
    {
        get
        {
            return instance;
        }
    }

    protected override void Awake()
    {
        instance = this;
        // Fills texts by position from ShopConfig, so the arrays must not be longer than its
        // lists.
        int i = 0;
        foreach (Text t in coinNumTexts)
        {
            t.text = ShopConfig.CoinNum[i].ToString();
            i++;
        }
        i = 0;
        foreach (Text t in coinPriceTexts)
        {
            t.text = ShopConfig.CoinPrice[i];
            i++;
        }
    }
    protected override void Start()
    {
        base.Start();
    }

    public override void Show()
    {
        base.Show();
        buyBtnClicked = false;
    }

    public void BtnBuyClicked(int index)
    {
        MaskDlg.Instance.gameObject.SetActive(true);
        // Waits 0.4 s after showing the mask before buying, and only then marks a purchase as
        // started.
        Timer.Schedule(this, 0.4f, () => {
            Debug.Log("purchase product index " + index);
            Purchaser.Instance.BuyProduct(index);
            buyBtnClicked = true;
        });
    }

    void Update()
    {
        //Escape Pressed
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            AudioManager.Instance.PlayAudioEffect("button_click");
            Close();
        }
    }
    public void CloseShopDlg()
    {
        // If nothing was bought in this showing and a video is ready, the video offer opens and
        // the shop hides; otherwise the shop closes.
        if (!buyBtnClicked && ElbeLorAdManager.Instance.IsRewardVideoLoaded())
        {
            DialogManager.Instance.ShowDialog("RewardVideoDlg");
            Hide();
        }
        else
        {
            Close();
        }
    }

}
