/*
 * Carries a notification-center state: whether it is visible, whether that visibility is forced,
 * and a window size. The constructor requires all three values, and the properties stay settable
 * afterwards.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class NotificationCenterChangeMessage : Message
    {
        public NotificationCenterChangeMessage(bool forceVisible, bool visible, int sizeWindow)
        {
            this.sizeWindow = sizeWindow;
            this.forceVisible = forceVisible;
            this.visible = visible;
        }
        public int sizeWindow { get; set; }
        public bool forceVisible { get; set; }
        public bool visible { get; set; }
    }
}
