/*
 * Schedules local reminders through NotificationHelper, each set for 18:30 on a day a given number
 * of days ahead. RegisterNotifications queues a hint for today, a daily-bonus reminder for
 * tomorrow, a play reminder in two days, and reward reminders at six later offsets. Each id is its
 * category base plus the day offset and is appended to notificationIds, which
 * UnregisterAllNotifications walks to cancel them. GetNotificationRewardDay maps days away to a
 * reward tier from RemindRewardConfig.
 */
using System.Collections.Generic;
using UnityEngine;
using ElbeLor.Pelnoro.Core;
using System;

public static class NotificationManager
{
    /// <summary>
    /// The bases are 10000 apart, so ids from different categories cannot collide for offsets below
    /// 10000. For example, the day-11 reward reminder gets 40011.
    /// </summary>
    public static int RemindPlayNotificationID = 10000;
    public static int RemindDailyBonusNotificationID = 20000;
    public static int RemindHintNotificationID = 30000;
    public static int RemindRewardNotificationID = 40000;
    /// <summary>
    /// Every id passed to SendNotification is added here so that UnregisterAllNotifications can
    /// cancel it.
    /// </summary>
    public static List<int> notificationIds = new List<int>();
    public static void RegisterNotifications()
    {
        Debug.Log("RegisterNotifications");
        // The offset-0 hint targets today at 18:30 and may be skipped (see the guard in
        // RegisterHintNotifications).
        RegisterHintNotifications(0);
        RegisterDailyBonusNotifications(1);
        RegisterRemindPlayNotifications(2);

        RegisterRemindRewardNotifications(4);
        RegisterRemindRewardNotifications(6);
        RegisterRemindRewardNotifications(8);
        RegisterRemindRewardNotifications(11);
        RegisterRemindRewardNotifications(14);
        RegisterRemindRewardNotifications(24);
    }

    /// <summary>
    /// Walks the tier days from largest to smallest and returns the first one the player has nearly
    /// reached. If the tiers were 3 and 7, a leaveDay of 5 fails 7 (needs 6) and returns 3.
    /// </summary>
    public static int GetNotificationRewardDay(int leaveDay)
    {
        List<int> days = new List<int>(RemindRewardConfig.RewardInfo.Keys);
        days.Sort();
        days.Reverse();
        foreach (int day in days)
        {
            // A tier counts as reached one day early: leaveDay 2 already qualifies for day 3.
            if (leaveDay >= day-1)
            {
                return day;
            }
        }
        // Zero when leaveDay is below every tier or there are no tiers; MainSceneUIManager treats
        // zero as no welcome-back reward.
        return 0;
    }

    public static void RegisterDailyBonusNotifications(int delayDay)
    {
        Debug.Log("RegisterDailyBonusNotifications");
        // Converts the day offset to ticks through Constants.TicksToSeconds. Only the date is
        // kept, because the time is then pinned to 18:30.
        long delay = delayDay * 24 * 60 * 60 * Constants.TicksToSeconds;
        DateTime flowDay = DateTime.Now.AddTicks(delay);
        DateTime scheduleDay = new DateTime(flowDay.Year, flowDay.Month, flowDay.Day, 18,30, 0);
        // The wait from now to that moment. It is positive for offsets of one day or more.
        TimeSpan timeToSchedule = scheduleDay.Subtract(DateTime.Now);


        string message = "Your daily bonus is ready! Have a cup of coffee!";
        notificationIds.Add(RemindDailyBonusNotificationID + delayDay);
        NotificationHelper.SendNotification(RemindDailyBonusNotificationID + delayDay, timeToSchedule, "Word Cafe", message, new Color32(0, 0, 0, 255), true, true, true, "");
    }

