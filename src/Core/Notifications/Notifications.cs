/*
 * Marks in-game badges as read by setting PlayerPrefs "notification_read_" plus each badge id to
 * 1. NotificationRefresher is a MonoSingleton whose Init does nothing.
 */
using System;
using UnityEngine;
using Core.Utils;
namespace Core.Notifications
{
    /// <summary>An in-game badge (e.g. a new item) that its screen marks read.</summary>
    [Serializable]
    public class Notification
    {
        public string id;
    }

    public class NotificationRefresher : MonoSingleton<NotificationRefresher>
    {
        protected override void Init()
        {
        }

        public void SetNotificationsRead(Notification[] notifications)
        {
            // A null array marks nothing.
            foreach (Notification n in notifications ?? new Notification[0])
            {
                PlayerPrefs.SetInt("notification_read_" + n.id, 1);
            }
        }
    }
}
