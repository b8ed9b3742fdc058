/*
 * Message with no payload whose constructor sets the inherited BusyText to a fixed string about
 * preparing the standards update.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class UpdateStandardsMessage : Message
    {
        #region Constructors

        public UpdateStandardsMessage()
        {
            BusyText = "Preparing to update standards...";
        }

        #endregion

    }
}
