/*
 * Message carrying the new content name as a string; the empty constructor leaves it null until a
 * sender sets it.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging.ExamViewReaderMessages
{
    public class ShowChangeContentDialogMessage : Message
    {
        #region Constructors

        public ShowChangeContentDialogMessage()
        {
        }

        #endregion

        #region Accessors

        public string NewContentName { get; set; }

        #endregion
    }
}
