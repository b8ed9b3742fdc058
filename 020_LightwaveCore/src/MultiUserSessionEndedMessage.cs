/*
 * Message with no payload that reports the end of a multi-user session. Its type alone carries the
 * meaning.
 */
using garviNo.Cornerstone.Messaging;

namespace Lightwave.Core
{
    public class MultiUserSessionEndedMessage : Message
    {
        #region --- Constructor ---

        public MultiUserSessionEndedMessage()
        {
        }
        #endregion

    }
}
