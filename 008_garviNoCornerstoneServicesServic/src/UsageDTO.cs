using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel {

    /// <summary>
    /// Usage DTO
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.com/starfish/starfishservicecore")]
    public class UsageDTO : CornerstoneDTO, IDTO {

        /// <summary>
        /// Creates a new UsageDTO
        /// </summary>
        public UsageDTO() {
            // Every member below is marked IsRequired, so the serializer rejects an incoming
            // message that omits any of them. Starting at empty strings keeps a locally built DTO
            // from going out with nulls.
            this.Fingerprint = string.Empty;
            this.SoftwareVersion = string.Empty;
            this.ContextKey = string.Empty;
            this.ContextValue = string.Empty;
            this.DetailKey = string.Empty;
            this.DetailValue = string.Empty;
        }

        /// <summary>
        /// Gets and Sets the Fingerprint
        /// </summary>
        [DataMember(IsRequired = true)]
        public string Fingerprint { get; set; }

        /// <summary>
        /// Gets and Sets the SoftwareVersion
        /// </summary>
        [DataMember(IsRequired = true)]
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Gets and Sets the ContextKey
        /// </summary>
        [DataMember(IsRequired = true)]
        public string ContextKey { get; set; }

        /// <summary>
        /// Gets and Sets the ContextValue
        /// </summary>
        [DataMember(IsRequired = true)]
        public string ContextValue { get; set; }

        /// <summary>
        /// Gets and Sets the DetailKey
        /// </summary>
        [DataMember(IsRequired = true)]
        public string DetailKey { get; set; }

        /// <summary>
        /// Gets and Sets the DetailValue
        /// </summary>
        [DataMember(IsRequired = true)]
        public string DetailValue { get; set; }

    }

}
