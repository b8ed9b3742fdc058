/*
 * A type separate from ShutdownMessage, whose constructor sets the inherited BusyText to the same
 * closing string.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class ShuttingdownMessage : Message
    {
        #region Constructors

        public ShuttingdownMessage()
        {
            BusyText = "Closing...";
        }

        #endregion
    }
}
