/*
 * Message with no payload of its own; its type is the signal.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class CaptureMouseMessage : Message
    {
        #region Constructors

        #endregion
    }
}
