/*
 * Defines the multiple-choice question type with ten fixed choices, A through J, each using the
 * same letter as identifier and value. Correct-answer checking is inherited from
 * FixedChoicesQuestionTypeBase, which compares trimmed, upper-cased text against each choice
 * value, so "b " is accepted and "K" is not.
 */
namespace garviNo.Cornerstone.Domain.Entities {
	/// <summary>
	/// Multiple Choice question: Has valid possible answers, and the possible choices are demarked as A-J
	/// </summary>
	public class MultipleChoiceQuestionType : FixedChoicesQuestionTypeBase {

		public MultipleChoiceQuestionType( ) {
		}

		public override QuestionType BaseQuestionType {
			get {
				return QuestionType.MultipleChoice;
			}
		}

		public override string DisplayName {
			get {
				return DomainStrings.MultipleChoiceQuestionTypeDisplayName;
			}
		}

		/// <summary>
		/// Runs from the base constructor; base.CreatePossibleChoices must come first because it
		/// creates the list that the choices are added to.
		/// </summary>
		protected override void CreatePossibleChoices() {
			base.CreatePossibleChoices();

			this.PossibleChoices.Add( new FixedChoice() { Identifier = "A", Value = "A" } );
			this.PossibleChoices.Add( new FixedChoice() { Identifier = "B", Value = "B" } );
			this.PossibleChoices.Add( new FixedChoice() { Identifier = "C", Value = "C" } );
			this.PossibleChoices.Add( new FixedChoice() { Identifier = "D", Value = "D" } );
			this.PossibleChoices.Add( new FixedChoice() { Identifier = "E", Value = "E" } );
			this.PossibleChoices.Add( new FixedChoice() { Identifier = "F", Value = "F" } );
			this.PossibleChoices.Add( new FixedChoice() { Identifier = "G", Value = "G" } );
			this.PossibleChoices.Add( new FixedChoice() { Identifier = "H", Value = "H" } );
			this.PossibleChoices.Add( new FixedChoice() { Identifier = "I", Value = "I" } );
			this.PossibleChoices.Add( new FixedChoice() { Identifier = "J", Value = "J" } );
		}
	}
}
