/*
 * Carries an EventWindows value plus Maximize and Pin flags as public fields.
 */
using garviNo.FlowUtils;
using garviNo.Cornerstone.Messaging;


namespace garviNo.Flow.Messages
{
    public class EventWindowsSettingsPanelMessage : Message
    {
        public EventWindows Event;
        public bool Maximize;
        public bool Pin;
    }
}
