/*
 * Numeric question type: reports QuestionType.Numeric with a localized display name, keeps the
 * base's empty choice list, and accepts any correct answer.
 */
namespace garviNo.Cornerstone.Domain.Entities {
	/// <summary>
	/// Basic numeric question with no possible choices.
	/// </summary>
	public class NumericQuestionType : QuestionTypeBase {

		public NumericQuestionType( ) {
		}

		public override QuestionType BaseQuestionType {
			get {
				return QuestionType.Numeric;
			}
		}

		public override string DisplayName {
			get {
				return DomainStrings.NumericQuestionTypeDisplayName;
			}
		}

		public override bool IsValidCorrectAnswer(string answer) {
			return true;
		}
	}
}
