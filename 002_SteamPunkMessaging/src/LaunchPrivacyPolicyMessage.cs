/*
 * Message with no payload; its type alone is the request.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class LaunchPrivacyPolicyMessage : Message
    {
         #region Constructors

        #endregion
    }
}
