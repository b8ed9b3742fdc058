/*
 * Holds one answer option of an assessment question and keeps it in step with its owning Question.
 * Setting Stem, CreditValue or MarginOfError raises the question's all-properties-changed notice,
 * and for numeric or short-answer questions a Stem change also resets CreditValue.
 * ResponseIdentifier turns Order, the question's type and the question's answer format into a
 * label, and CorrectSequenceComparer orders choices by SequenceOrder. Validation rules for Stem
 * and MarginOfError come from one shared Rules instance, and each rule checks only choices whose
 * Question has the matching type, passing all others. CreateCopy builds a new choice through the
 * repository and copies the stored values but not the Question link.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Utility;
namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// Sorts choices in ascending SequenceOrder and ignores every other field; ties compare as
    /// equal, so their relative order depends on the sort algorithm. A new choice starts at -1, so
    /// choices at -1, 2 and 0 sort as -1, 0, 2, which puts unsequenced choices first.
    /// </summary>
    internal class CorrectSequenceComparer : IComparer<IResponseChoice>
    {
        public CorrectSequenceComparer()
        {

        }
        public int Compare(IResponseChoice x, IResponseChoice y)
        {
            return x.SequenceOrder.CompareTo(y.SequenceOrder);
        }
    }

    public class ResponseChoice : CornerstoneEntity, IResponseChoice
    {
        /// <summary>
        /// Cap applied in the Stem setter before storing: a 1200-character value keeps only its
        /// first 1000 characters. The tighter numeric (12) and short-answer (70) limits are
        /// enforced by the validation rules, not here, so a 71-to-1000-character stem is stored and
        /// then fails validation.
        /// </summary>
        const int STEM_FIELD_LENGTH = 1000;
        public ResponseChoice()
            : base()
        {
            // -1 marks a choice with no sequence position yet; it sorts ahead of every position of
            // 0 or higher.
            this.sequenceOrder = -1;
        }

        public override void InitializeNewInstance()
        {
            base.InitializeNewInstance();
            // A new choice starts at -1, the same value the Stem setter assigns for a blank
            // numeric or short-answer stem; ResponseIdentifier reports it as "incorrect" because
            // it is not above zero.
            this.CreditValue = -1;
        }

        #region IResponseChoice Members

        public virtual IQuestion Question
        {
            get;
            set;
        }

        string stem;
        public virtual string Stem
        {
            get
            {
                return stem;
            }
            set
            {
                string s = value;
                // Null passes through untouched, so Stem can be stored as null.
                if (s != null && s.Length > STEM_FIELD_LENGTH)
                {
                    s = s.Substring(0, STEM_FIELD_LENGTH);
                }
                // The value is stored before credit is derived and before the question is
                // notified, so listeners reached below already see the new Stem.
                this.SetProperty("Stem", ref stem, s);
                if (this.Question != null)
                {
                    // For numeric and short-answer questions, credit follows whether the stem has
                    // non-blank text: "42" gives CreditValue 1, while null, "" or "   " gives -1.
                    // For other question types CreditValue stays as it was.
                    if (this.Question.QuestionType == QuestionType.Numeric
                        || this.Question.QuestionType == QuestionType.ShortAnswer)
                    {
                        if (s != null && s.Trim().Length > 0)
                        {
                            this.CreditValue = 1;
                        }
                        else
                        {
                            this.CreditValue = -1;
                        }
                    }
                    // Notifies the whole question rather than one property; when CreditValue was
                    // reassigned above, its own setter has already sent this notice once for the
                    // same Stem change.
                    this.Question.FireAllPropertiesChanged();
                }
            }
        }

        double creditValue;
        public virtual double CreditValue
        {
            get
            {
                return creditValue;
            }
            set
            {
                // The value is stored first; with no Question attached, only this entity's own
                // change notice is raised.
                this.SetProperty("CreditValue", ref creditValue, value);
                if (this.Question != null)
                {
					this.Question.FireAllPropertiesChanged();
                }
            }
        }

        int order;
        /// <summary>
        /// ResponseIdentifier reads Order as zero-based: Order 0 becomes "a" or "1".
        /// </summary>
        public virtual int Order
        {
            get
            {
                return order;
            }
            set
            {
                this.SetProperty("Order", ref order, value);
            }
        }

        int sequenceOrder;
        /// <summary>
        /// Read by CorrectSequenceComparer; ResponseIdentifier uses Order instead.
        /// </summary>
        public virtual int SequenceOrder
        {
            get
            {
                return sequenceOrder;
            }
            set
            {
                this.SetProperty("SequenceOrder", ref sequenceOrder, value);
            }
        }

        /// <summary>
        /// For numeric questions, NumericMarginOfErrorLength checks the length of this value's
        /// string form.
        /// </summary>
        decimal marginOfError;
        public virtual decimal MarginOfError
        {
            get
            {
                return marginOfError;
            }
            set
            {
                this.SetProperty("MarginOfError", ref marginOfError, value);
                if (this.Question != null)
                {
                    this.Question.FireAllPropertiesChanged();
                }
            }
        }
        bool gradeFormat = false;
        /// <summary>
        /// Unlike Stem, CreditValue and MarginOfError, this setter does not notify the question;
        /// the value is passed to the numeric-answer validator and changes what that rule accepts.
        /// </summary>
        public virtual bool GradeFormat
        {
            get
            {
                return gradeFormat;
            }
            set
            {
                this.SetProperty("GradeFormat", ref gradeFormat, value);
            }
        }


        #endregion

        #region IResponseChoice Members

        virtual public string ResponseIdentifier
        {
            get
            {
                string result = string.Empty;
                // Every branch needs a Question; without one, the result is empty.
                if (this.Question != null &&
                       ((this.Question.QuestionType == QuestionType.MultipleChoice && this.Question.AnswerFormat == AnswerFormat.ALPHA)
                       || this.Question.QuestionType == QuestionType.MultipleSelect
                       || this.Question.QuestionType == QuestionType.Sequence
                       || this.Question.QuestionType == QuestionType.TrueFalse
                       || this.Question.QuestionType == QuestionType.YesNo))
                {
                    // Adding Order to 97, the code of 'a', gives a lowercase letter: Order 0 gives
                    // "a" and Order 2 gives "c". Letters cover only Order 0 to 25.
                    result = string.Empty + (char)(97 + this.Order);
                }
                else if (this.Question != null &&
                           (this.Question.QuestionType == QuestionType.MultipleChoice && this.Question.AnswerFormat == AnswerFormat.NUMERIC))
                {
                    // Numeric multiple-choice labels are one-based: Order 2 gives "3".
                    result = (this.Order + 1).ToString();
                }
                else if (this.Question != null && this.Question.QuestionType == QuestionType.ConstructedResponse)
                {
                    // Only a positive CreditValue counts: 0 and the default -1 both give
                    // "incorrect".
                    if (this.CreditValue > 0)
                    {
                        result = "correct";
                    }
                    else
                    {
                        result = "incorrect";
                    }
                }
                else
                {
                    result = string.Empty;
                }
                return result;
            }
        }

        #endregion

        #region ICopyableEntity Members

        public virtual IResponseChoice CreateCopy()
        {
            // The copy comes from the repository's Create rather than a constructor, so any setup
            // Create applies happens before the values below overwrite it.
            IResponseChoice copy = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Create();
            copy.Stem = this.Stem;
            // CreditValue is copied after Stem, so if the copy's Stem setter resets credit for a
            // numeric or short-answer question, the source's value still wins.
            copy.CreditValue = this.CreditValue;
            copy.Order = this.Order;
            copy.SequenceOrder = this.SequenceOrder;
            copy.MarginOfError = this.MarginOfError;
            copy.GradeFormat = this.GradeFormat;
            // The returned copy keeps whatever Question Create gave it; this method never assigns
            // one.
            return copy;
        }

        #endregion

        #region Validation
        /// <summary>
        /// Validation rule set for the entity. By subclassing EntityValidator
        /// the entire set of validation rules can be replaced if needed.
        /// </summary>
        /// <returns></returns>
        protected override IEntityValidator GetEntityValidator()
        {
            // Every choice returns the single Rules instance created once in its static field.
            return Rules.Instance;
        }
        /// <summary>
        /// The rule set for validation.
        /// </summary>
        protected class Rules : EntityValidator
        {
            /// <summary>
            /// The private constructor and the static readonly field keep exactly one instance,
            /// created when Rules is first used; 'new' hides the base Instance member.
            /// </summary>
            private Rules() { }
            static readonly Rules instance = new Rules();
            public static new Rules Instance { get { return instance; } }

            /// <summary>
            /// Identify the validation rules for each property here.
            /// </summary>
            /// <returns></returns>
            public override Dictionary<string, IValidationRuleSet> GetPropertyRules()
            {
                // Call CreateValidationRuleSet<ResponseChoice> to test each rule in 
                // a rule set. ***Even if a rule set contains only a single rule, you should
                // call CreateValidationRuleSet so that tests will test rule behavior within
                // a rule set.
                return new Dictionary<string, IValidationRuleSet>
                {
                    {"Stem", CreateValidationRuleSet<IResponseChoice>(NumericAnswerLength, NumericAnswerIsValid, ShortAnswerAnswerLength)},
                    {"MarginOfError", CreateValidationRuleSet<IResponseChoice>(NumericMarginOfErrorLength)},
                };
            }
            /// <summary>
            /// Each read of this property builds a new rule object.
            /// </summary>
            public static IValidationRule<IResponseChoice> NumericAnswerIsValid
            {
                get
                {
                    // Numeric stems must contain no character that the validator flags as Invalid,
                    // and GradeFormat changes which inputs are accepted. In Headless entry mode a
                    // failure throws right away instead of returning false.
                    return new ValidationRule<IResponseChoice>("NumericAnswerIsValid",
                        DomainStrings.ErrorNumericInvalidCharacter,
                        delegate(IResponseChoice responseChoice)
                        {
                            // Starts as passing, so a choice with no Question or with a
                            // non-numeric question is never rejected by this rule.
                            bool result = true;
                            if (responseChoice.Question != null
                                && responseChoice.Question.QuestionType == QuestionType.Numeric)
                            {
                                result = !Validator.ValidateNumericAnswer(
                                    responseChoice.Stem, responseChoice.GradeFormat).Contains(
                                    Validator.NumericAnswerValidationResult.Invalid);
                            }
                            if (!result &&
                                Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                            {
                                throw new ValidationException(DomainStrings.ErrorNumericInvalidCharacter);
                            }
                            return result;
                        });
                }
            }
            public static IValidationRule<IResponseChoice> NumericAnswerLength
            {
                get
                {
                    return new ValidationRule<IResponseChoice>("NumericAnswerLength",
                        DomainStrings.ErrorNumericLength,
                        delegate(IResponseChoice responseChoice)
                        {
                            bool result = true;
                            if (responseChoice.Question != null
                                && responseChoice.Question.QuestionType == QuestionType.Numeric)
                            {
                                // Delegates to the shared length rule: for a numeric question the
                                // stem may be 0 to 12 characters, so "123456789012" passes and a
                                // 13-character stem fails.
                                result = StandardValidationRules<IResponseChoice>.GetPropertyLengthRule("Stem", "Numeric answer", 0, 12).IsSatisfiedBy(responseChoice);
                            }
                            return result;
                        });
                }
            }
            public static IValidationRule<IResponseChoice> NumericMarginOfErrorLength
            {
                get
                {
                    return new ValidationRule<IResponseChoice>("NumericMarginOfErrorLength",
                        DomainStrings.ErrorNumericLength,
                        delegate(IResponseChoice responseChoice)
                        {
                            bool result = true;
                            if (responseChoice.Question != null
                                && responseChoice.Question.QuestionType == QuestionType.Numeric)
                            {
                                // The decimal is measured in its current-culture string form:
                                // 0.005 gives "0.005" (5 characters), 1.500 keeps its trailing
                                // zeros and gives 5, and 1234567890.12 gives 13 and fails.
                                String answer = responseChoice.MarginOfError.ToString();
                                result = (answer.Trim().Length <= 12);
                            }
                            return result;
                        });
                }
            }
            public static IValidationRule<IResponseChoice> ShortAnswerAnswerLength
            {
                get
                {
                    return new ValidationRule<IResponseChoice>("ShortAnswerAnswerLength",
                        DomainStrings.ErrorShortAnswerLength,
                        delegate(IResponseChoice responseChoice)
                        {
                            bool result = true;
                            if (responseChoice.Question != null
                                && responseChoice.Question.QuestionType == QuestionType.ShortAnswer)
                            {
                                // Short-answer stems may be 0 to 70 characters.
                                result = StandardValidationRules<IResponseChoice>.GetPropertyLengthRule("Stem", "Short answer", 0, 70).IsSatisfiedBy(responseChoice);
                            }
                            return result;
                        });
                }
            }
        }

        #endregion

    }
}
