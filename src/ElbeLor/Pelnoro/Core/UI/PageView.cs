using System;
using DG.Tweening;
using UnityEngine;

namespace ElbeLor.Pelnoro.Core.UI
{
    /// <summary>
    /// Horizontal pager: the pages are the children of content, one page width apart, and the
    /// content slides so that the current page is in view.
    /// </summary>
    public class PageView : MonoBehaviour
    {
        public Transform content;
        public float pageWidth = 720f;
        public int currentPageIndex;
        public Action<int> OnPageChanged;

        public void pageTo(int index)
        {
            currentPageIndex = Math.Max(0, Math.Min(index, content.childCount - 1));
            content.DOLocalMoveX(-currentPageIndex * pageWidth, 0.3f);
            if (OnPageChanged != null)
            {
                OnPageChanged(currentPageIndex);
            }
        }

        public void pageRight()
        {
            pageTo(currentPageIndex + 1);
        }

        public void pageLeft()
        {
            pageTo(currentPageIndex - 1);
        }
    }
}
