using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish
{
    /// <summary>
    /// The contract namespace is part of the wire identity. Changing it breaks clients that match
    /// on the current namespace.
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.com/starfish/starfishservicecore")]
    public class AnswerDistributionItemDTO
    {

        #region Constructors
        /// <summary>
        /// Constructors.
        /// </summary>
        public AnswerDistributionItemDTO()
        {
            // The answer starts empty and the counts start at zero, so an item with no responses
            // reads as zero responses and not correct.
            this.Answer = string.Empty;
            this.TotalResponses = 0;
            this.IsCorrect = false;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get and Set the Answer.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Answer { get; set; }

        /// <summary>
        /// Get and Set the TotalResponses.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int TotalResponses { get; set; }

        /// <summary>
        /// Get and Set the IsCorrect.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsCorrect { get; set; }

        #endregion

    }
}
