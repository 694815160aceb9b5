/*
 * Serializable data holder for one notification: its text, title, time, read flag,
 * push-notification type and an open dictionary of extra data.
 */
using System;
using System.Collections.Generic;
using MyPay.Common.Model.PushNotification;

namespace MyPay.Core
{
    [Serializable]
    public class Notification
    {
        public int Id { get; set; }

        public string Message { get; set; }

        public DateTime NotificationDate { get; set; }

        public bool Read { get; set; }

        public string Title { get; set; }

        public PushNotificationType Type { get; set; }

        public IDictionary<string, object> Data { get; set; }
    }
}
