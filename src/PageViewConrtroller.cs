/*
 * Arrow handlers for a paged view: each click runs ChangePageNum then ToggleArrows, which hides
 * the left arrow while index is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageViewConrtroller : MonoBehaviour 
{
	public GameObject leftArrow;
	public GameObject rightArrow;
	public GameObject viewPort;
	int index;

	public void LeftArrowClicked()
	{
		ChangePageNum ();
		ToggleArrows ();
	}

	public void RightArrowClicked()
	{
		ChangePageNum ();
		ToggleArrows ();
	}

	public void ToggleArrows()
	{
		if (index == 0) {
			leftArrow.SetActive (false);
		}
	}

	public void ChangePageNum() 
	{

	}
}
