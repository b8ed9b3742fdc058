/*
 * Message with no payload; only its type carries meaning.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;


#endregion

namespace SteamPunkMessaging
{
    public class ResumeVerbalQuestionMessage : Message
    {
        #region Constructors

        #endregion
    }
}
