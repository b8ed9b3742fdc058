/*
 * Message carrying an image path; its constructor sets the inherited BusyText to a fixed string,
 * so each new instance has it.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class CopyTagMessage : Message
    {
        #region Constructors

        public CopyTagMessage()
        {
            BusyText = "Copying tag...";
        }

        #endregion

        #region Accessors

        public string ImagePath { get; set; }

        #endregion
    }
}
