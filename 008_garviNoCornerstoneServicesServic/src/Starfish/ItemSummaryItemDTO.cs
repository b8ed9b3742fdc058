using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish {
	/// <summary>
	/// Unlike the other report rows, this one has no string members, so the empty constructor
	/// leaves every number at zero and every flag at false.
	/// </summary>
	[DataContract(Namespace = "http://schemas.garvino.com/starfish/starfishservicecore")]
	public class ItemSummaryItemDTO {

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ItemSummaryItemDTO() {}

        #region Properties

        /// <summary>
		/// Get and Set the QuestionNumber.
		/// </summary>
		[DataMember(IsRequired = false)]
		public int QuestionNumber { get; set; }

		/// <summary>
		/// Get and Set the TotalCorrect.
		/// </summary>
		[DataMember(IsRequired = false)]
		public int TotalCorrect { get; set; }

			/// <summary>
		/// Get and Set the IsStandard.
		/// </summary>
		[DataMember(IsRequired = false)]
		public bool IsStandard { get; set; }

		/// <summary>
		/// Get and Set the IsVerbalQuestion.
		/// </summary>
		[DataMember(IsRequired = false)]
		public bool IsVerbalQuestion { get; set; }

		/// <summary>
		/// Get and Set the IsTaggedQuestion.
		/// </summary>
		[DataMember(IsRequired = false)]
		public bool IsTaggedQuestion { get; set; }		

		#endregion

	}
}
