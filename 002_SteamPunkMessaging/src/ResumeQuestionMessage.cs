/*
 * Message with no payload; the type itself is the signal.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;


#endregion

namespace SteamPunkMessaging
{
    public class ResumeQuestionMessage : Message
    {
        #region Constructors

        #endregion
    }
}
