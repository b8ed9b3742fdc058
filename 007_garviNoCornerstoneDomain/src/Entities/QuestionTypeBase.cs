using System.Collections.Generic;
using System.Linq;

namespace garviNo.Cornerstone.Domain.Entities {
	/// <summary>
	/// The base class from which QuestionTypes are derived. Defines the QuestionType and possible choices
	/// </summary>
	public abstract class QuestionTypeBase {

		/// <summary>
		/// Calls the virtual CreatePossibleChoices from the constructor, so overrides run before
		/// the derived constructors do and must not depend on their fields.
		/// </summary>
		protected QuestionTypeBase() {
			this.Init();
		}

		public abstract QuestionType BaseQuestionType {
			get;
		}

		public abstract string DisplayName {
			get;
		}

		public List<IFixedChoice> PossibleChoices {
			get;
			protected set;
		}

		protected virtual void CreatePossibleChoices() {
			this.PossibleChoices = new List<IFixedChoice>();
		}

		private void Init() {
			this.CreatePossibleChoices();
		}

		public abstract bool IsValidCorrectAnswer( string answer );

	}
}
