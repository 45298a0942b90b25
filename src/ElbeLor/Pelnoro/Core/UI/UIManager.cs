/*
 * Keeps a static handle to the last awakened UIManager and offers one call that re-syncs every UI
 * layer with the camera. RefreshUI walks scene UI managers, dialogs, the top canvas and the
 * transition in a fixed order, hiding scene UIs and closing all dialogs.
 */
using UnityEngine;

namespace ElbeLor.Pelnoro.Core.UI
{
	public class UIManager : MonoBehaviour
	{

		private static UIManager instance;
		public static UIManager Instance {
			get { 
				return instance; 
			}
		}

		void Awake ()
		{
			instance = this;
		}

		public void RefreshUI ()
		{
			MainSceneUIManager.Instance.UpdateCamera ();
			MainSceneUIManager.Instance.HideUI ();

			GameSceneUIManager.Instance.UpdateCamera ();
			GameSceneUIManager.Instance.HideUI ();

			ChapterSceneUIManager.Instance.UpdateCamera ();
			ChapterSceneUIManager.Instance.HideUI ();

			DailySceneUIManager.Instance.UpdateCamera ();
			DailySceneUIManager.Instance.HideUI ();

			DialogManager.Instance.UpdateCamera ();
			DialogManager.Instance.CloseAllDialogs ();

			TopCanvasManager.Instance.UpdateCamera ();

			Functions.Instance.UpdateCamera (Transition.Instance.gameObject, UIConfig.SortingLayerTransition, 10);

			// Tutorials are null-checked because they may not exist; every singleton above is
			// dereferenced directly, so each must exist before RefreshUI runs.
			if (Tutorial1.Instance != null) {
				Tutorial1.Instance.UpdateCamera ();
			}

			if (Tutorial2.Instance != null) {
				Tutorial2.Instance.UpdateCamera ();
			}

			if (Tutorial3.Instance != null) {
				Tutorial3.Instance.UpdateCamera ();
			}

			if (Tutorial4.Instance != null) {
				Tutorial4.Instance.UpdateCamera ();
			}
		}


	}
}
