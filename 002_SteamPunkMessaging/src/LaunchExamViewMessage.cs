/*
 * Message carrying the path of a test file to open, which is null until a sender sets it.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    public class LaunchExamViewMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public string TestFile { get; set; }

        #endregion
    }
}
