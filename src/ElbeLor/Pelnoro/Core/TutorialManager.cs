using ElbeLor.Pelnoro.Core.UI;
using UnityEngine;

namespace ElbeLor.Pelnoro.Core
{
    /// <summary>
    /// Runs the guided first levels by UserDataStruct.TutorialProgress: 0-1 Tutorial1 on level 1
    /// (swipe WHO, then HOW), 2-3 Tutorial2 on level 3 (hint and shuffle), 4 Tutorial3 on level 6 (the
    /// word TIP), 5 Tutorial4 on the first extra word found, 6 the prize button comes up, 7 done.
    /// </summary>
    public class TutorialManager : MonoBehaviour
    {
        private static readonly int[] TutorialLevels = { 0, 1, 3, 6 };
        private static readonly int[] ProgressAfter = { 0, 2, 4, 5, 6 };
        private GameObject current;

        private static TutorialManager instance;

        public static TutorialManager Instance { get { return instance; } }

        void Awake()
        {
            instance = this;
        }

        private int CurrentTutorial
        {
            get
            {
                int progress = UserData.Instance.GetService().TutorialProgress;
                return progress <= 1 ? 1 : progress <= 3 ? 2 : progress <= 5 ? progress - 1 : 0;
            }
        }

        /// <summary>
        /// Whether the tutorial is the current step and under way: its overlay is up, or, for
        /// tutorial 4, about to be shown for the extra word.
        /// </summary>
        public bool CheckCurrentTutorial(int tutorial)
        {
            return CurrentTutorial == tutorial && (tutorial == 4 || current != null);
        }

        /// <summary>
        /// Readies the tutorials for the level being loaded: an overlay still up had its level
        /// finished past it (the TIP one does not hold the board), so its step counts as done; the
        /// prize-button step ends, and once every step is done the manager retires.
        /// </summary>
        public void AddTutorial()
        {
            if (current != null)
            {
                FinishTutorial();
            }
            if (UserData.Instance.GetService().TutorialProgress == 6)
            {
                UserData.Instance.GetService().TutorialProgress = 7;
            }
            if (UserData.Instance.GetService().TutorialProgress >= 7)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Shows the current tutorial's overlay where it belongs: tutorials 1 to 3 on their levels,
        /// tutorial 4 while an extra word waits in WordRegion.currCheckWord.
        /// </summary>
        public void ShowTutorial()
        {
            int tutorial = CurrentTutorial;
            bool due = tutorial == 4 ? !string.IsNullOrEmpty(WordRegion.Instance.currCheckWord)
                : tutorial > 0 && UserData.Instance.GetService().CurrentLevel == TutorialLevels[tutorial];
            if (!due || current != null)
            {
                WordRegion.Instance.ResetWordRegion();
                return;
            }
            current = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Tutorials/Tutorial" + tutorial));
            GlobalVariables.ShowingTutorial = true;
        }

        /// <summary>
        /// Ends the current tutorial and gives the game screen back.
        /// </summary>
        public void FinishTutorial()
        {
            UserData.Instance.GetService().TutorialProgress = ProgressAfter[CurrentTutorial];
            Destroy(current);
            current = null;
            GlobalVariables.ShowingTutorial = false;
            GameSceneUIManager.Instance.ToggleAllBtnClickEvents(true);
            LineDrawer.instance.gameObject.SetActive(true);
            WordRegion.Instance.ResetWordRegion();
            UserData.Instance.Save();
        }
    }
}
