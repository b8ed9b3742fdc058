/*
 * Message with no payload; its constructor sets the inherited BusyText to a fixed string about
 * preparing the software update.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class UpdateSoftwareMessage : Message
    {
        #region Constructors

        public UpdateSoftwareMessage()
        {
            BusyText = "Preparing to update software...";
        }

        #endregion
        #region Accessors

        #endregion
    }
}
