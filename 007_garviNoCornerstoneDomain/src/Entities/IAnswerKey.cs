using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// The answer types an answer key can use; LET_USER_CHOOSE_KEY_TYPE leaves the choice to the
    /// user.
    /// </summary>
    public enum AnswerFormat
    {
        NUMERIC,
        ALPHA,
        LET_USER_CHOOSE_KEY_TYPE,
        SMS_TEXT_MESSAGING,
        // The desktop's verbal short answer questions; no member above means the same.
        ShortAnswer,
        // Fraction answers, which the student tablets take; no member above means the same.
        Fractions
    }

    /// <summary>
    /// A named set of questions tied to a test file, which may also be linked to a plugin through
    /// ExternalId and PluginId.
    /// </summary>
    public interface IAnswerKey : IEntity
    {
        string Name { get; set; }
        string TestFilename { get; set; }
        string TestFilenameAsUri { get; }
        ISet<IQuestion> Questions { get; }
        /// <summary>
        /// QuestionCount has its own setter, so nothing here keeps it equal to the size of
        /// Questions.
        /// </summary>
        int QuestionCount { get; set; }
        bool HasTeachingSessionData { get; set; }
        /// <summary>
        /// Gets/sets the ID of this record on the media files plugin
        /// </summary>
        string ExternalId { get; set; }
        /// <summary>
        /// Gets/sets the ID of the plugin which is associated to this record
        /// </summary>
        Guid PluginId { get; set; }
        void AddQuestion(IQuestion questionToAdd);
        void RemoveQuestion(IQuestion questionToRemove);
        /// <summary>
        /// Looks up a question by its question number.
        /// </summary>
        IQuestion GetQuestion(Int32 questionNumber);
        IAnswerKey CreateCopy();
    }
}
