/*
 * Coin shop. Awake writes the coin amounts and prices from ShopConfig into the item texts once.
 * Each Show resets the purchase flag and checks whether the super sale row should appear, growing
 * the background to fit it. Purchases show the mask dialog and call Purchaser 0.4 s later.
 * CloseShopDlg offers the rewarded video dialog instead of closing when nothing was bought and a
 * video is ready.
 */
using ElbeLor.Pelnoro.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopDlg : Dialog
{
    public Text[] coinNumTexts;
    public Text[] coinPriceTexts;

    public GameObject superSaleItem;
    public Text superSaleText;
    public Text superSalePrice;
    public GameObject background;
    public GameObject noAdItem;

    public VerticalLayoutGroup itemGroup;

    /// <summary>
    /// Background sizes without and with the super sale row; only the height changes, from 950 to
    /// 1053.
    /// </summary>
    private Vector2 oriSize = new Vector2(654, 950);
    private Vector2 bigSize = new Vector2(654, 1053);

    /// <summary>
    /// Set by BtnBuyClicked's delayed purchase and reset on each Show; CloseShopDlg reads it.
    /// </summary>
    bool buyBtnClicked = false;
    public static ShopDlg instance;
    public static ShopDlg Instance
    {
        get
        {
            return instance;
        }
    }

    private static Timer.Task fu = null;

    protected override void Awake()
    {
        instance = this;
        int i = 0;
        // Texts map to ShopConfig entries by position, so the arrays must not have more entries
        // than CoinNum and CoinPrice.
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
        noAdItem.SetActive(true);
        buyBtnClicked = false;
        CheckSuperSale();
    }

    public void BtnBuyClicked(int index)
    {
        MaskDlg.Instance.gameObject.SetActive(true);
        Timer.Schedule(this, 0.4f, () => {
            Debug.Log("purchase product index " + index);
            Purchaser.Instance.BuyProduct(index);
            // Set only after the 0.4 s delay, once the purchase call has been made.
            buyBtnClicked = true;
        });
    }

    public void BtnRestoreClicked()
    {
        Purchaser.Instance.RestorePurchases();
    }
    public void BtnSuperSaleClicke()
    {
        MaskDlg.Instance.gameObject.SetActive(true);
        Timer.Schedule(this, 0.4f, () => {
            // Uses the same index rule as the super sale dialog: sale type plus 6. Unlike
            // BtnBuyClicked, it leaves buyBtnClicked unchanged.
            Purchaser.Instance.BuyProduct(UserData.Instance.GetService().SuperSaleType+6);
        });
    }
    void Update()
    {
        //Escape Pressed
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes directly, without the rewarded video offer that CloseShopDlg makes.
            AudioManager.Instance.PlayAudioEffect("button_click");
            Close();
        }


    }

    public void CheckSuperSale()
    {
        if(SuperSaleManager.IsShowSuperSale())
        {
            superSaleItem.SetActive(true);
            superSaleText.text = SuperSaleConfig.Sales[UserData.Instance.GetService().SuperSaleType]["num"].ToString();
            superSalePrice.text = "$" + (SuperSaleConfig.Sales[UserData.Instance.GetService().SuperSaleType]["price"]/100f).ToString();
            background.GetComponent<RectTransform>().sizeDelta = bigSize;
        }
        else
        {
            superSaleItem.SetActive(false);
            background.GetComponent<RectTransform>().sizeDelta = oriSize;
        }
    }
    public void CloseShopDlg()
    {
        // When no purchase was started in this showing and a video is loaded, the video offer
        // opens and the shop is hidden instead of closed.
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
