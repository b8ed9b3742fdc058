using System.Runtime.Serialization;
namespace garviNo.Cornerstone.Services.ServiceModel.Starfish
{

    /// <summary>
    /// This row carries one student's total of correct answers, keyed by PadId and the student's
    /// identity fields.
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.com/starfish/starfishservicecore")]
    public class PerformanceSummaryItemDTO
    {

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public PerformanceSummaryItemDTO()
        {
            // Strings start empty rather than null, and PadId and TotalCorrect default to zero, so
            // a row with no data reports zero correct.
            FirstName = string.Empty;
            LastName = string.Empty;
            FullName = string.Empty;
            StudentId = string.Empty;
            SerialNumber = string.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get and Set the PadId.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int PadId { get; set; }

        /// <summary>
        /// Get and Set the FirstName.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string FirstName { get; set; }

        /// <summary>
        /// Get and Set the LastName.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string LastName { get; set; }

        /// <summary>
        /// Get and Set the FullName.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string FullName { get; set; }

        /// <summary>
        /// Get and Set the StudentId.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string StudentId { get; set; }

        /// <summary>
        /// Get and Set the SerialNumber.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Get and Set the TotalCorrect.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int TotalCorrect { get; set; }

        #endregion

    }
}
