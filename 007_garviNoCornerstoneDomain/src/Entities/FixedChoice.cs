using System;

namespace garviNo.Cornerstone.Domain.Entities {
	/// <summary>
	/// Holds an identifier (name of the possible choice), and the value that it represents
	/// </summary>
	public class FixedChoice : IFixedChoice {

		#region Constructors

		public FixedChoice() {
		}

		#endregion

		#region Properties

		/// <summary>
		/// Identifier is the label shown to the user. Value is what an answer is matched against.
		/// </summary>
		public String Identifier {
			get;
			set;
		}

		public String Value {
			get;
			set;
		}

		#endregion

	}
}
