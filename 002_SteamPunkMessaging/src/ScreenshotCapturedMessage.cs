/*
 * Message carrying a captured Bitmap; the property holds a reference, so every receiver shares the
 * same image object.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using System.Drawing;

#endregion

namespace SteamPunkMessaging
{
    public class ScreenshotCapturedMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public Bitmap Screenshot { get; set; }

        #endregion
    }
}
