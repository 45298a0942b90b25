using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Dialog overlay.
/// </summary>
public class DialogOverlay : MonoBehaviour {
	private Image overlay;

	/// <summary>
	/// Only the Image is toggled, so the GameObject and this script stay active and keep receiving
	/// calls.
	/// </summary>
	private void Awake () {
		overlay = GetComponent<Image>();
	}

	/// <summary>
	/// Use this for initialization.
	/// </summary>
	private void Start () {
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable () {
		// This subscribes on enable and unsubscribes on disable, so the static sceneLoaded event
		// never calls a disabled or destroyed overlay.
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	private void OnDisable () {
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
	}

	/// <summary>
	/// Raises the level finished loading event.
	/// </summary>
	/// <param name="scene">Scene.</param>
	/// <param name="mode">Mode.</param>
	private void OnLevelFinishedLoading (Scene scene, LoadSceneMode mode) {
		// Any scene load clears the dimming, even if no close call arrived for an open dialog.
		overlay.enabled = false;
	}

	/// <summary>
	/// Raises the dialog opened event.
	/// </summary>
	private void OnDialogOpened () {
		overlay.enabled = true;	
    }

	/// <summary>
	/// Raises the dialog closed event.
	/// </summary>
	private void OnDialogClosed () {
		overlay.enabled = false;
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy () {
	}
}
