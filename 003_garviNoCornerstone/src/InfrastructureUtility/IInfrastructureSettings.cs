/*
 * Declares a contract for reading and writing infrastructure configuration: database connection
 * parts, server and cache address lists, file paths, payment, sync and mail settings, and a
 * deployment identifier. Every member except Save is a read-write property. Save takes no
 * arguments and returns nothing, so its effect is left to the implementing class.
 */
using System;
using System.Collections.Generic;

namespace garviNo.Cornerstone.InfrastructureUtility
{
    public interface IInfrastructureSettings
    {
        string DatabaseHostName { get; set; }
        string DatabaseInstanceName {get;set;}
        string DatabaseName { get; set; }
        /// <summary>
        /// The port is typed as a string here, unlike CachePort, so any numeric use needs parsing
        /// by the caller.
        /// </summary>
        string DatabasePort { get; set; }
        string DatabaseUsername { get; set; }
        string DatabasePassword { get; set; }
        /// <summary>
        /// Nothing in the interface ties this to the separate host, instance, name, port and
        /// credential properties.
        /// </summary>
        string DatabaseConnectionString { get;set; }

        void Save();

        string PaymentProcessorURL { get; set; }
        /// <summary>
        /// These list properties have setters, so callers may replace a whole list or change its
        /// contents through the getter.
        /// </summary>
        List<string> ServerConfigFilePaths { get; set; }
        List<string> ServiceServerAddresses { get; set; }
        List<string> WebServerAddresses { get; set; }
        List<string> CacheHostAddresses { get; set; }
        Guid DeploymentId { get; set; }
        string MasterServiceAddress { get; set; }
        string SerialKey { get; set; }
        string DomainVersion { get; set; }
        string EnrollmentCodesDBConnectionString { get; set; }
        string SerialNumbersDBConnectionString { get; set; }
        string SharedContentFilePath { get; set; }
        string DownloadsFilePath { get; set; }
        string PayflowConnectionData { get; set; }
        string PayflowMerchantUserData { get; set; }
        string PaypalMerchantInfo { get; set; }
        string ParentSyncUsername { get; set; }
        string ParentSyncPassword { get; set; }
        string LoadBalancedWebAddress { get; set; }
        string LoadBalancedServiceAddress { get; set; }
        string SmtpServerAddress { get; set; }
        string SmtpServerPort { get; set; }
        string CornerstoneEmailAddress { get; set; }
        string ReleaseFilesPath { get; set; }
        string StandardsDatabaseFilesPath { get; set; }
        string LogUploadPath { get; set; }
        int CachePort { get; set; }
    }
}
