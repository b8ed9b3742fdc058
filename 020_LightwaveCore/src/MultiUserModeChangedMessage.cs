/*
 * Message sent through the Cornerstone messaging base to carry a MultiUserMode value. The
 * constructor sets nothing, so the sender must assign MultiUserMode.
 */
using garviNo.Cornerstone.Messaging;

namespace Lightwave.Core
{
    public class MultiUserModeChangedMessage : Message
    {
        #region --- Constructor ---

        public MultiUserModeChangedMessage()
        {
        }
        #endregion

        #region --- Properties ---
        public MultiUserMode MultiUserMode { get; set; }

        #endregion
    }
}
