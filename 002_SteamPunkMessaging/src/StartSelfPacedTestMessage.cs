/*
 * Message requesting a self-paced test: course and answer-key ids, a session name, timer settings,
 * a test type, a file path, a flag to ignore answer-key file errors, and a plugin id.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using System;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// Aliases share values: AppPaced is 0 like AnswerKey, and AppPacedPlugin and ExamPlugin are 2
    /// like Plugin.
    /// </summary>
    public enum SelfPacedTestType
    {
        AnswerKey,
        ExamView,
        Plugin,
        /// <summary>
        /// How students move through the test: the teacher leads, each student goes alone, or scrolls freely.
        /// </summary>
        Attended,
        Autonomous,
        Scroll,
        AppPaced = AnswerKey,
        AppPacedPlugin = Plugin,
        ExamPlugin = Plugin
    }

    public class StartSelfPacedTestMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public Guid SelectedCourseId { get; set; }

        public Guid SelectedAnswerKeyId { get; set; }

        public string SessionName { get; set; }

        public bool UseTimer { get; set; }

        public int TestTime { get; set; }

        public bool SendScoresAtTestEnd { get; set; }

        public SelfPacedTestType TestType { get; set; }

        public string ExamViewFilePath { get; set; }

        public bool IgnoreAnswerKeyTestFileError { get; set; }

        /// <summary>
        /// A string here, while the result message's CourseId is a Guid, so copying between them
        /// needs a conversion.
        /// </summary>
        public string CourseId { get; set; }

        public Guid PluginId { get; set; }
        #endregion
    }
}
