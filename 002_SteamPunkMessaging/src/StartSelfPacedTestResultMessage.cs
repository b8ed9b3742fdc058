#region Using Directives

using garviNo.Cornerstone.Messaging;
using System;
using System.Collections.Generic;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// Reasons a self-paced start may fail.
    /// </summary>
    public enum StartSelfPacedFailure
    {
        UnsupportedExamViewVersion,
        GeneralFailure,
        CannotOpenAnswerKeyTestFile,
        PluginFailure,
        TMARunningWithDifferentClass
    }

    /// <summary>
    /// Reply to a start request, echoing its settings plus the join code and answers.
    /// </summary>
    public class StartSelfPacedTestResultMessage : Message, IProtoBufSerialization
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool Success { get; set; }

        /// <summary>
        /// Read only when Success is false; its default is the first value.
        /// </summary>
        public StartSelfPacedFailure FailureReason { get; set; }

        public bool UseTimer { get; set; }

        public int TestTime { get; set; }

        public string SessionName { get; set; }

        public bool SendScoresAtTestEnd { get; set; }

        public SelfPacedTestType TestType { get; set; }

        public string ExamViewFilePath { get; set; }

        public Guid CourseId { get; set; }

        public Guid PluginId { get; set; }

        public string JoinCode { get; set; }

        /// <summary>
        /// May be null; senders fill it when answers exist.
        /// </summary>
        public List<string> QuestionAnswerStrings { get; set; }

        /// <summary>
        /// Count of questions that can be scored.
        /// </summary>
        public int TotalGradableQuestions { get; set; }

        #endregion
    }
}
