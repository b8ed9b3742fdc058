/*
 * Message carrying an SrsCapabilities value; nothing here creates or checks it, so it holds
 * whatever the sender assigns.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using Srs.Core;

#endregion

namespace SteamPunkMessaging
{
    public class SrsCapabilitiesChangedMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public SrsCapabilities Capabilities { get; set; }

        #endregion
    }
}
