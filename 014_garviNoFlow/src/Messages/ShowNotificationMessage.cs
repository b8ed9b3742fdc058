/*
 * Carries a show flag, a NotificationMessage and a list of string arguments.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.Flow.Messages
{
    public class ShowNotificationMessage : Message
    {
        public bool show { get; set; }
        public NotificationMessage notification { get; set; }
        public List<string> arguments { get; set; }
    }
}
