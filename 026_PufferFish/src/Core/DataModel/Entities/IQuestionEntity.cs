using System;

namespace PufferFish.Core.DataModel.Entities {
	/// <summary>
	/// Interface to question entity. This entity will be used to explain questions that
	/// can be answered on a mobile device and how they should be displayed.
	/// </summary>
	public interface IQuestionEntity:IMobileEntityBase {
		/// <summary>
		/// Every field is nullable so that a delta can leave unchanged fields as null.
		/// </summary>
		Guid? QuestionID {
			get;
			set;
		}
		bool? QuestionReceived {
			get;
			set;
		}
		MobileQuestionType? QuestionType {
			get;
			set;
		}
		MobileQuestionKind? QuestionKind {
			get;
			set;
		}
		MobileAnswerFormat? AnswerFormat {
			get;
			set;
		}
		int? NumChoices {
			get;
			set;
		}
		bool? QuestionStarted {
			get;
			set;
		}
		/// <summary>
		/// Position of the question within its test.
		/// </summary>
		int? Order {
			get;
			set;
		}
	}
}
