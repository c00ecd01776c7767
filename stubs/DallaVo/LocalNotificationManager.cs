// Stand-in for the device's local notifications: scheduled notifications are kept in Scheduled.
using System;
using System.Collections.Generic;

namespace DallaVo.LocalNotifications
{
    public class LocalNotification
    {
        public TimeSpan Delay { get; }
        public int Identifier { get; }
        public string Title { get; }
        public string Text { get; }

        public LocalNotification(TimeSpan delay, int identifier, string title, string text)
        {
            Delay = delay;
            Identifier = identifier;
            Title = title;
            Text = text;
        }
    }

    public class LocalNotificationManager : Manager
    {
        /// <summary>
        /// True once the player was asked for permission.
        /// </summary>
        public bool Registered { get; private set; }
        public List<LocalNotification> Scheduled { get; } = new List<LocalNotification>();

        public void RegisterForNotifications()
        {
            Registered = true;
        }

        public void ScheduleNotification(LocalNotification notification)
        {
            Scheduled.Add(notification);
        }

        public void CancelAllNotifications()
        {
            Scheduled.Clear();
        }
    }
}
