// Stand-in for the Android local-notification plug-in: a device service, so it keeps the schedule
// (id, fire time) in a list a test can read and prints each change.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NotificationHelper
{
    public class Notification
    {
        public int id;
        public DateTime fireTime;
    }

    /// <summary>The notifications now scheduled; sending an id again replaces its entry.</summary>
    public static List<Notification> Scheduled = new List<Notification>();

    public static void SendNotification(int id, TimeSpan delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
    {
        Scheduled.RemoveAll(n => n.id == id);
        Notification notification = new Notification { id = id, fireTime = DateTime.Now + delay };
        Scheduled.Add(notification);
        Console.WriteLine("[NotificationHelper] scheduled " + id + " at " + notification.fireTime.ToString("yyyy-MM-dd HH:mm") + ": " + title + " - " + message);
    }

    public static void CancelNotification(int id)
    {
        if (Scheduled.RemoveAll(n => n.id == id) > 0)
        {
            Console.WriteLine("[NotificationHelper] cancelled " + id);
        }
    }

    public static void ClearNotifications()
    {
        Scheduled.Clear();
        Console.WriteLine("[NotificationHelper] cleared all");
    }
}
