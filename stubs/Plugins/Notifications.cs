// Stand-in for the native plug-in bridges: the local-notification plug-in (LocalNotificationManager),
// which keeps the scheduled notifications in a list instead of handing them to the phone, and the
// device-id bridge (DeviceIdBridge), an inspector-referenced MonoBehaviour with no members used.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotificationManager
{
    public class Notification
    {
        public int DelaySeconds;
        public string Title;
        public string Text;
    }

    /// Stand-in only: the notifications scheduled and not cancelled, in order.
    public static readonly List<Notification> Scheduled = new List<Notification>();
    public static bool Initialized { get; private set; }

    public static void Init() { Initialized = true; }

    public static void CancelAllNotifications() { Scheduled.Clear(); }

    public static void SendOnShotNotification(int delaySeconds, string title, string text)
    {
        Scheduled.Add(new Notification { DelaySeconds = delaySeconds, Title = title, Text = text });
    }
}

public class DeviceIdBridge : MonoBehaviour
{
}
