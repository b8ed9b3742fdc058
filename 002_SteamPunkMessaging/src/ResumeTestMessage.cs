/*
 * Message with no payload; receivers respond to its type.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class ResumeTestMessage : Message
    {
        #region Constructors

        #endregion

    }
}
