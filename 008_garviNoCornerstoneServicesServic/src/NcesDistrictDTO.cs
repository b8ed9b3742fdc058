using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel {

    /// <summary>
    /// Data Transport object for the NcesDistrictDTO class
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class NcesDistrictDTO : CornerstoneDTO, IDTO {
        /// <summary>
        /// Every string member starts as an empty string, so a DTO built here in code never hands a
        /// null to callers. DataContractSerializer does not run this constructor when it reads a
        /// message, so a member missing from the incoming data still arrives as null despite these
        /// defaults.
        /// </summary>
        public NcesDistrictDTO() {
            // The member is spelled DistricID while the entity property is DistrictId. The data
            // contract uses the member name as its element name, so renaming it changes what
            // clients send and receive.
            DistricID = string.Empty;
            StateDistricID = string.Empty;
            Name = string.Empty;
            Telephone = string.Empty;
            MailingAddressOne = string.Empty;
            MailingCity = string.Empty;
            MailingState = string.Empty;
            MailingZipCode = string.Empty;
            PhysicalAddressOne = string.Empty;
            PhysicalCity = string.Empty;
            PhysicalState = string.Empty;
            PhysicalZip = string.Empty;
            // CountyNames is plural here but CountyName on NcesSchoolDTO.
            CountyNames = string.Empty;
        }

        /// <summary>
        /// Get/Set the DistricID string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string DistricID { get; set; }
        /// <summary>
        /// Get/Set the StateDistricID string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string StateDistricID { get; set; }
        /// <summary>
        /// Get/Set the Name string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Name { get; set; }
        /// <summary>
        /// Get/Set the Telephone string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Telephone { get; set; }
        /// <summary>
        /// Get/Set the MailingAddressOne string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string MailingAddressOne { get; set; }
        /// <summary>
        /// Get/Set the MailingCity string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string MailingCity { get; set; }
        /// <summary>
        /// Get/Set the MailingState string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string MailingState { get; set; }
        /// <summary>
        /// Get/Set the MailingZipCode string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string MailingZipCode { get; set; }
        /// <summary>
        /// Get/Set the PhysicalAddressOne string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string PhysicalAddressOne { get; set; }
        /// <summary>
        /// Get/Set the PhysicalCity string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string PhysicalCity { get; set; }
        /// <summary>
        /// Get/Set the PhysicalState string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string PhysicalState { get; set; }
        /// <summary>
        /// Get/Set the PhysicalZip string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string PhysicalZip { get; set; }
        /// <summary>
        /// Get/Set the CountyNames string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CountyNames { get; set; }
    }
}
