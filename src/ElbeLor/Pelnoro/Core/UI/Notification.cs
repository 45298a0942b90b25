/*
 * Component holding a notification toggle reference and a static accessor; its click handler only
 * writes a log message.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using ElbeLor.Pelnoro.Core.Layout;
namespace ElbeLor.Pelnoro.Core.UI
{
    public class Notification : MonoBehaviour {
        public GameObject notificationToggle;
        public static Notification instance;
        public static Notification Instance
        {
            get { return instance; }
        }
        public void BtnNotificationClicked()
        {
             Debug.Log("notification clicked");
        }
    }
}
