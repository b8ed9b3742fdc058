using System;

namespace garviNo.Cornerstone.Domain.Entities {
	/// <summary>
	/// A question that has a fixed set of possible choices, such as True/False.
	/// </summary>
	public abstract class FixedChoicesQuestionTypeBase : QuestionTypeBase {

		protected FixedChoicesQuestionTypeBase() {
		}

		/// <summary>
		/// Matching ignores case and surrounding whitespace. Null or empty is always invalid. For
		/// True/False, "a" matches True.
		/// </summary>
		public override bool IsValidCorrectAnswer( string answer ) {
			bool validAnswer = false;

			if ( !string.IsNullOrEmpty( answer ) ) {
				foreach ( IFixedChoice fc in this.PossibleChoices ) {
					if ( fc.Value.ToUpper().Trim() == answer.ToUpper().Trim() ) {
						validAnswer = true;
					}
				}
			}
			return validAnswer;
		}
	}
}
