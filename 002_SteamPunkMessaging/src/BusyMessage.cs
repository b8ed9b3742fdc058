/*
 * Message with one flag, IsBusy, which is false until a sender sets it.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class BusyMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool IsBusy { get; set; }

        #endregion
    }
}
