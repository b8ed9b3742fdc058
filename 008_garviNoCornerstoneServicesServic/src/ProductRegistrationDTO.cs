using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// Data Transport object for the ProductRegistrationDTO class
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class ProductRegistrationDTO : CornerstoneDTO, IDTO {

        /// <summary>
        /// Constructor
        /// </summary>
        public ProductRegistrationDTO() {
            // Only the members assigned here start as empty strings. Other strings such as Title,
            // Email and the address fields keep the default of null. AllowStatisticsCollection,
            // AllowSoftwareUpdatesConnection, IsSubmitted and DoNotSendActivationEmail all start
            // false, so consent is off until a caller sets it. When the service reads a message,
            // DataContractSerializer does not run this constructor. Any member absent from the
            // message is then null or false whatever the defaults here say, so readers must handle
            // null even for these members.
            FirstName = string.Empty;
            LastName = string.Empty;
            // UniqueSystemId and the members after it describe the registering computer. Each is a
            // free-form string, so values such as SystemMemory or VideoMemory carry whatever text
            // the client sends. No unit or format is enforced here.
            UniqueSystemId = string.Empty;
            OperatingSystem = string.Empty;            
            SystemMemory = string.Empty;
            SystemExperienceRating = string.Empty;
            CPU = string.Empty;
			InstallDirectory = string.Empty;
            InstallDrive = string.Empty;
            VideoMemory = string.Empty;
            // VideoDisplay1 and VideoDisplay2 are separate fixed members, and no member exists for
            // a third display or a second network adapter.
            VideoDisplay1 = string.Empty;
            VideoDisplay2 = string.Empty;
            NetworkAdapter1 = string.Empty;
            // LibraryVersions holds all library versions in one string member.
            LibraryVersions = string.Empty;
            CompositingManager = string.Empty;
        }
        
        /// <summary>
        /// Get/Set the Title
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Title { get; set; }
        /// <summary>
        /// Get/Set the FirstName
        /// </summary>
        [DataMember(IsRequired = false)]
        public string FirstName { get; set; }
        /// <summary>
        /// Get/Set the MiddleName
        /// </summary>
        [DataMember(IsRequired = false)]
        public string MiddleName { get; set; }
        /// <summary>
        /// Get/Set the LastName
        /// </summary>
        [DataMember(IsRequired = false)]
        public string LastName { get; set; }
        /// <summary>
        /// Get/Set the Second LastName
        /// </summary>
        [DataMember(IsRequired = false)]
        public string SecondLastName { get; set; }
        /// <summary>
        /// Get/Set the Email
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Email { get; set; }
        /// <summary>
        /// Get/Set the DvdSerialNumber
        /// </summary>
        [DataMember(IsRequired = false)]
        public string DvdSerialNumber { get; set; }
        /// <summary>
        /// Get/Set the Phone
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Phone { get; set; }
        /// <summary>
        /// Get/Set the Country
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Country { get; set; }
        /// <summary>
        /// Get/Set the Institution
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Institution { get; set; }
        /// <summary>
        /// Get/Set the Address1
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Address1 { get; set; }
        /// <summary>
        /// Get/Set the Address2
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Address2 { get; set; }
        /// <summary>
        /// Get/Set the City
        /// </summary>
        [DataMember(IsRequired = false)]
        public string City { get; set; }
        /// <summary>
        /// Get/Set the State
        /// </summary>
        [DataMember(IsRequired = false)]
        public string State { get; set; }
        /// <summary>
        /// Get/Set the Postal Code
        /// </summary>
        [DataMember(IsRequired = false)]
        public string PostalCode { get; set; }
        /// <summary>
        /// Get/Set the NCESDistrictId
        /// </summary>
        [DataMember(IsRequired = false)]
        public string NCESDistrictId { get; set; }
        /// <summary>
        /// Get/Set the NCESSchoolId
        /// </summary>
        [DataMember(IsRequired = false)]
        public string NCESSchoolId { get; set; }
        /// <summary>
        /// Get/Set the NCESStateId
        /// </summary>
        [DataMember(IsRequired = false)]
        public string NCESStateId { get; set; }
        /// <summary>
        /// Get/Set the AllowStatisticsCollection
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool AllowStatisticsCollection { get; set; }        
        /// <summary>
        /// Get/Set the AllowSoftwareUpdatesConnection
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool AllowSoftwareUpdatesConnection { get; set; }
        
        /// <summary>
        /// Is the data submitted.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsSubmitted { get; set; }

        /// <summary>
        /// Get/Set the CurrentCulture
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CurrentCulture { get; set; }
        /// <summary>
        /// Unique System Id
        /// </summary>
        [DataMember(IsRequired = false)]
        public string UniqueSystemId { get; set; }
        /// <summary>
        /// Operating System
        /// </summary>
        [DataMember(IsRequired = false)]
        public string OperatingSystem { get; set; }
        /// <summary>
        /// System Experience Rating
        /// </summary>
        [DataMember(IsRequired = false)]
        public string SystemExperienceRating { get; set; }
        /// <summary>
        /// CPU
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CPU { get; set; }
        /// <summary>
        /// System Memory
        /// </summary>
        [DataMember(IsRequired = false)]
        public string SystemMemory { get; set; }
        /// <summary>
        /// Install Directory
        /// </summary>
        [DataMember(IsRequired = false)]
        public string InstallDirectory { get; set; }
        /// <summary>
        /// Install Drive
        /// </summary>
        [DataMember(IsRequired = false)]
        public string InstallDrive { get; set; }
        /// <summary>
        /// Network Adapter 1
        /// </summary>
        [DataMember(IsRequired = false)]
        public string NetworkAdapter1 { get; set; }       
        /// <summary>
        /// Video Memory
        /// </summary>
        [DataMember(IsRequired = false)]
        public string VideoMemory { get; set; }
        /// <summary>
        /// Video Display 1
        /// </summary>
        [DataMember(IsRequired = false)]
        public string VideoDisplay1 { get; set; }
        /// <summary>
        /// Video Display 2
        /// </summary>
        [DataMember(IsRequired = false)]
        public string VideoDisplay2 { get; set; }
        /// <summary>
        /// Compositing Manager
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CompositingManager { get; set; }
        /// <summary>
        /// System Library versions
        /// </summary>
        [DataMember(IsRequired = false)]
        public string LibraryVersions { get; set; }

        /// <summary>
        /// If true, don't send the activation emails.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool DoNotSendActivationEmail { get; set; }
    }
}
