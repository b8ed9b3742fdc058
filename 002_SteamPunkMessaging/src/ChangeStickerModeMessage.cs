/*
 * Internal message carrying sticker-mode settings that can only be set through its constructors,
 * since every setter is private.
 */
using garviNo.Cornerstone.Messaging;

namespace SteamPunkMessaging
{
    internal class ChangeStickerModeMessage : Message
    {
        #region Constructors

        /// <summary>
        /// Parameterless form: sticker mode off, no auto-assignment, and numbering starting at 1.
        /// </summary>
        public ChangeStickerModeMessage()
        {
            UseStickerMode = false;
            AutoAssignStickerIds = false;
            AutoAssignStart = 1;
        }

        /// <summary>
        /// Copies the arguments as given; autoStart is not range-checked, so 0 or a negative number
        /// passes through.
        /// </summary>
        public ChangeStickerModeMessage(bool useStickerMode, bool autoAssign, int autoStart)
        {
            UseStickerMode = useStickerMode;
            AutoAssignStickerIds = autoAssign;
            AutoAssignStart = autoStart;
        }

        #endregion

        #region Accessors

        public bool UseStickerMode { get; private set; }

        public bool AutoAssignStickerIds { get; private set; }

        public int AutoAssignStart { get; private set; }

        #endregion
    }
}
