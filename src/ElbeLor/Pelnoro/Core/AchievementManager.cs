using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

namespace ElbeLor.Pelnoro.Core
{
    /// <summary>
    /// Achievement chains from Resources/Data/Achievements. Keys are integer strings; the tiers of a
    /// chain share a TYPE and follow each other at key + 1. Progress is kept in the UserDataStruct
    /// counters, claimed keys in FinishedAchievements.
    /// </summary>
    public class AchievementManager
    {
        static AchievementManager instance = null;
        public static AchievementManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>Every tier of every chain, by key.</summary>
        private readonly Dictionary<string, Dictionary<string, string>> allAchievementInfos = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>The first unclaimed tier of each chain; a finished chain has none.</summary>
        public readonly Dictionary<string, Dictionary<string, string>> CurrentAchievementInfos = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Builds Instance from the data file and the claimed keys of the loaded user data.
        /// </summary>
        public static void Init()
        {
            instance = new AchievementManager();
        }

        private AchievementManager()
        {
            Dictionary<string, object> data = Json.Deserialize(Resources.Load<TextAsset>("Data/Achievements").text) as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> entry in data)
            {
                Dictionary<string, string> info = new Dictionary<string, string>();
                foreach (KeyValuePair<string, object> field in (Dictionary<string, object>)entry.Value)
                {
                    info.Add(field.Key, field.Value.ToString());
                }
                allAchievementInfos.Add(entry.Key, info);
            }

            List<string> finished = UserData.Instance.GetService().FinishedAchievements;
            foreach (KeyValuePair<string, Dictionary<string, string>> entry in allAchievementInfos)
            {
                // A tier is current when it is unclaimed and either starts its chain or follows a
                // claimed tier.
                string prevKey = (int.Parse(entry.Key) - 1).ToString();
                Dictionary<string, string> prev;
                bool chainStart = !allAchievementInfos.TryGetValue(prevKey, out prev) || prev["TYPE"] != entry.Value["TYPE"];
                if (!finished.Contains(entry.Key) && (chainStart || finished.Contains(prevKey)))
                {
                    CurrentAchievementInfos.Add(entry.Key, entry.Value);
                }
            }
        }

        /// <summary>
        /// Adds n to the counter of an achievement type. TypeLevel has none (its progress is
        /// Level - 1) and is never forwarded.
        /// </summary>
        public void AchievementProgressForward(int type, int n)
        {
            Counter(type) += n;
        }

        /// <summary>
        /// The number of current achievements whose progress has reached their goal.
        /// </summary>
        public int CheckAchievement()
        {
            int count = 0;
            foreach (Dictionary<string, string> info in CurrentAchievementInfos.Values)
            {
                int type = int.Parse(info["TYPE"]);
                int progress = type == Constants.TypeLevel ? UserData.Instance.GetService().Level - 1 : Counter(type);
                if (progress >= int.Parse(info["GOAL_NUM"]))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Records the claim and moves the chain on to its next tier, if it has one. The coins are
        /// paid by the dialog's coin flight.
        /// </summary>
        public void ClaimAchievement(string key)
        {
            Dictionary<string, string> info = CurrentAchievementInfos[key];
            UserData.Instance.GetService().FinishedAchievements.Add(key);
            CurrentAchievementInfos.Remove(key);

            string nextKey = (int.Parse(key) + 1).ToString();
            Dictionary<string, string> next;
            if (allAchievementInfos.TryGetValue(nextKey, out next) && next["TYPE"] == info["TYPE"])
            {
                CurrentAchievementInfos.Add(nextKey, next);
            }
        }

        /// <summary>
        /// Carries the counts of the older AchievementData (keyed by type) over into the counters,
        /// once per user.
        /// </summary>
        public void CheckAchievementProgressForPreviousVersion()
        {
            UserDataStruct data = UserData.Instance.GetService();
            foreach (KeyValuePair<string, int> count in data.AchievementData)
            {
                AchievementProgressForward(int.Parse(count.Key), count.Value);
            }
            data.GetUpdatedUsersAchievement = true;
        }

        /// <summary>The counter AchievementDlg.GetProgress reads for a type other than TypeLevel.</summary>
        private static ref int Counter(int type)
        {
            UserDataStruct data = UserData.Instance.GetService();
            switch (type)
            {
                case Constants.TypeHintUsed:
                    return ref data.HintUsed;
                case Constants.TypeWordFound:
                    return ref data.WordsFound;
                case Constants.TypeExtraWordFound:
                    return ref data.ExtraWordsFound;
                case Constants.TypeCoinWordFound:
                    return ref data.CoinWordsFound;
                case Constants.TypeConsecutiveLogin:
                    return ref data.ConsecutiveLogin;
                case Constants.TypeGiftSent:
                    return ref data.GiftsSent;
                case Constants.TypeFriendInvited:
                default:
                    return ref data.FriendsInvited;
            }
        }
    }
}
