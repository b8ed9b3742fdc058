using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel {

    /// <summary>
    /// Data Transport object for the NcesSchoolDTO class
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class NcesSchoolDTO : CornerstoneDTO, IDTO {
        /// <summary>
        /// Every string member starts as an empty string, so a DTO built here never hands a null to
        /// callers. DataContractSerializer skips this constructor when it reads a message, so a
        /// member absent from the incoming data is still null despite these defaults.
        /// </summary>
        public NcesSchoolDTO()
        {
            // DistrictId and SchoolId are spelled in full here, unlike DistricID on
            // NcesDistrictDTO. The data contract takes each member name as its element name, so
            // renaming one changes the names clients must use.
            DistrictId = string.Empty;
            SchoolId = string.Empty;
            StateDistrictId = string.Empty;
            StateSchoolId = string.Empty;
            DistrictName = string.Empty;
            // SchoolName holds the school's own name and maps to the entity's Name. DistrictName
            // is a separate member.
            SchoolName = string.Empty;
            Telephone = string.Empty;
            MailingAddressOne = string.Empty;
            MailingCity = string.Empty;
            MailingState = string.Empty;
            MailingZip = string.Empty;
            PhysicalAddressOne = string.Empty;
            PhysicalCity = string.Empty;
            PhysicalState = string.Empty;
            PhysicalZip = string.Empty;
            CountyName = string.Empty;
        }
        /// <summary>
        /// Get/Set the DistrictId string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string DistrictId { get; set; }
        /// <summary>
        /// Get/Set the SchoolId string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string SchoolId { get; set; }
        /// <summary>
        /// Get/Set the StateDistrictId string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string StateDistrictId { get; set; }
        /// <summary>
        /// Get/Set the StateSchoolId string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string StateSchoolId { get; set; }
        /// <summary>
        /// Get/Set the DistrictName string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string DistrictName { get; set; }
        /// <summary>
        /// Get/Set the SchoolName string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string SchoolName { get; set; }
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
        /// Get/Set the MailingZip string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string MailingZip { get; set; }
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
        /// Get/Set the CountyName string
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CountyName { get; set; }
    }
}
