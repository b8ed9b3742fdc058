/*
 * True/false question type whose two fixed choices store "A" for True and "B" for False, so the
 * inherited check accepts only "A" or "B", ignoring case and outer spaces, as the correct answer.
 */
namespace garviNo.Cornerstone.Domain.Entities {
	/// <summary>
	/// True/False question: two fixed choices, True (A) and False (B)
	/// </summary>
	public class TrueFalseQuestionType : FixedChoicesQuestionTypeBase {

		public TrueFalseQuestionType() {
		}

		public override QuestionType BaseQuestionType {
			get {
				return QuestionType.TrueFalse;
			}
		}

		public override string DisplayName {
			get {
				return DomainStrings.TrueFalseQuestionTypeDisplayName;
			}
		}

		protected override void CreatePossibleChoices() {
			base.CreatePossibleChoices();

			this.PossibleChoices.Add( new FixedChoice() { Identifier = "True", Value = "A" } );
			this.PossibleChoices.Add( new FixedChoice() { Identifier = "False", Value = "B" } );
		}
	}
}
