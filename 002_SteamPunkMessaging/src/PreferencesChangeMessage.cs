/*
 * Message carrying two preference flags.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class PreferencesChangeMessage : Message
    {
        #region Constructors

        /// <summary>
        /// Only UseStickerId is set, to true; ShowCorrectIncorrectOnHandset keeps the bool default,
        /// false.
        /// </summary>
        public PreferencesChangeMessage()
        {
            UseStickerId = true;
        }

        /// <summary>
        /// Sets both flags as given; the setters stay public, so they can still be changed after
        /// construction.
        /// </summary>
        public PreferencesChangeMessage(bool useStickerId, bool showCorrectIncorrectOnHandset)
        {
            UseStickerId = useStickerId;
            ShowCorrectIncorrectOnHandset = showCorrectIncorrectOnHandset;
        }

        #endregion

        #region Accessors

        public bool UseStickerId { get; set; }

        public bool ShowCorrectIncorrectOnHandset { get; set; }

        #endregion
    }
}
