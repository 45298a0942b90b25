using UnityEngine;
using UnityEngine.UI;

namespace ElbeLor.Pelnoro.Core.UI
{
    /// <summary>
    /// The daily screen's canvas, with the coin counter that coin rewards fly to in DailyScene. Like
    /// the other screens it lives under "UI" for the whole run and is hidden until shown.
    /// </summary>
    public class DailySceneUIManager : MonoBehaviour
    {
        public Image coinImg;
        public Text coinLabel;

        private static DailySceneUIManager instance;

        public static DailySceneUIManager Instance { get { return instance; } }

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
            coinLabel.text = UserData.Instance.GetService().Coin.ToString();
        }

        public void HideUI()
        {
            gameObject.SetActive(false);
        }
    }
}
