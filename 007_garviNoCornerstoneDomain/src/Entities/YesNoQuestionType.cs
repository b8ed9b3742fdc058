/*
 * Yes/no question type that reports QuestionType.TrueFalse as its base type but shows its own
 * display name; Yes stores "A" and No stores "B", so the inherited check accepts only those two
 * values.
 */
namespace garviNo.Cornerstone.Domain.Entities {
	/// <summary>
	/// Yes/No question: two fixed choices, Yes (A) and No (B)
	/// </summary>
	public class YesNoQuestionType : FixedChoicesQuestionTypeBase {

		public YesNoQuestionType( ) {
		}

		public override QuestionType BaseQuestionType {
			get {
				return QuestionType.TrueFalse;
			}
		}

		public override string DisplayName {
			get {
				return DomainStrings.YesNoQuestionTypeDisplayName;
			}
		}

		protected override void CreatePossibleChoices() {
			base.CreatePossibleChoices();

			this.PossibleChoices.Add( new FixedChoice() { Identifier = "Yes", Value = "A" } );
			this.PossibleChoices.Add( new FixedChoice() { Identifier = "No", Value = "B" } );
		}
	}
}
