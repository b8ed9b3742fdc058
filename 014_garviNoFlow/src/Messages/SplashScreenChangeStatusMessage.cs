/*
 * Carries the new splash-screen status text as its only string.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Flow.Messages
{
    public class SplashScreenChangeStatusMessage : Message
    {
        public string newStatus { get; set; }
    }
}
