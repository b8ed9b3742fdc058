/*
 * Defines a question: its text, scoring value, set of response choices, kind and type, ordering,
 * tagging and standards mapping. Correct answers change through methods that include or exclude a
 * response choice, while scoring and display text come from members without setters.
 */
using garviNo.Cornerstone.DomainLibrary;
using System.Collections.Generic;
using System.ComponentModel;
using System;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IQuestion : IEntity, ICornerstoneEntity, INotifyPropertyChanged
    {
        string Stem { get; set; }
        string Description { get; set; }
        int QuestionValue { get; set; }
        /// <summary>
        /// Being an ISet, it holds no duplicate choice under the element type's equality; each
        /// IResponseChoice has a Question property that points back here.
        /// </summary>
        ISet<IResponseChoice> ResponseChoices { get; set; }
        bool IsIncluded { get; set; }
        QuestionType QuestionType { get; set; }
        QuestionKind QuestionKind { get; set; }
        int Order { get; set; }
        string SnapshotImageFilename { get; set; }
        Guid TagId { get; set; }
        string Topic { get; set; }
        string Difficulty { get; set; }
        string LearningObjective { get; set; }
        string MultiMediaLink { get; set; }

        double CalcMaxPossibleScore();
        string MungeResponse(string rawResponse);
    
        AnswerFormat AnswerFormat { get; set; }

        string AnswerString { get; }
        bool HasCorrectAnswer { get; }
        string QuestionTypeDisplayString { get; }
        string QuestionNumberDisplayString { get; }
        string GetFixedChoiceLabel(ResponseFixedChoice fixedChoice);

        // Standards mapping
        Guid StandardId { get; set; }
        IStandard Standard { get; set; }
        string PartnerId { get; set; }

        /// <summary>
        /// AnswerString and HasCorrectAnswer have no setter, so this interface changes the correct
        /// answer through these methods rather than by assignment.
        /// </summary>
        void ClearCorrectAnswer();
        void RemoveAllResponseChoices();
        void IncludeInCorrectAnswer(IResponseChoice responseChoice);
        void ExcludeFromCorrectAnswer(IResponseChoice responseChoice);

        /// <summary>
        /// Returns a new IQuestion; IResponseChoice declares its own CreateCopy as well.
        /// </summary>
        IQuestion CreateCopy();
    }
}
