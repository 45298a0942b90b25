/*
 * Pages through extra how-to-play content with a PageView and lights the matching selector's
 * "Active" child whenever the page changes. Start connects the callback, and Show returns to page
 * 0 and makes BtnNext interactable again. Selectors must have an entry for every page index.
 */
using UnityEngine;
using UnityEngine.UI;
using ElbeLor.Pelnoro.Core;
using ElbeLor.Pelnoro.Core.UI;

public class HowToPlayExtraDlg : Dialog
{
    public System.Collections.Generic.List<GameObject> selectors;
    public GameObject BtnNext;
    [SerializeField]
    private PageView pageView;
    private static HowToPlayExtraDlg instance;

    public static HowToPlayExtraDlg Instance { get { return instance; } }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        pageView.OnPageChanged = pageChanged;
    }


    public override void Show()
    {
        Debug.Log("show how to play dlg");
        base.Show();
        pageView.currentPageIndex = 0;
        pageView.pageTo(pageView.currentPageIndex);
        ClearSelectors();
        selectors[0].transform.Find("Active").gameObject.SetActive(true);
        // Restored on every Show, so the next button is clickable again even if it was disabled
        // earlier.
        BtnNext.GetComponent<Button>().interactable = true;
    }

    private void pageChanged(int index)
    {
        Debug.Log("page changed");
        ClearSelectors();
        selectors[index].transform.Find("Active").gameObject.SetActive(true);
    }

    public void ClearSelectors()
    {
        foreach (GameObject selector in selectors)
        {
            selector.transform.Find("Active").gameObject.SetActive(false);
        }
    }

    public void RightBtnClicked()
    {
        pageView.pageRight();
    }

    public void LeftBtnClicked()
    {
        pageView.pageLeft();
    }

    /// <summary>
    /// Removes the page-change callback from pageView.
    /// </summary>
    private void Destroy()
    {
        pageView.OnPageChanged = null;
    }

}
