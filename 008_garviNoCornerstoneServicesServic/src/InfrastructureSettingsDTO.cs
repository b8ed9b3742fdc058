/*
 * Carries infrastructure settings across the service boundary while also implementing
 * IInfrastructureSettings, so it can stand in wherever that interface is expected. The settings
 * cover database connection parts and connection strings, payment and merchant data, server and
 * load-balanced addresses, SMTP settings, file paths and a deployment id. Members marked
 * DataMember without IsRequired are optional, so any that are missing from a message stay null, or
 * Guid.Empty for DeploymentId. Nothing here validates or combines the values, because this class
 * only holds them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.InfrastructureUtility;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class InfrastructureSettingsDTO : garviNo.Cornerstone.InfrastructureUtility.IInfrastructureSettings
    {
        /// <summary>
        /// No defaults are set, so the list properties start out null, not empty.
        /// </summary>
        public InfrastructureSettingsDTO() { }

        [DataMember]
        public string DatabaseHostName { get; set; }

        [DataMember]
        public string SerialKey { get; set; }

        [DataMember]
        public string EnrollmentCodesDBConnectionString { get; set; }

        [DataMember]
        public string PayflowConnectionData { get; set; }

        [DataMember]
        public string PayflowMerchantUserData { get; set; }

        [DataMember]
        public string PaypalMerchantInfo { get; set; }

        [DataMember]
        public string SerialNumbersDBConnectionString { get; set; }

        [DataMember]
        public string DatabaseInstanceName { get; set; }

        [DataMember]
        public string DatabaseName { get; set; }

        [DataMember]
        public string DatabasePort { get; set; }

        [DataMember]
        public string DatabaseUsername { get; set; }

        [DataMember]
        public string PaymentProcessorURL { get; set; }

        [DataMember]
        public string DatabasePassword { get; set; }

        [DataMember]
        public string DatabaseConnectionString { get; set; }

        [DataMember]
        public string SharedContentFilePath { get; set; }

        /// <summary>
        /// Callers need to allow for null here and in the other lists, since no constructor or
        /// setter creates them.
        /// </summary>
        [DataMember]
        public List<string> ServerConfigFilePaths { get; set; }

        [DataMember]
        public List<string> ServiceServerAddresses { get; set; }

        [DataMember]
        public List<string> WebServerAddresses { get; set; }

        [DataMember]
        public System.Guid DeploymentId { get; set; }

        [DataMember]
        public string ParentSyncUsername { get; set; }

        [DataMember]
        public string ParentSyncPassword { get; set; }

        [DataMember]
        public string MasterServiceAddress { get; set; }

        [DataMember]
        public string LoadBalancedWebAddress { get; set; }

        [DataMember]
        public string LoadBalancedServiceAddress { get; set; }

        [DataMember]
        public string SmtpServerAddress { get; set; }

        [DataMember]
        public string SmtpServerPort { get; set; }

        [DataMember]
        public string CornerstoneEmailAddress { get; set; }

        [DataMember]
        public string DownloadsFilePath { get; set; }

        [DataMember]
        public string ReleaseFilesPath { get; set; }

        [DataMember]
        public string StandardsDatabaseFilesPath { get; set; }

        [DataMember]
        public string LogUploadPath { get; set; }

        /// <summary>
        /// This member and the two cache members below have no DataMember attribute, so the
        /// data-contract serializer leaves them out and a received instance has null or 0 in them.
        /// </summary>
        public string DomainVersion { get; set; }

        public List<string> CacheHostAddresses { get; set; }

        public int CachePort { get; set; }

        /// <summary>
        /// Calling Save always throws NotSupportedException, so this DTO cannot write the settings
        /// back itself.
        /// </summary>
        public void Save()
        {
            throw new System.NotSupportedException();
        }
    }
}
