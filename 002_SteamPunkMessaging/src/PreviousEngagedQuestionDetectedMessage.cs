/*
 * Message with no payload; only its type tells the receiver anything.
 */
#region Using Directives


using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class PreviousEngagedQuestionDetectedMessage : Message
    {
        #region Constructors

        #endregion
    }
}
