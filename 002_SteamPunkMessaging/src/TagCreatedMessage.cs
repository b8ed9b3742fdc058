/*
 * Message carrying an error text and a tag image file name, both null until a sender sets them.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class TagCreatedMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public string ErrorText { get; set; }

        public string TagImageFilename { get; set; }

        #endregion
    }
}
