namespace garviNo.Cornerstone.Domain.Entities {
	/// <summary>
	/// A question type that has choices that must be put in a particular order, such as A,C,D,G
	/// </summary>
	public class AnswerSeriesQuestionType : QuestionTypeBase {

		public AnswerSeriesQuestionType() {
		}

		public override QuestionType BaseQuestionType {
			get {
				return QuestionType.Sequence;
			}
		}

		public override string DisplayName {
			get {
				return DomainStrings.AnswerSeriesQuestionTypeDisplayName;
			}
		}

		/// <summary>
		/// Accepts any answer, including null or empty, so the ordering is never checked here.
		/// </summary>
		public override bool IsValidCorrectAnswer( string answer ) {
			return true;
		}
	}
}
