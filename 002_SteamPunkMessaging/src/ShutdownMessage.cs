/*
 * Message with no payload whose constructor sets the inherited BusyText to a fixed closing string.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class ShutdownMessage : Message
    {
        #region Constructors

        public ShutdownMessage()
        {
            BusyText = "Closing...";
        }

        #endregion
    }
}
