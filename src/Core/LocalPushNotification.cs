/*
 * Keeps a list of scheduled notification texts as "title: message" and logs each one scheduled.
 * Cancelling logs the count and empties the list. The delay is only logged.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Core
{
    /// <summary>Stands in for the device's local notifications: records and logs them.</summary>
    public static class LocalPushNotification
    {
        public static readonly List<string> Scheduled = new List<string>();

        public static void SendLocalPushNotification(long delayMilliseconds, string title, string message)
        {
            Scheduled.Add(title + ": " + message);
            Debug.Log("[Push] scheduled in " + delayMilliseconds + " ms: " + title + ": " + message);
        }

        public static void CancelAllLocalNotifications()
        {
            Debug.Log("[Push] cancelled " + Scheduled.Count + " notifications");
            Scheduled.Clear();
        }
    }
}
