/*
 * Carries a channel, a name, a DeviceManagerFound flag and a list of channel and device string
 * pairs.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class DmSessionInfoMessage : Message
    {
        public string Channel { get; set; }
        public string Name { get; set; }
        public bool DeviceManagerFound { get; set; }
        public List<KeyValuePair<string, string>> ChannelsAndDevices { get; set; }
    }
}
