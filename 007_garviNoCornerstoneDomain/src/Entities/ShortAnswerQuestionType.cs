namespace garviNo.Cornerstone.Domain.Entities {
	/// <summary>
	/// Question that allows a SingleLine of free text
	/// </summary>
	public class ShortAnswerQuestionType : QuestionTypeBase {

		public ShortAnswerQuestionType() {
		}

		public override QuestionType BaseQuestionType {
			get {
				return QuestionType.ShortAnswer;
			}
		}

		public override string DisplayName {
			get {
				return DomainStrings.ShortAnswerQuestionTypeDisplayName;
			}
		}

		/// <summary>
		/// Free text, so every answer, including empty, is accepted.
		/// </summary>
		public override bool IsValidCorrectAnswer(string answer) {
			return true;
		}
	}
}
