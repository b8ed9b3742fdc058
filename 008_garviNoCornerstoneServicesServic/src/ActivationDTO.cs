using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel {

    /// <summary>
    /// Activation DTO
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.com/starfish/starfishservicecore")]
    public class ActivationDTO : CornerstoneDTO, IDTO {

        /// <summary>
        /// Creates a new ActivationDTO
        /// </summary>
        public ActivationDTO() {
            // Both strings start empty rather than null, so a DTO built here serializes empty
            // values even when the sender never sets them.
            this.ActivationCode = string.Empty;
            this.Fingerprint = string.Empty;
        }

        /// <summary>
        /// Gets and Sets the Activation Code
        /// </summary>
        [DataMember(IsRequired = false)]
        public string ActivationCode { get; set; }

        /// <summary>
        /// Gets and Sets the Fingerprint
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Fingerprint { get; set; }
    }
}
