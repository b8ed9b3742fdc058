/*
 * Message carrying a session code, a status string and an IsUseful flag, all plain properties with
 * no defaults.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class SessionCodeMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public string SessionCode { get; set; }

        public string Status { get; set; }

        public bool IsUseful { get; set; }

        #endregion
        
    }
}
