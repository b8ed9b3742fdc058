using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish
{

    /// <summary>
    /// This class shares the contract namespace with the other report rows, so clients resolve all
    /// of them under the same schema.
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.com/starfish/starfishservicecore")]
    public class StudentPerformanceItemDTO
    {

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public StudentPerformanceItemDTO()
        {
            // Every string starts empty, so report consumers never see null names or ids on a
            // freshly built row. IsCorrect and IsIncorrect are separate flags and both default to
            // false, so an unanswered row can have neither set.
            Answer = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
            FullName = string.Empty;
            StudentId = string.Empty;
            SerialNumber = string.Empty;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get and Set the Answer.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Answer { get; set; }

        /// <summary>
        /// Get and Set the IsCorrect.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsCorrect { get; set; }

        /// <summary>
        /// Get and Set the IsIncorrect.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsIncorrect { get; set; }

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

        #endregion

    }
}