    public static void RegisterHintNotifications(int delayDay)
    {
        Debug.Log("RegisterHintNotifications "+delayDay);
        Debug.Log("System.DateTime.Now.Hour "+System.DateTime.Now.Hour);
        // The hint is only scheduled before 18:00, so today's 18:30 is still ahead, and only while
        // a level is left to play: past the last level there is no level data to hint from.
        if (System.DateTime.Now.Hour < 18 && UserData.Instance.GetService().Level <= GameConfig.TotalLevel)
        {
            // The first answer of the current level that the player has not filled in becomes the
            // hint word.
            LevelData levelData = LevelManager.Instance.ReadLevelData(UserData.Instance.GetService().Level);
            foreach (var word in levelData.Answers)
            {
                Debug.Log("word " + word);
                if (!UserData.Instance.GetService().FilledWords.Contains(word))
                {
                    long delay = delayDay * 24 * 60 * 60 * Constants.TicksToSeconds;
                    DateTime flowDay = DateTime.Now.AddTicks(delay);
                    DateTime scheduleDay = new DateTime(flowDay.Year, flowDay.Month, flowDay.Day, 18, 30, 0);
                    TimeSpan timeToSchedule = scheduleDay.Subtract(DateTime.Now);


                    string message = "Try " + word + " and hit refresh when you come to Word Cafe!";
                    notificationIds.Add(RemindHintNotificationID + delayDay);
                    NotificationHelper.SendNotification(RemindHintNotificationID + delayDay, timeToSchedule, "Word Cafe", message, new Color32(0, 0, 0, 255), true, true, true, "");
                    // Returning after the first unfilled word schedules at most one hint.
                    return;
                }
            }
        }
        return;
    }

    public static void RegisterRemindPlayNotifications(int delayDay)
    {
        Debug.Log("RegisterRemindPlayNotifications");

        long delay = delayDay * 24 * 60 * 60 * Constants.TicksToSeconds;
        DateTime flowDay = DateTime.Now.AddTicks(delay);
        DateTime scheduleDay = new DateTime(flowDay.Year, flowDay.Month, flowDay.Day, 18, 30, 0);
        TimeSpan timeToSchedule = scheduleDay.Subtract(DateTime.Now);

        string[] messages = { "Come and visit Word Cafe again!", "Keep your mind sharp with Word Cafe!", "Word Cafe is open. Let’s make some coffee!" };
        // Integer Random.Range excludes its upper bound, so any of the three messages can be
        // picked.
        string message = messages[UnityEngine.Random.Range(0, messages.Length)];
        notificationIds.Add(RemindPlayNotificationID + delayDay);
        NotificationHelper.SendNotification(RemindPlayNotificationID + delayDay, timeToSchedule, "Word Cafe", message, new Color32(0, 0, 0, 255), true, true, true, "");
    }

    public static void RegisterRemindRewardNotifications(int delayDay)
    {
        Debug.Log("RegisterRemindRewardNotifications " + delayDay);

        long delay = delayDay * 24 * 60 * 60 * Constants.TicksToSeconds;
        DateTime flowDay = DateTime.Now.AddTicks(delay);
        DateTime scheduleDay = new DateTime(flowDay.Year, flowDay.Month, flowDay.Day, 18, 30, 0);
        TimeSpan timeToSchedule = scheduleDay.Subtract(DateTime.Now);

        string[] messages = { "Gift only for you! Now get it and play Word Cafe!", "Free rewards is waiting you in Word Cafe!", "Big and sweet rewards awaits you! Collect coins right now!" };
        string message = messages[UnityEngine.Random.Range(0, messages.Length)];
        notificationIds.Add(RemindRewardNotificationID + delayDay);
        NotificationHelper.SendNotification(RemindRewardNotificationID + delayDay, timeToSchedule, "Word Cafe", message, new Color32(0, 0, 0, 255), true, true, true, "");
    }

    public static void NotificationMessage(string title, string message, DateTime newDate)
    {
        Debug.Log("Call NotificationMessage");
    }

    public static void UnregisterAllNotifications()
    {
        Debug.Log("UnregisterAllNotifications");
        // Cancels each recorded id. The list itself keeps its entries.
        foreach(var id in notificationIds)
        {
            NotificationHelper.CancelNotification(id);
        }
    }

    public static void ClearNotifications()
    {
        Debug.Log("ClearNotifications");
        NotificationHelper.ClearNotifications();
    }

    public static void PrintNotification()
    {
        Debug.Log("PrintNotification");
    }

    public static void RegisterForNotification()
    {

    }
}
