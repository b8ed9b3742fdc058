/*
 * Message reporting whether a launch succeeded, with an error string that is null unless a sender
 * fills it.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class LaunchExamViewResultMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool Success { get; set; }

        public string ErrorMessage { get; set; }

        #endregion
    }
}
