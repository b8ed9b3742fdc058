/*
 * Message carrying one choice, ChangeContent, which stays false unless set; the explicit empty
 * constructor adds nothing beyond what the default one would do.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging.ExamViewReaderMessages
{
    public class ChangeContentDialogResultMessage : Message
    {
        #region Constructors

        public ChangeContentDialogResultMessage()
        {
        }

        #endregion

        #region Accessors

        public bool ChangeContent { get; set; }

        #endregion
    }
}
