/*
 * Models one assessment question and its set of response choices, and keeps each choice's credit
 * value consistent with the question type. Static factory methods replace a question's choices
 * with the standard set for each type, optionally saving each one through the response choice
 * repository. SetCorrectAnswer then marks the credit, either by writing the single stored answer
 * or by decoding a bitmask over the choices. IncludeInCorrectAnswer and ExcludeFromCorrectAnswer
 * change one choice and rebalance credit across all credited choices; HasCorrectAnswer,
 * AnswerString and MungeResponse read that credit back. Setters go through SetProperty so change
 * notifications fire, and the linked standard is loaded lazily by id when not running on the
 * client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities {
	public class Question : CornerstoneEntity, IEntity, ICornerstoneEntity, IQuestion {
		/// <summary>
		/// Resolved once, when the type is first used, so the application container must already be
		/// able to supply an ILogManager at that point.
		/// </summary>
		private static garviNo.Cornerstone.Utility.ILog log =  ApplicationContainer.Instance.ResolveConcrete<garviNo.Cornerstone.Utility.ILogManager>().GetLogger(typeof (Question));
		/// <summary>
		/// These stems are used by the True/False and Yes/No factories, by GetFixedChoiceLabel, and
		/// by the exact, case-sensitive comparisons in GetCorrectAnswerString. Changing one changes
		/// all of those matches at once.
		/// </summary>
		private const string TRUE_RESPONSE_CHOICE_STEM = "True";
		private const string FALSE_RESPONSE_CHOICE_STEM = "False";
		private const string YES_RESPONSE_CHOICE_STEM = "Yes";
		private const string NO_RESPONSE_CHOICE_STEM = "No";
		/// <summary>
		/// Upper bound enforced by the Stem setter; longer text is cut rather than rejected.
		/// </summary>
		private const int STEM_FIELD_LENGTH = 1000;

		private string stem;
		private string description;
		private bool isIncluded = true;
		private AnswerFormat answerFormat = AnswerFormat.ALPHA;
		private Guid standardId;
		private IStandard standard;
		private int questionValue;

		public Question() {
			// Starts with an empty set, so members that enumerate ResponseChoices work on a new
			// question before any factory has run.
			this.ResponseChoices = new HashSet<IResponseChoice>();
		}

		/// <summary>
		/// Convert the response value into something that is viewable in the view, because
		/// when we tabulate the answers, the tabulation is base on the numeric value of the
		/// choice, but choices and answer are viewed as strings.
		/// </summary>
		/// <param name="rawResponse">Response directly from the database.</param>
		/// <returns>A string usable in the view.</returns>
		public virtual string MungeResponse(string rawResponse) {
			// Any value that matches no choice passes through unchanged, as does a null value or a
			// question that is not True/False.
			string mungedResponse = rawResponse;
			if (rawResponse != null && this.QuestionType == QuestionType.TrueFalse) {
				// The match ignores case and outer whitespace. For example, " TRUE " matches a
				// choice whose stem is "True".
				string rawResponseClean = rawResponse.ToLower().Trim();
				foreach (IResponseChoice c in this.ResponseChoices) {
					if (c.Stem != null && rawResponseClean == c.Stem.ToLower().Trim()) {
						// Only the choice's Order decides the letter. The True/False factory puts
						// "True" at Order 0, so it maps to "T"; any other order maps to "F".
						mungedResponse = (c.Order == 0 ? "T" : "F");
						break;
					}
				}
			}
			return mungedResponse;
		}

		public virtual string Stem {
			get {
				return this.stem;
			}
			set {
				string newStem = value;
				// A value of 1200 characters is stored as its first 1000. A null value is stored
				// as null.
				if( newStem != null && newStem.Length > STEM_FIELD_LENGTH) {
					newStem = value.Substring(0, STEM_FIELD_LENGTH);
				}
				// SetProperty receives the possibly shortened value, so listeners see what is
				// actually stored.
				this.SetProperty("Stem",  ref this.stem, newStem);
			}
		}

		public virtual String PartnerId {
			get;
			set;
		}

		public virtual string Description {
			get {
				return this.description;
			}
			set {
				this.SetProperty( "Description", ref this.description, value );
			}
		}

		public virtual int QuestionValue {
			get {
				return this.questionValue;
			}
			set {
				this.SetProperty("QuestionValue", ref this.questionValue, value);
			}
		}

		public virtual AnswerFormat AnswerFormat {
			get {
				return this.answerFormat;
			}
			set {
				// The choice rewrite runs only on a real change. Assigning the same format again
				// leaves the choices untouched.
				if( this.answerFormat != value) {
					this.SetProperty("AnswerFormat",  ref this.answerFormat, value);
					// For multiple choice, every choice's stem is rebuilt from its upper-cased
					// ResponseIdentifier, and all of its properties are re-announced so bound
					// views refresh.
					if( this.QuestionType == QuestionType.MultipleChoice) {
						foreach(IResponseChoice c in this.ResponseChoices) {
							c.Stem = c.ResponseIdentifier.ToUpper();
							c.FireAllPropertiesChanged();
						}
					}
				}
			}
		}

		public virtual ISet<IResponseChoice> ResponseChoices {
			get;
			set;
        }

        public virtual QuestionType QuestionType
        {
            get;
            set;
        }

		public virtual QuestionKind QuestionKind
		{ 
			get;
			set;
		}

		public virtual int Order
		{
			get;
			set;
		}

		public virtual bool IsIncluded {
			get {
				return this.isIncluded;
			}
			set {
				this.SetProperty( "IsIncluded", ref this.isIncluded, value);
			}
		}

		public virtual String SnapshotImageFilename
		{
			get;
			set;
		}

		public virtual Guid TagId
		{
			get;
			set;
		}

		public virtual String Topic
		{
			get;
			set;
		}

		public virtual String Difficulty
		{
			get;
			set;
		}

		public virtual String LearningObjective
		{
			get;
			set;
		}

		public virtual String MultiMediaLink
		{
			get;
			set;
		}

		public virtual string AnswerString {
			get {
				string correctAnswerString = "";
				// Returns an empty string when no choice carries positive credit, so
				// GetCorrectAnswerString only runs once something is marked correct.
				if( this.HasCorrectAnswer) {
					correctAnswerString = this.GetCorrectAnswerString();
				}
				return correctAnswerString;
			}
		}

		public virtual bool HasCorrectAnswer
		{
			get {
				// True as soon as any choice has credit above zero. A choice at 0, such as the
				// constructed-response "Incorrect" choice, does not count, and neither does a
				// choice at -1.
				bool result = false;
				foreach( IResponseChoice c in this.ResponseChoices) {
					if (c.CreditValue > 0) {
						result = true;
						break;
					}
				}
				return result;
			}
        }

		public virtual string QuestionTypeDisplayString
		{
            // Delegates to the static method, using the current number of choices. This is what
            // tells a 4-choice question apart from a 5-choice one.
            get { return GetQuestionTypeDisplayString( this.QuestionType, this.AnswerFormat, this.ResponseChoices.Count ); }
		}

		public virtual string QuestionNumberDisplayString {
			// For example, an Order of 3 gives "Q3".
			get { return string.Format( "Q{0}", this.Order ); }
		}

		public virtual Guid StandardId {
			get {
				return this.standardId;
			}
			set {
				// When the id changes, the cached standard object is dropped, so the Standard
				// getter reloads the matching one on its next read.
				if(this.standardId != value) {
					this.standard = null;
				}
				SetProperty( "StandardId", ref this.standardId, value);
			}
		}

		public virtual IStandard Standard {
			get {
				// The lazy load runs only outside the client and only for a non-empty id. On the
				// client this getter returns whatever object was assigned, which may be null.
				if (this.standard == null && !ApplicationContainer.Instance.IsClient && StandardId != Guid.Empty) {
					this.standard = ApplicationContainer.Instance.ResolveConcrete<IStandardRepository>().GetById( this.StandardId );
				}
				return this.standard;
			}
			set {
				// Setting the object also pushes its id, or Guid.Empty for null, through the
				// StandardId setter. If that id differs from the previous one, that setter clears
				// the cached object again, and the getter then reloads it by id.
				SetProperty( "Standard", ref this.standard, value );
				if (value != null) {
					this.StandardId = value.Id;
				} else {
					this.StandardId = Guid.Empty;
				}
			}
		}

		/// <summary>
		/// Get the answer choice label for the specified fixed choice, 
		/// based on this question's settings.
		/// </summary>
		public virtual string GetFixedChoiceLabel( ResponseFixedChoice fixedChoice ) {
			// Any combination not matched below, such as a multiple-choice slot passed to a
			// True/False question, returns an empty string.
			string label = string.Empty;
            switch (this.QuestionType)
            {
                case QuestionType.MultipleChoice:
					switch (fixedChoice) {
						case ResponseFixedChoice.MultipleChoiceA:
							// In numeric format, slots A to F are labelled 1 to 6; otherwise they
							// are labelled with the letters themselves.
							label = this.AnswerFormat == AnswerFormat.NUMERIC ? "1" : "A";
							break;
						case ResponseFixedChoice.MultipleChoiceB:
							label = this.AnswerFormat == AnswerFormat.NUMERIC ? "2" : "B";
							break;
						case ResponseFixedChoice.MultipleChoiceC:
							label = this.AnswerFormat == AnswerFormat.NUMERIC ? "3" : "C";
							break;
						case ResponseFixedChoice.MultipleChoiceD:
							label = this.AnswerFormat == AnswerFormat.NUMERIC ? "4" : "D";
							break;
						case ResponseFixedChoice.MultipleChoiceE:
							label = this.AnswerFormat == AnswerFormat.NUMERIC ? "5" : "E";
							break;
						case ResponseFixedChoice.MultipleChoiceF:
							label = this.AnswerFormat == AnswerFormat.NUMERIC ? "6" : "F";
							break;
					}
                    break;
                case QuestionType.TrueFalse:
                    switch (fixedChoice)
                    {
                        case ResponseFixedChoice.True:
							label = TRUE_RESPONSE_CHOICE_STEM;
                            break;
						case ResponseFixedChoice.False:
							label = FALSE_RESPONSE_CHOICE_STEM;
                            break;
                    }
                    break;
                case QuestionType.YesNo:
                    switch (fixedChoice)
                    {
						case ResponseFixedChoice.Yes:
							label = YES_RESPONSE_CHOICE_STEM;
                            break;
						case ResponseFixedChoice.False:
							label = NO_RESPONSE_CHOICE_STEM;
                            break;
                    }
                    break;
				case QuestionType.ConstructedResponse:
					switch( fixedChoice ) {
						case ResponseFixedChoice.Correct:
							label = "Correct";
							break;
						case ResponseFixedChoice.Incorrect:
							label = "Incorrect";
							break;
					}
					break;
			}
			return label;
		}

		/// <summary>
		/// Clear the current correct answer by setting the credit value of
		/// all response choices to -1.
		/// 
		/// Additionally, clear the values of the answer for Numeric and
		/// Short Answer question types.
		/// </summary>
		public virtual void ClearCorrectAnswer() {
			// Do not set question.HasCorrectAnswer because it does NOT update the property change.
			// Since this is a calculated property, we must call the notify method after the
			// correct answer has been cleared.
			foreach (IResponseChoice c in this.ResponseChoices) {
				// A credit of -1 marks a choice as not part of the answer. Both HasCorrectAnswer
				// and CalcCreditValuePerChoice ignore any value that is not above zero.
				c.CreditValue = -1;
                if (this.QuestionType == QuestionType.Numeric || this.QuestionType == QuestionType.ShortAnswer)
                {
					// Numeric and short-answer questions store the answer itself in the choice, so
					// the stored value and its tolerance are wiped along with the credit.
					c.MarginOfError = 0;
					c.Stem = string.Empty;
				}
			}
			this.HandlePropertyChanged( "HasCorrectAnswer" );
		}

		/// <param name="responseChoice">The choice to set as the credit value of 1.
		/// If the question type is True/False or Yes/No, then all other choices not
		/// equal to the specified responseChoice will be set to -1.
		/// </param>
		public virtual void IncludeInCorrectAnswer( IResponseChoice responseChoice ) {
			// Since for True/False and Yes/No questions you can only have one choice
			// checked, make sure that when this method is called, all of the unchecked
			// answers are explicitly set at -1.
			if( this.QuestionType == QuestionType.TrueFalse
					|| this.QuestionType == QuestionType.YesNo ) {
				// Every exclusion recalculates credit, so by the time the chosen choice is set,
				// the others are all at -1.
				foreach (IResponseChoice c in this.ResponseChoices) {
					if( c != responseChoice ) {
						this.ExcludeFromCorrectAnswer( c );
					}
				}
			}
			// Setting the raw value 1 and then recalculating divides credit evenly. If one choice
			// already holds 1.0, including a second gives both 0.5; including a third after that
			// gives each of the three 1/3.
			responseChoice.CreditValue = 1;
			this.CalcCreditValuePerChoice();
		}

		public virtual void ExcludeFromCorrectAnswer( IResponseChoice responseChoice ) {
			// Recalculating after the change spreads the freed share over the choices that remain
			// credited. For example, excluding one of three choices at 1/3 leaves the other two at
			// 0.5 each.
			responseChoice.CreditValue = -1;
			this.CalcCreditValuePerChoice();
		}

		/// <summary>
		/// Calculate the correct value of each response according to the 
		/// question and correct answer settings.
		/// 
		/// As choices are selected (or unselected), the credit given for
		/// each choice needs to be recalculated.  Since each choice 
		/// is either partially correct, or incorrect, we need to evenly
		/// balance the credit assigned to each choice.  Therefore, the
		/// The credit assigned to each choice is 1/ #checked.
		/// </summary>
		private void CalcCreditValuePerChoice() {
			// Only choices with positive credit share the total. Choices at 0 or -1 keep their
			// values, and if none are positive nothing changes, so there is no division by zero.
			List<IResponseChoice> responseChoices = new List<IResponseChoice>();
			foreach( IResponseChoice c in this.ResponseChoices ) {
				if( c.CreditValue > 0 ) {
					responseChoices.Add( c );
				}
			}
			foreach( IResponseChoice c in responseChoices ) {
				// The cast to double keeps the division fractional; integer 1 / 2 would give 0.
				c.CreditValue = 1 / (double) ( responseChoices.Count );
			}
		}

		public virtual void RemoveAllResponseChoices() {
			if (this.ResponseChoices != null) {
				// Each choice's back-reference to this question is cleared before it leaves the
				// set. The loop keeps removing the first element until the set is empty.
				while (this.ResponseChoices.Count > 0) {
					this.ResponseChoices.ElementAt( 0 ).Question = null;
					this.ResponseChoices.Remove( this.ResponseChoices.ElementAt( 0 ) );
				}
			}
		}

		public virtual IQuestion CreateCopy() {
			// The new question comes from the repository rather than the constructor. PartnerId,
			// QuestionValue, SnapshotImageFilename and TagId are not assigned here, so they keep
			// the new instance's defaults.
			IQuestion copy = ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Create();
			copy.Stem = this.Stem;
			copy.Description = this.Description;
			copy.IsIncluded = this.IsIncluded;
			copy.QuestionType = this.QuestionType;
			copy.Order = this.Order;
			copy.AnswerFormat = this.AnswerFormat;
			// The standard is copied before its id: assigning it resets the id from the standard
			// object, or to empty when that object is null (not loaded on the client).
			copy.Standard = this.Standard;
			copy.StandardId = this.StandardId;
			copy.QuestionKind = QuestionKind;
			copy.Topic = Topic;
			copy.Difficulty = Difficulty;
			copy.LearningObjective = LearningObjective;
			copy.MultiMediaLink = MultiMediaLink;

			foreach (IResponseChoice originalResponseChoice in this.ResponseChoices) {
				// Each choice is copied and re-pointed at the copy, so the two questions share no
				// response choice objects.
				IResponseChoice copyResponseChoice = originalResponseChoice.CreateCopy();
				copyResponseChoice.Question = copy;
				copy.ResponseChoices.Add(copyResponseChoice);
			}
			return copy;
		}

		public static string GetQuestionTypeDisplayString( QuestionType questionType, AnswerFormat answerFormat, int numChoices ) {
			string questionTypeString = string.Empty;
			switch( questionType ) {
				case QuestionType.Numeric:
					questionTypeString = DomainStrings.QuestionEntityNumericQuestionTypeDisplayString;
					break;
				case QuestionType.TrueFalse:
					questionTypeString = DomainStrings.QuestionEntityTrueFalseQuestionTypeDisplayString;
					break;
				case QuestionType.YesNo:
					questionTypeString = DomainStrings.QuestionEntityYesNoQuestionTypeDisplayString;
					break;
				case QuestionType.ShortAnswer:
					questionTypeString = DomainStrings.ShortAnswerQuestionTypeDisplayName;
					break;
				case QuestionType.MultipleChoice:
					// A multiple-choice question whose format is neither ALPHA nor NUMERIC gets an
					// empty string. A choice count outside 2 to 6 falls back to a generic label.
					switch( answerFormat ) {
						case AnswerFormat.ALPHA:
							if( numChoices == 2 ) {
								questionTypeString = DomainStrings.QuestionEntityMultipleChoiceAlpha2QuestionTypeDisplayString;
							} else if( numChoices == 3 ) {
								questionTypeString = DomainStrings.QuestionEntityMultipleChoiceAlpha3QuestionTypeDisplayString;
							} else if( numChoices == 4 ) {
								questionTypeString = DomainStrings.QuestionEntityMultipleChoiceAlpha4QuestionTypeDisplayString;
							} else if( numChoices == 5 ) {
								questionTypeString = DomainStrings.QuestionEntityMultipleChoiceAlpha5QuestionTypeDisplayString;
							} else if( numChoices == 6 ) {
								questionTypeString = DomainStrings.QuestionEntityMultipleChoiceAlpha6QuestionTypeDisplayString;
							} else {
								questionTypeString = "Multiple Choice";
							}
							break;
						case AnswerFormat.NUMERIC:
							if( numChoices == 2 ) {
								questionTypeString = DomainStrings.QuestionEntityMultipleChoiceNumeric2QuestionTypeDisplayString;
							} else if( numChoices == 3 ) {
								questionTypeString = DomainStrings.QuestionEntityMultipleChoiceNumeric3QuestionTypeDisplayString;
							} else if( numChoices == 4 ) {
								questionTypeString = DomainStrings.QuestionEntityMultipleChoiceNumeric4QuestionTypeDisplayString;
							} else if( numChoices == 5 ) {
								questionTypeString = DomainStrings.QuestionEntityMultipleChoiceNumeric5QuestionTypeDisplayString;
							} else if( numChoices == 6 ) {
								questionTypeString = DomainStrings.QuestionEntityMultipleChoiceNumeric6QuestionTypeDisplayString;
							} else {
								questionTypeString = "Multiple Choice";
							}
							break;
					}
					break;
				case QuestionType.Unsupported:
					questionTypeString = "Unsupported";
					break;
				case QuestionType.ConstructedResponse:
					questionTypeString = DomainStrings.ConstructedResponseQuestionTypeDisplayName;
					break;
				// Reached for any question type not listed above.
				default:
					questionTypeString = "Unknown";
					break;
			}
			return questionTypeString;
		}

		/// <summary>
		/// Return the maxium score available from this object.  If the
		/// question is excluded, then the maximum will be zero.  Otherwise,
		/// it will be 1.
		/// </summary>
		public virtual double CalcMaxPossibleScore() {
			double result = 0;
			if( this.IsIncluded ) {
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Clean the string, handling if input is null, trim any white power characters
		/// from the front of back of the string, and make it all lower case so that
		/// string comparisons will work even if the user doesn't enter data exactly
		/// as the response choices/credit values are set up in the system.
		/// </summary>
		/// <param name="input">A string value to clean.</param>
		/// <returns>The cleaned up string result.</returns>
		private string CleanString(string input) {
			string output = input;
			if(output == null) {
				output = string.Empty;
			}
			output = output.Trim().ToLower();
			return output;
		}

		/// <summary>
		/// Every branch returns an empty string when nothing is credited. The branches read credit
		/// differently: True/False, Yes/No and multiple choice test for more than zero, while
		/// numeric and short answer look for a value of exactly 1.
		/// </summary>
		private string GetCorrectAnswerString() {
			IResponseChoice responseChoice = null;
			string answerString = string.Empty;

			switch( this.QuestionType ) {
				case QuestionType.TrueFalse:
					foreach( IResponseChoice c in this.ResponseChoices.OrderBy(c => c.Order) ) {
						if( c.CreditValue > 0 ) {
							// The first credited choice by Order decides the result. Only a stem
							// of exactly "True" gives the true text; any other stem gives the
							// false text.
							if( c.Stem == TRUE_RESPONSE_CHOICE_STEM ) {
								answerString = DomainStrings.QuestionEntityTrueFalseQuestionTrueDisplayString;
							} else {
								answerString = DomainStrings.QuestionEntityTrueFalseQuestionFalseDisplayString;
							}
							break;
						}
					}
					break;
				case QuestionType.YesNo:
					foreach( IResponseChoice c in this.ResponseChoices.OrderBy( c => c.Order ) ) {
						if( c.CreditValue > 0 ) {
							if( c.Stem == YES_RESPONSE_CHOICE_STEM ) {
								answerString = DomainStrings.QuestionEntityYesNoQuestionYesDisplayString;
							} else {
								answerString = DomainStrings.QuestionEntityYesNoQuestionNoDisplayString;
							}
							break;
						}
					}
					break;
				case QuestionType.MultipleChoice:
					foreach( IResponseChoice c in this.ResponseChoices.OrderBy( c => c.Order ) ) {
						if( c.CreditValue > 0 ) {
							// Credited stems are joined in Order with no separator. For example,
							// choices A and C credited gives "AC".
							answerString += c.Stem;
						}
					}
					break;
				case QuestionType.ConstructedResponse:
					answerString = "";
					break;
				case QuestionType.Numeric:
					decimal marginOfError = 0;
					decimal cleanResponseAnswer = 0;
					// A single credited choice ends at exactly 1 after the recalculation (1 / 1),
					// and the numeric factory sets 1 directly, so the equality test finds it.
					responseChoice = this.ResponseChoices.Where( c => c.CreditValue == 1 ).FirstOrDefault();
					if( responseChoice != null ) {
						// In grade format the stored text is shown as is. Otherwise it is parsed
						// with the current culture, and a stem that fails to parse is shown as 0.
						if( responseChoice.GradeFormat) {
							answerString = responseChoice.Stem;
						} else {
							decimal.TryParse( this.CleanString(responseChoice.Stem), out cleanResponseAnswer );
							answerString = cleanResponseAnswer.ToString();
						}
						marginOfError = responseChoice.MarginOfError;
					}
					if( marginOfError != 0 ) {
						// For example, an answer of 12.5 with a margin of 0.5 gives "12.5 +/-
						// 0.5". A margin of zero adds no suffix.
						answerString = answerString + " +/- " + marginOfError;
					}
					break;
				case QuestionType.ShortAnswer:
					responseChoice = this.ResponseChoices.Where( c => c.CreditValue == 1 ).FirstOrDefault();
					if( responseChoice != null ) {
						answerString = responseChoice.Stem;
					}
					break;
				default:
					// Any type not handled above is only logged at debug level and yields an empty
					// string.
					log.Debug( "Unhandled question type of " + this.QuestionType + " used during determination of Correct Answer" );
					break;
			}
			return answerString;
		}

		public static void CreateMultipleChoiceResponseChoices( IQuestion question, int numChoices ) {
			// Convenience overload that builds the choices without saving them.
			Question.CreateMultipleChoiceResponseChoices( question, numChoices, false );
		}

		public static void CreateMultipleChoiceResponseChoices( IQuestion question, int numChoices, bool saveChoices ) {
			// Every factory clears the existing choices first, so calling one replaces the set
			// rather than adding to it.
			question.RemoveAllResponseChoices();
			for( int i = 0; i < numChoices; i++ ) {
				IResponseChoice responseChoice = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Create();
				responseChoice.Question = question;
				responseChoice.Order = i;
				// Choices start with no credit (-1), so a new multiple-choice question has no
				// correct answer until SetCorrectAnswer or IncludeInCorrectAnswer marks one.
				responseChoice.Stem = responseChoice.ResponseIdentifier.ToUpper();
				responseChoice.CreditValue = -1;
				question.ResponseChoices.Add( responseChoice );
				if( saveChoices ) {
					// When saving is requested, each choice is saved right after it is added, one
					// repository call per choice.
					ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Save( responseChoice );
				}
			}
			// Announces all properties at the end, so calculated ones such as HasCorrectAnswer and
			// QuestionTypeDisplayString refresh after the set is complete.
			question.FireAllPropertiesChanged();
		}

		public static void CreateConstructedResponseResponseChoices( IQuestion question ) {
			Question.CreateConstructedResponseResponseChoices( question, false );
		}

		public static void CreateConstructedResponseResponseChoices( IQuestion question, bool saveChoices ) {
			question.RemoveAllResponseChoices();
			IResponseChoice responseChoice = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Create();
			responseChoice.Question = question;
			responseChoice.Stem = "Correct";
			responseChoice.Order = 0;
			// "Correct" carries full credit and "Incorrect" carries 0. Zero is neither credited
			// nor excluded, so CalcCreditValuePerChoice never rebalances it.
			responseChoice.CreditValue = 1;
			question.ResponseChoices.Add( responseChoice );
			if( saveChoices ) {
				ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Save( responseChoice );
			}

			responseChoice = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Create();
			responseChoice.Question = question;
			responseChoice.Stem = "Incorrect";
			responseChoice.Order = 1;
            responseChoice.CreditValue = 0;
			question.ResponseChoices.Add( responseChoice );
			if( saveChoices ) {
				ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Save( responseChoice );
			}
			question.FireAllPropertiesChanged();
		}

		public static void CreateTrueFalseResponseChoices( IQuestion question ) {
			Question.CreateTrueFalseResponseChoices( question, false );
		}

		public static void CreateTrueFalseResponseChoices( IQuestion question, bool saveChoices ) {
			question.RemoveAllResponseChoices();
			IResponseChoice responseChoice = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Create();
			responseChoice.Question = question;
			// "True" is placed at Order 0 and "False" at Order 1. MungeResponse depends on this to
			// map a response to "T" or "F". No credit is assigned here.
			responseChoice.Stem = TRUE_RESPONSE_CHOICE_STEM;
			responseChoice.Order = 0;
			question.ResponseChoices.Add( responseChoice );
			if( saveChoices ) {
				ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Save( responseChoice );
			}

			responseChoice = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Create();
			responseChoice.Question = question;
			responseChoice.Stem = FALSE_RESPONSE_CHOICE_STEM;
			responseChoice.Order = 1;
			question.ResponseChoices.Add(responseChoice);
            if (saveChoices) {
                ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Save(responseChoice);
            }
			question.FireAllPropertiesChanged();
		}

		public static void CreateYesNoResponseChoices( IQuestion question ) {
			Question.CreateYesNoResponseChoices( question, false );
		}

		public static void CreateYesNoResponseChoices( IQuestion question, bool saveChoices ) {
			question.RemoveAllResponseChoices();
			IResponseChoice responseChoice = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Create();
			responseChoice.Question = question;
			responseChoice.Stem = YES_RESPONSE_CHOICE_STEM;
			responseChoice.Order = 0;
			question.ResponseChoices.Add(responseChoice);
            if (saveChoices) {
                ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Save(responseChoice);
            }

			responseChoice = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Create();
			responseChoice.Question = question;
			responseChoice.Stem = NO_RESPONSE_CHOICE_STEM;
			responseChoice.Order = 1;
			question.ResponseChoices.Add(responseChoice);
			if( saveChoices ) {
				ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Save( responseChoice );
			}
			question.FireAllPropertiesChanged();
		}

		public static void CreateNumericResponseChoice( IQuestion question, string answer, decimal marginOfError, bool gradeFormat ) {
			Question.CreateNumericResponseChoice( question, answer, marginOfError, gradeFormat, false );
		}

		public static void CreateNumericResponseChoice( IQuestion question, string answer, decimal marginOfError, bool gradeFormat, bool saveChoices ) {
			question.RemoveAllResponseChoices();
			IResponseChoice responseChoice = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Create();
			responseChoice.Question = question;
			responseChoice.Stem = answer;
			responseChoice.MarginOfError = marginOfError;
			responseChoice.GradeFormat = gradeFormat;
			responseChoice.Order = 0;
			// Credit is 1 only when an answer is supplied; a null or empty answer leaves the
			// question with no correct answer.
			if( !string.IsNullOrEmpty( responseChoice.Stem ) ) {
				responseChoice.CreditValue = 1;
			} else {
				responseChoice.CreditValue = -1;
			}
			question.ResponseChoices.Add( responseChoice );
			if( saveChoices ) {
				ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Save( responseChoice );
			}
			question.FireAllPropertiesChanged();
		}

		public static void CreateShortAnswerResponseChoice( IQuestion question, string answer, bool saveChoices ) {
			question.RemoveAllResponseChoices();
			IResponseChoice responseChoice = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Create();
			responseChoice.Question = question;
			responseChoice.Stem = answer;
			responseChoice.Order = 0;
			if( !string.IsNullOrEmpty( responseChoice.Stem ) ) {
				responseChoice.CreditValue = 1;
			} else {
				responseChoice.CreditValue = -1;
			}
			question.ResponseChoices.Add( responseChoice );
			if( saveChoices ) {
				ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Save( responseChoice );
			}
			question.FireAllPropertiesChanged();
		}

		/// <summary>
		/// Set the correct answer to the correct type of answer based on the question's type.
		/// </summary>
		public static bool SetCorrectAnswer( IQuestion persistentQuestion, string answer, decimal marginOfError, bool gradeFormat ) {
			bool result = false;
			if( persistentQuestion != null && persistentQuestion.ResponseChoices != null ) {
				if( persistentQuestion.QuestionType == QuestionType.Numeric 
							|| persistentQuestion.QuestionType == QuestionType.ShortAnswer ) {
					// Numeric and short-answer questions keep their answer in the first choice of
					// the set. That choice is updated in place and its credit is left unchanged;
					// without any choice the method returns false.
					IResponseChoice responseChoice = persistentQuestion.ResponseChoices.FirstOrDefault();
					if( responseChoice != null ) {
						responseChoice.Stem = answer;
						responseChoice.MarginOfError = marginOfError;
						responseChoice.GradeFormat = gradeFormat;
						result = true;
					}
				} else {
					byte choices = 0;
					// For the other types, the answer is a bitmask held in one byte, covering 0 to
					// 255. An empty answer means no bits, so every choice is excluded. Text that
					// does not parse as a byte, such as "256" or "A", returns false and changes
					// nothing.
					if( string.IsNullOrEmpty(answer) || byte.TryParse( answer, out choices ) ) {
						List<IResponseChoice> responseChoiceList = persistentQuestion.ResponseChoices.ToList();
						for( int i = 0; i < responseChoiceList.Count; i++ ) {
							// Because << binds tighter than &, this tests bit i. For example, "5"
							// (binary 101) includes the choices at positions 0 and 2 of the
							// enumerated set and excludes the rest, leaving the two included
							// choices at 0.5 credit each.
							int mask = choices & 1 << i;
							if( mask != 0 ) {
								persistentQuestion.IncludeInCorrectAnswer( responseChoiceList[i] );
							} else {
								persistentQuestion.ExcludeFromCorrectAnswer( responseChoiceList[i] );
							}
						}
						result = true;
					}
				}
			}
			return result;
		}

		override protected IEntityValidator GetEntityValidator() {
			return Rules.Instance;
		}

		/// <summary>
		/// A single shared, stateless validator for all questions, reached through
		/// GetEntityValidator.
		/// </summary>
		protected class Rules : EntityValidator {
			private Rules() { }
			private static readonly Rules instance = new Rules();

			public static Rules Instance {
				get { return instance; }
			}

			override public Dictionary<string, IValidationRuleSet> GetPropertyRules() {
				// Builds a new dictionary on each call; only Description is validated.
				return new Dictionary<string, IValidationRuleSet>() {
					{ "Description", 
				  	  CreateValidationRuleSet<IQuestion>( 
					  	DescriptionLength
					  )
					}
				};
			}

			public static IValidationRule<IQuestion> DescriptionLength {
				get {
					// Enforces a length of 0 to 20 characters on Description. The message refers
					// to it as the question name.
					return new ValidationRule<IQuestion>("DescriptionLength", 
												   "Question Name cannot be more than 20 characters long", 
												   question => StandardValidationRules<IQuestion>.GetPropertyLengthRule( "Description", "Description", 0, 20).IsSatisfiedBy( question ) );
				}
			}
		}
	}
}
