/*
 * Message carrying a language code string and a ForceUpdate flag; neither is checked or given a
 * default here.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class ChangeLanguageMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public string LanguageCode { get; set; }

        public bool ForceUpdate { get; set; }

        #endregion
    }
}
