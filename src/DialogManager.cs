using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Holds one hidden instance per dialog name. Show and Hide look dialogs up by name.
/// </summary>
public class DialogManager : MonoBehaviour {
	/// <summary>
	/// The instance.
	/// </summary>
	private static DialogManager instance;
	/// <summary>
	/// The game dialogs.
	/// </summary>
	private string[] gameDialogs = new string[] {
		"GameSettingDlg",
		"ShopDlg",
		"GameWinDlg",
		"MainSettingDlg",
		"PrizeDlg",
		"HowToPlayDlg",
		"HowToPlayExtraDlg",
		"ContactUsDlg",
		"QuitDlg",
		"RateDlg",
		"FriendListDlg",
		"InboxDlg",
		"RecoverDlg",
		"ForceRecoverDlg",
		"LogoutWarningDlg",
		"LoginNoticeDlg",
		"DailySpinDlg",
		"MoreComingDlg",
		"RewardVideoCoinDlg",
		"RewardVideoDlg",
		"RewardVideoSpinDlg",
		"InviteFriendsDlg",
		"SuperSaleDlg",
		"UpdateDlg",
		"HavingFunDlg",
		"InfoDlg",
		"AchievementDlg",
		"DailyWinDlg",
		"WelcomeBackDlg",
		"RewardUpdateDlg",
		"DailyCompleteDlg",
		"RateRewardDlg"
	};
	/// <summary>
	/// The dialog instances.
	/// </summary>
	public Dictionary<string, GameObject> dialogInstances = new Dictionary<string, GameObject>();
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static DialogManager Instance {
		get{
			return instance;
		}
	}
	/// <summary>
	/// Gets the game dialogs.
	/// </summary>
	/// <value>The game dialogs.</value>
	public string[] GameDialogs {
		get{
			return gameDialogs;
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{
		Debug.Log("Dialog manager awake");
		instance = this;
		// This needs a GameObject named "UI" in the scene; without one, Find returns null and this
		// line throws.
		gameObject.transform.SetParent(GameObject.Find("UI").transform);
		gameObject.transform.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
		gameObject.transform.GetComponent<RectTransform>().localPosition = new Vector3(0f, 0f, 1f);
	}
	/// <summary>
	/// Updates the camera.
	/// </summary>
	public void UpdateCamera()
	{
		GetComponent<Canvas>().worldCamera = Camera.main;
		GetComponent<Canvas>().sortingLayerName = "UI";
		GetComponent<Canvas>().sortingOrder = UIConfig.DialogSortingOrder;
		GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
		GetComponent<RectTransform>().localPosition = new Vector3(0f, 0f, 1f);
	}
	/// <summary>
	/// Creates the dialog.
	/// </summary>
	/// <param name="root">Root.</param>
	/// <param name="name">Name.</param>
	public void CreateDialog(GameObject root, string name)
	{
		Debug.Log("create dialog "+name);
		// The prefab must be at Prefabs/UI/Dialogs/ under the same name as the dialog. If it is
		// missing, Instantiate gets null and throws.
		GameObject dialog = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("Prefabs/UI/Dialogs/" + name));
		dialog.transform.SetParent(root.transform);
		((RectTransform)dialog.transform.GetComponent("RectTransform")).localScale = new Vector3(1f, 1f, 1f);
		((RectTransform)dialog.transform.GetComponent("RectTransform")).localPosition = new Vector3(0f, 0f, -17066.6660f * ((float)Screen.width / (float)Screen.height));
		// Dictionary.Add throws on a duplicate key, so each dialog name can be created only once.
		dialogInstances.Add(name, dialog);
		dialog.SetActive(false);
	}
	/// <summary>
	/// Shows the dialog.
	/// </summary>
	/// <param name="name">Name.</param>
	public void ShowDialog(string name)
	{
		// The tutorial dialogs share the TutorialDlg component. Every other dialog's component
		// type is named the same as the dialog.
		if (name == "HowToPlayTutorialDlg1" || name == "HowToPlayTutorialDlg2" || name == "HintShuffleTutorialDlg" || name == "CoinWordTutorialDlg")
		{ 
			(dialogInstances[name].GetComponent("TutorialDlg") as Dialog).Show();
		}
		else
		{
   			(dialogInstances[name].GetComponent(name) as Dialog).Show();
		}
	}
	/// <summary>
	/// Hides the dialog.
	/// </summary>
	/// <param name="name">Name.</param>
	public void HideDialog(string name)
	{
		// The tutorial dialogs share the TutorialDlg component, as in ShowDialog.
		string type = name == "HowToPlayTutorialDlg1" || name == "HowToPlayTutorialDlg2" || name == "HintShuffleTutorialDlg" || name == "CoinWordTutorialDlg" ? "TutorialDlg" : name;
		(dialogInstances[name].GetComponent(type) as Dialog).Hide();
	}
	/// <summary>
	/// Closes all dialogs.
	/// </summary>
	public void CloseAllDialogs()
	{
		// Every name in gameDialogs must already be created, or the indexer throws
		// KeyNotFoundException. SendMessage needs a Hide method on the object.
		foreach (string current in this.GameDialogs)
		{
			if (dialogInstances[current].activeSelf)
			{
				Debug.Log("hide dialog "+current);
				dialogInstances[current].SendMessage("Hide");
			}
		}
	}
	/// <summary>
	/// Determines whether this instance is dialog showing.
	/// </summary>
	/// <returns><c>true</c> if this instance is dialog showing; otherwise, <c>false</c>.</returns>
	public bool IsDialogShowing()
	{
		// Only the names in gameDialogs are checked. Tutorial dialogs do not count as showing.
		foreach (string current in this.GameDialogs)
		{
			if (dialogInstances[current].activeSelf)
			{
				return true;
			}
		}
		return false;
	}
}
