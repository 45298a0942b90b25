/*
 * Provides the in-game pause/settings dialog. Show sets the sound and music icons from the saved
 * UserData flags. The toggle buttons flip those flags, mute or unmute AudioManager, swap the icon
 * and save. OnEnable picks the chapter button for normal games and the daily button for other game
 * types. Chapter and Home play the fade-out transition and load their scene after 0.6 seconds,
 * while the other buttons open other dialogs or close this one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

namespace ElbeLor.Pelnoro.Core.UI
{
    public class GameSettingDlg : Dialog
    {
        public GameObject musicBtn;
        public GameObject soundBtn;
        public GameObject howToPlayBtn;
        public GameObject dailyBtn;
        public GameObject chapterBtn;
        public GameObject homeBtn;
        public GameObject resumeBtn;
        public GameObject BtnAskFriend;

        /// <summary>
        /// Public static backing field for Instance, assigned in Awake.
        /// </summary>
        public static GameSettingDlg instance;

        public static GameSettingDlg Instance { get { return instance; } }
        /// <summary>
        /// This override only records the instance; it does not call base.Awake.
        /// </summary>
        protected override void Awake()
        {
            instance = this;
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// The icons are refreshed on every Show so they match the saved flags even if those flags
        /// changed while the dialog was hidden.
        /// </summary>
        public override void Show()
        {
            base.Show();
            if (UserData.Instance.GetService().SoundEnabled)
            {
                soundBtn.GetComponent<Button>().GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ButtonIcons/button_sound_on");
            }
            else
            {
                soundBtn.GetComponent<Button>().GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ButtonIcons/button_sound_off");
            }

            if (UserData.Instance.GetService().MusicEnabled)
            {
                musicBtn.GetComponent<Button>().GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ButtonIcons/button_music_on");
            }
            else
            {
                musicBtn.GetComponent<Button>().GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ButtonIcons/button_music_off");
            }

        }

        /// <summary>
        /// UserData.Save runs right away, before the scheduled callback, so the data is saved
        /// before ChapterScene loads. The 0.6 second delay lets the fade-out play first.
        /// </summary>
        public void BtnChapterClicked()
        {
            GameObject transition = GameObject.FindGameObjectWithTag("Transition");
            transition.GetComponent<Transition>().PlayFadeOutAnim();

            Timer.Schedule(this, 0.6f, () =>
            {
                GlobalVariables.fromScene = "GameScene";                
                SceneManager.LoadScene("ChapterScene");
            });


            UserData.Instance.Save();
        }
        /// <summary>
        /// Works the same way as BtnChapterClicked but loads MainScene. fromScene is set to
        /// "GameScene" just before the load.
        /// </summary>
        public void BtnHomeClicked()
        {
            Debug.Log("Home Btn Clicked");
            GameObject transition = GameObject.FindGameObjectWithTag("Transition");
            transition.GetComponent<Transition>().PlayFadeOutAnim();
            Timer.Schedule(this, 0.6f, () =>
            {
                GlobalVariables.fromScene = "GameScene";
                SceneManager.LoadScene("MainScene");
            });

            UserData.Instance.Save();

        }

        /// <summary>
        /// Hands scene loading to SceneSwitch without playing this dialog's own fade.
        /// </summary>
        public void BtnDailyChallengeBonusClicked()
        {
            SceneSwitch.Instance.SwitchToDailyScene();
        }

        public void BtnResumClicked()
        {
            Close();
        }

        /// <summary>
        /// Needs a NativeShare component on the GameSceneUIManager object. This dialog hides after
        /// sharing starts.
        /// </summary>
        public void BtnAskFriendClicked()
        {
            GameSceneUIManager.Instance.GetComponent<NativeShare>().Share();
            Hide();
        }

        public void BtnCloseClicked()
        {
            Close();
        }

        /// <summary>
        /// This dialog is hidden before HowToPlayDlg is shown through DialogManager.
        /// </summary>
        public void BtnHowToPlayClicked()
        {
            Hide();
            DialogManager.Instance.ShowDialog("HowToPlayDlg");
        }

        /// <summary>
        /// Each click inverts SoundEnabled, and the mute call, the sprite and the saved value all
        /// follow the new state. For example, if sound is on, the flag becomes false, effects are
        /// muted and the off icon shows.
        /// </summary>
        public void BtnSoundClicked()
        {
            if (UserData.Instance.GetService().SoundEnabled)
            {
                UserData.Instance.GetService().SoundEnabled = false;
                AudioManager.Instance.SetAudioEffectMute(true);
                soundBtn.GetComponent<Button>().GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ButtonIcons/button_sound_off");
            }
            else
            {
                soundBtn.GetComponent<Button>().GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ButtonIcons/button_sound_on");
                UserData.Instance.GetService().SoundEnabled = true;
                AudioManager.Instance.SetAudioEffectMute(false);
            }

            UserData.Instance.Save();
        }

        /// <summary>
        /// Follows the same steps as BtnSoundClicked, using MusicEnabled and the music mute.
        /// </summary>
        public void BtnMusicClicked()
        {
            if (UserData.Instance.GetService().MusicEnabled)
            {
                UserData.Instance.GetService().MusicEnabled = false;
                AudioManager.Instance.SetAudioMusicMute(true);
                musicBtn.GetComponent<Button>().GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ButtonIcons/button_music_off");
            }
            else
            {
                musicBtn.GetComponent<Button>().GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/ButtonIcons/button_music_on");
                UserData.Instance.GetService().MusicEnabled = true;
                AudioManager.Instance.SetAudioMusicMute(false);
            }
            UserData.Instance.Save();
        }

        /// <summary>
        /// The choice is made each time the dialog object becomes active, based on the current
        /// GameLogic type.
        /// </summary>
        private void OnEnable()
        {

            if(GameLogic.Instance.Type == GameLogic.GameType.Normal)
            {
                chapterBtn.SetActive(true);
                dailyBtn.SetActive(false);
            }
            else
            {
                chapterBtn.SetActive(false);
                dailyBtn.SetActive(true);
            }
           
           

        }
    }
}
