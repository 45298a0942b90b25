using UnityEngine;

namespace ElbeLor.Pelnoro.Core.UI
{
    /// <summary>
    /// The chapter screen's canvas. Like the other screens it lives under "UI" for the whole run and
    /// is hidden until its scene shows it.
    /// </summary>
    public class ChapterSceneUIManager : MonoBehaviour
    {
        private static ChapterSceneUIManager instance;

        public static ChapterSceneUIManager Instance { get { return instance; } }

        void Awake()
        {
            instance = this;
            transform.SetParent(GameObject.Find("UI").transform, false);
            gameObject.SetActive(false);
        }

        public void UpdateCamera()
        {
            Functions.Instance.UpdateCamera(gameObject, "UI", UIConfig.BaseUISortingOrder);
        }

        public void ShowUI()
        {
            gameObject.SetActive(true);
        }

        public void HideUI()
        {
            gameObject.SetActive(false);
        }
    }
}
