/*
 * Schedules local notifications when the app is paused and cancels all of them when it resumes.
 * Nothing is scheduled unless the current hour is between 11 and 20. Otherwise it schedules a
 * lives reminder while lives are below the maximum, and reminders after 2, 5, 7, 10, 14, 17 and 21
 * days with randomly chosen text. Each one is scheduled only if its firing time also falls in that
 * window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationSender : MonoBehaviour
{
    private const int SECONDS_IN_DAY = 86400;

    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            LocalNotificationManager.CancelAllNotifications();
        }
        else
        {
            SendNotifications();
        }
    }

    private void SendNotifications()
    {
        // Hours 10 and below or 21 and above return early, so only hours 11 through 20 go on, the
        // same window CheckAndSendNotification applies.
        if (DateTime.Now.Hour <= 10 || DateTime.Now.Hour >= 21)
        {
            return;
        }

        string term = string.Empty;
        if (UserDataHolder.GetLives() < Constants.MAX_LIVES)
        {
            term = LangManager.GetText(LangElement.LocalNotificationLives);
            CheckAndSendNotification((int)UserDataHolder.GetLiveTimeSpan(), term);
        }

        List<LangElement> daysText = new List<LangElement>() { LangElement.LocalNotificationDay1, LangElement.LocalNotificationDay2, LangElement.LocalNotificationDay3, LangElement.LocalNotificationDay4 };
        List<int> days = new List<int>()
            {
                2, 5, 7, 10,
                14, 17, 21
            };
        foreach (int day in days)
        {
            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to 3.
            int rand = UnityEngine.Random.Range(0, daysText.Count);
            string text = LangManager.GetText(daysText[rand]);
            // Example: day 2 gives 86400 × 2 = 172800 seconds from now.
            CheckAndSendNotification(SECONDS_IN_DAY * day, text);
        }
    }

    private void CheckAndSendNotification(int span, string text)
    {
        DateTime dt = DateTime.Now.AddSeconds(span);
        // Example: at 14:00 a lives span of 30000 seconds lands at 22:20 and is dropped.
        if(dt.Hour > 10 && dt.Hour < 21)
        {
            string applicationName = LangManager.GetText(LangElement.AppName);
            LocalNotificationManager.SendOnShotNotification(span, applicationName, text);
        }        
    }
}
