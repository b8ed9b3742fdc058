/*
 * Plain data holder for a notification: its text, duration, icon, extra info, time, category and
 * arguments.
 */
using System;
using System.Collections.Generic;

namespace FlowDomain
{
    public class NotificationMessage
    {
        public NotificationMessage()
        { }

        public string message { get; set; }

        public int duration { get; set; }

        public string iconURL { get; set; }

        public string info { get; set; }

        public TimeSpan time { get; set; }

        public NotificationType NotifyType { get; set; }

        /// <summary>
        /// Left null by the constructor, so callers must create the list before adding to it.
        /// </summary>
        public List<string> Arguments { get; set; }
    }
}
