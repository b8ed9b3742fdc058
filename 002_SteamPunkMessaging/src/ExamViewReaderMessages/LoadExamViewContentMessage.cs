/*
 * Message naming content to load; its constructor sets the inherited BusyText to a fixed string,
 * while ContentName stays null until set.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging.ExamViewReaderMessages
{
    public class LoadExamViewContentMessage : Message
    {
        #region Constructors

        public LoadExamViewContentMessage()
        {
            BusyText = "Loading ExamView Content";
        }

        #endregion

        #region Accessors

        public string ContentName { get; set; }

        #endregion
    }
}
