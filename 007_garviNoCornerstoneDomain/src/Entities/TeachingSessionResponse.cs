/*
 * Base class for one student's response to one teaching-session question, shared by the
 * short-answer, true/false and yes/no response types. The Response setter stores the text and,
 * unless data entry is Off, announces IsCorrect and DisplayValue changes; after the session has
 * ended it also marks session aggregates stale, flags the student as having responses and has the
 * question update its answer list. IsCorrect checks question-level settings in a fixed order
 * before handing over to the subclass's IsResponseCorrect. A singleton Rules validator checks
 * numeric and short-answer responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Domain.Entities
{
	public abstract class TeachingSessionResponse : Entity, ITeachingSessionResponse
	{
		#region Members

		// Epsilon for error comparison
		protected const double ErrorEpsilon = 0.00001d;

		#endregion

		#region Constructors

		protected TeachingSessionResponse()
			: base()
		{
		}

		#endregion

		#region Properties

		private ITeachingSessionQuestion teachingSessionQuestion;
		public virtual ITeachingSessionQuestion TeachingSessionQuestion
		{
			get
			{
				return this.teachingSessionQuestion;
			}
			set
			{
				SetProperty("TeachingSessionQuestion", ref this.teachingSessionQuestion, value);
			}
		}

		private ITeachingSessionStudent teachingSessionStudent;
		public virtual ITeachingSessionStudent TeachingSessionStudent
		{
			get
			{
				return this.teachingSessionStudent;
			}
			set
			{
				SetProperty("TeachingSessionStudent", ref this.teachingSessionStudent, value);
			}
		}

		public virtual string ResponseType { get; set; }

		private string response;
		public virtual string Response
		{
			get
			{
				return this.response;
			}
			set
			{
				// Assigning the value already held does nothing at all, not even a notification.
				if (response != value)
				{
					// With data entry Off the value is only stored; no grading events, aggregate
					// invalidation or answer-list update happen.
					if (CurrentDataEntryMode == DataEntryMode.Off)
					{
						SetProperty("Response", ref this.response, value);
					}
					else
					{
						// The old value is kept so UpdateAnswers can see both the previous and the
						// new response.
						string oldRes = response;
						SetProperty("Response", ref this.response, value);

						HandlePropertyChanged("IsCorrect");
						HandlePropertyChanged("DisplayValue");

						// Every link in the question-to-session chain is null-checked; the
						// follow-up work runs only once the session has ended.
						if (this.TeachingSessionQuestion != null && this.TeachingSessionQuestion.TeachingSession != null
							&& this.TeachingSessionQuestion.TeachingSession.IsEnded)
						{
							if (this.TeachingSessionStudent != null)
							{
								// Aggregates are marked stale only when a student is attached; the
								// question's answer list is updated either way.
								this.TeachingSessionQuestion.TeachingSession.AreAggregatesCurrent = false;
								// Setting the response to null leaves HasAnyResponses as it was;
								// it is only ever set to true here.
								if (Response != null)
								{
									this.TeachingSessionStudent.HasAnyResponses = true;
								}

								this.TeachingSessionStudent.FireAllPropertiesChanged();
							}

							this.TeachingSessionQuestion.TeachingSession.FireAllPropertiesChanged();
							this.TeachingSessionQuestion.UpdateAnswers(oldRes, this);
						}
					}
				}
			}
		}

		public virtual bool IsCorrect
		{
			get
			{
				bool retValue;

				// Precedence: Omitted, then AllCorrect, then AllIncorrect; these win even when
				// Response is null.
				if (this.TeachingSessionQuestion.IsOmitted)
				{
					retValue = true;
				}
				else if (this.TeachingSessionQuestion.AllCorrect)
				{
					retValue = true;
				}
				else if (this.TeachingSessionQuestion.AllIncorrect)
				{
					retValue = false;
				}
				else
				{
					// Compares the lowercased response with each listed answer without trimming;
					// the first equal answer decides through its own IsCorrect, and a null or
					// unmatched response is incorrect.
					if (this.TeachingSessionQuestion.UseSpecifiedAnswer)
					{
						retValue = false;

						if (Response != null)
						{
							foreach (TeachingSessionQuestionAnswer answer in this.TeachingSessionQuestion.Answers)
							{
								if (Response.ToLower().Equals(answer.Answer.ToLower()))
								{
									retValue = answer.IsCorrect;
									break;
								}
							}
						}
					}
					else if (!this.TeachingSessionQuestion.Question.HasCorrectAnswer && Response != null)
					{
						// A question without a correct answer accepts any non-null response; a
						// null response falls through to IsResponseCorrect.
						retValue = true;
					}
					else
					{
						retValue = IsResponseCorrect();
					}
				}

				return retValue;
			}
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Null becomes empty, then the text is trimmed and lowercased, so "  Paris " becomes
		/// "paris".
		/// </summary>
		protected virtual string CleanString(string input)
		{
			string retVal = input;
			if (retVal == null)
			{
				retVal = string.Empty;
			}

			retVal = retVal.Trim().ToLower();
			return retVal;
		}

		protected override IEntityValidator GetEntityValidator()
		{
			return Rules.Instance;
		}

		#endregion

		#region Public methods

		public virtual void RefreshIsCorrect()
		{
			// Only the IsCorrect notification is raised; Response and all other state stay
			// unchanged.
			HandlePropertyChanged("IsCorrect");
		}

		#endregion

		#region Inner Classes

		#region Abstract Members

		public abstract string DisplayValue { get; }

		public abstract bool IncludedInResponse(ResponseFixedChoice fixedChoice);
		public abstract void IncludeInResponse(ResponseFixedChoice fixedChoice);
		public abstract void ExcludeFromResponse(ResponseFixedChoice fixedChoice);
		public abstract bool IsResponseCorrect();

		#endregion

		protected class Rules : EntityValidator
		{
			#region Constructors

			private Rules()
			{
				// This is a singleton, don't allow instantiation.
			}

			#endregion

			// This is the singleton instance of the validator.
			private static readonly Rules instance = new Rules();

			public static Rules Instance
			{
				get
				{
					return instance;
				}
			}

			#region Base Class Members

			public override Dictionary<string, IValidationRuleSet> GetPropertyRules()
			{
				Dictionary<string, IValidationRuleSet> rules = new Dictionary<string, IValidationRuleSet>();
				// Response carries three rules, and each one applies only to its own question
				// type, so a response to any other type passes them all.
				rules.Add(
					"Response",
					CreateValidationRuleSet<ITeachingSessionResponse>(
						NumericAnswerIsValid,
						NumericAnswerLength,
						ShortAnswerLength
					)
				);
				return rules;
			}

			#endregion

			#region Validation Rules

			public static IValidationRule<ITeachingSessionResponse> NumericAnswerIsValid
			{
				get
				{
					return new ValidationRule<ITeachingSessionResponse>(
							"NumericAnswerIsValid",
							DomainStrings.ErrorNumericInvalidCharacter,
							teachingSessionResponse =>
							{
								bool retVal = true;
								bool gradeFormat = false;

								if (teachingSessionResponse.TeachingSessionQuestion != null && teachingSessionResponse.TeachingSessionQuestion.Question != null && teachingSessionResponse.TeachingSessionQuestion.Question.QuestionType == QuestionType.Numeric)
								{
									// GradeFormat is taken from the first response choice; when it
									// is true the character check is skipped and the rule passes.
									gradeFormat = teachingSessionResponse.TeachingSessionQuestion.Question.ResponseChoices.ToList()[0].GradeFormat;

									if (!gradeFormat)
									{
										string answer = teachingSessionResponse.Response;
										// Null, empty or whitespace answers pass.
										if (!string.IsNullOrWhiteSpace(answer))
										{
											// Fails if any result returned by
											// ValidateNumericAnswer is Invalid.
											retVal = !Validator.ValidateNumericAnswer(answer, gradeFormat).Contains(Validator.NumericAnswerValidationResult.Invalid);
										}
									}

									// In Headless mode an invalid numeric answer aborts with an
									// exception instead of returning a failed rule.
									if (!retVal && Entity.CurrentDataEntryMode == DataEntryMode.Headless)
									{
										throw new ValidationException("Invalid answer for numeric question");
									}
								}

								return retVal;
							});
				}
			}

			public static IValidationRule<ITeachingSessionResponse> NumericAnswerLength
			{
				get
				{
					return new ValidationRule<ITeachingSessionResponse>(
							"NumericAnswerLength",
							DomainStrings.ErrorNumericLength,
							teachingSessionResponse =>
							{
								bool retVal = true;
								if (teachingSessionResponse.TeachingSessionQuestion != null && teachingSessionResponse.TeachingSessionQuestion.Question != null && teachingSessionResponse.TeachingSessionQuestion.Question.QuestionType == QuestionType.Numeric && teachingSessionResponse.Response != null)
								{
									// A numeric answer may be 0 to 12 characters long; a null
									// response passes.
									retVal = StandardValidationRules<ITeachingSessionResponse>.GetPropertyLengthRule("Response", "Numeric answer", 0, 12).IsSatisfiedBy(teachingSessionResponse);
								}

								return retVal;
							});
				}
			}

			public static IValidationRule<ITeachingSessionResponse> ShortAnswerLength
			{
				get
				{
					return new ValidationRule<ITeachingSessionResponse>(
							"ShortAnswerLength",
							DomainStrings.ErrorShortAnswerLength,
							teachingSessionResponse =>
							{
								bool retVal = true;
								if (teachingSessionResponse.TeachingSessionQuestion != null && teachingSessionResponse.TeachingSessionQuestion.Question != null && teachingSessionResponse.TeachingSessionQuestion.Question.QuestionType == QuestionType.ShortAnswer && teachingSessionResponse.Response != null)
								{
									// A short answer may be 0 to 70 characters long; a null
									// response passes.
									retVal = StandardValidationRules<ITeachingSessionResponse>.GetPropertyLengthRule("Response", "Short answer", 0, 70).IsSatisfiedBy(teachingSessionResponse);
								}

								return retVal;
							});
				}
			}

			#endregion
		}

		#endregion
	}
}
