/*
 * Pages through how-to-play content with a PageView and lights the selector that matches the
 * current page. Start connects the page-change callback, which clears every selector's "Active"
 * child and activates the one at the new index. Show returns to page 0 each time, so selectors
 * must have an entry for every page index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class HowToPlayDlg : Dialog
    {
        public System.Collections.Generic.List<GameObject> selectors;
        [SerializeField]
        private PageView pageView;
        private static HowToPlayDlg instance;

        public static HowToPlayDlg Instance { get { return instance; } }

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
}
