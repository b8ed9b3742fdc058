/*
 * Message with no payload; its type alone is the command.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class ResetVotesMessage : Message
    {
        #region Constructors

        #endregion
    }
}
