/*
 * Protobuf contract message answering a start request with a success flag and a failure reason. It
 * also carries fields matching the request's timer, name, type, path, course and plugin settings,
 * plus a join code, question answer strings and a count of gradable questions.
 */
#region Using Directives

using garviNo.Cornerstone.Messaging;
using System;
using System.Collections.Generic;
using ProtoBuf;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// Aliases share values: ExamViewVersionTooOld is 0, AnswerKeyTestFileIsUnreadable is 2,
    /// PluginTestCannotBeImported is 3 and TMARunningForDifferentClass is 4, each equal to its
    /// partner.
    /// </summary>
    public enum StartSelfPacedFailure
    {
        UnsupportedExamViewVersion,
        GeneralFailure,
        CannotOpenAnswerKeyTestFile,
        PluginFailure,
        TMARunningWithDifferentClass,
        /// <summary>
        /// The ExamView test file could not be read.
        /// </summary>
        ExamViewFileIsUnreadable,
        ExamViewVersionTooOld = UnsupportedExamViewVersion,
        AnswerKeyTestFileIsUnreadable = CannotOpenAnswerKeyTestFile,
        PluginTestCannotBeImported = PluginFailure,
        TMARunningForDifferentClass = TMARunningWithDifferentClass
    }

    [ProtoContract]
    public class StartSelfPacedTestResultMessage : Message, IProtoBufSerialization
    {
        #region Constructors

        #endregion

        #region Accessors

        /// <summary>
        /// Tags 1 to 13 fix each field's place on the wire; renumbering them breaks reading data
        /// written earlier.
        /// </summary>
        [ProtoMember(1)]
        public bool Success { get; set; }

        /// <summary>
        /// Reads 0, UnsupportedExamViewVersion, when it was never set, so a successful result still
        /// shows that value; check Success before reading this.
        /// </summary>
        [ProtoMember(2)]
        public StartSelfPacedFailure FailureReason { get; set; }

        [ProtoMember(3)]
        public bool UseTimer { get; set; }

        [ProtoMember(4)]
        public int TestTime { get; set; }

        [ProtoMember(5)]
        public string SessionName { get; set; }

        [ProtoMember(6)]
        public bool SendScoresAtTestEnd { get; set; }

        [ProtoMember(7)]
        public SelfPacedTestType TestType { get; set; }

        [ProtoMember(8)]
        public string ExamViewFilePath { get; set; }

        [ProtoMember(9)]
        public Guid CourseId { get; set; }

        [ProtoMember(10)]
        public Guid PluginId { get; set; }

        [ProtoMember(11)]
        public string JoinCode { get; set; }

        [ProtoMember(12)]
        public List<string> QuestionAnswerStrings { get; set; }

        [ProtoMember(13)]
        public int TotalGradableQuestions { get; set; }

        #endregion
    }
}
