/*
 * Message with no payload; receivers act on its type alone.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;


#endregion

namespace SteamPunkMessaging
{
    public class EndVerbalQuestionMessage : Message
    {
        #region Constructors

        #endregion
    }
}
