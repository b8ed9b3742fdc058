/*
 * Message with no payload; sending it is the whole request.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class LaunchAdminClassManagementMessage : Message
    {
        #region Constructors

        #endregion
    }
}
