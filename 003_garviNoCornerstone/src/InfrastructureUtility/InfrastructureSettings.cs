/*
 * Holds deployment settings such as server addresses, database login, payment, mail and file
 * paths, and persists them as XML at the static InfrastructureSettingsFilename. Load deserializes
 * with XmlSerializer and then reassigns the address lists so their setters add trailing slashes.
 * Save deletes and rewrites the file, and Clone copies values between two IInfrastructureSettings
 * objects. InfrastructureSettingsFilename must be set before Load, Save or
 * UpgradeInfrastructureSettingsFilename run.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.InfrastructureUtility
{
	/// <summary>
	/// Configuration settings for garviNo systems
	/// </summary>
	public class InfrastructureSettings : IInfrastructureSettings
	{
		/// <summary>
		/// Resolved from ApplicationContainer when the type initializes, so ILogManager must be
		/// registered there before this class is first used; otherwise ResolveConcrete throws.
		/// </summary>
		private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(InfrastructureSettings));

		/// <summary>
		/// This method takes a string with one or more entries in it (delimited by semicolons)
		/// and parses them out into the results list.
		/// </summary>
		/// <param name="all"></param>
		/// <param name="results"></param>
		public static void ParseHostAddresses(String all, ICollection<String> results)
		{
			// RemoveEmptyEntries drops the blanks left by doubled or trailing separators, so
			// "a;;b;" yields "a" and "b". A null input throws NullReferenceException.
			String[] servers = all.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (String server in servers)
			{
				// Entries are appended to whatever results already holds, and duplicates are not
				// filtered.
				results.Add(server.Replace(";", String.Empty));
			}
		}

		/// <summary>
		/// Strings start empty rather than null, except DatabasePort, which starts at "1433".
		/// CachePort, DeploymentId and the ParentSync pair keep their type defaults.
		/// </summary>
		public InfrastructureSettings()
		{
			ServerConfigFilePaths = new List<String>();
			WebServerAddresses = new List<String>();
			ServiceServerAddresses = new List<String>();
			CacheHostAddresses = new List<String>();
			DatabaseConnectionString = string.Empty;
			DatabaseHostName = string.Empty;
			DatabaseInstanceName = string.Empty;
			DatabasePort = "1433";
			DatabaseUsername = string.Empty;
			DatabasePassword = string.Empty;
			DatabaseName = string.Empty;
			PaymentProcessorURL = String.Empty;
			MasterServiceAddress = String.Empty;
			SerialKey = string.Empty;
			DomainVersion = String.Empty;
			EnrollmentCodesDBConnectionString = String.Empty;
			SerialNumbersDBConnectionString = String.Empty;
			SharedContentFilePath = String.Empty;
			DownloadsFilePath = String.Empty;
			PayflowConnectionData = String.Empty;
			PayflowMerchantUserData = string.Empty;
			PaypalMerchantInfo = string.Empty;
			LoadBalancedServiceAddress = String.Empty;
			LoadBalancedWebAddress = String.Empty;
			CornerstoneEmailAddress = String.Empty;
			SmtpServerAddress = String.Empty;
			SmtpServerPort = String.Empty;
			ReleaseFilesPath = String.Empty;
			StandardsDatabaseFilesPath = String.Empty;
			LogUploadPath = String.Empty;
		}

		/// <summary>
		/// Static, so it is shared by every instance. FileInfo in Load and Save throws on a null
		/// path, and Load only logs that failure.
		/// </summary>
		public static String InfrastructureSettingsFilename { get; set; }

		/// <summary>
		/// This allows the build account to specify the environment config files they want on each machine rather than hardcoding it in the config project
		/// </summary>
		public List<String> ServerConfigFilePaths { get; set; }

		private List<String> webServerAddresses;
		public List<String> WebServerAddresses
		{
			get
			{
				return webServerAddresses;
			}
			set
			{
				webServerAddresses = value;

				// make sure all addresses end in a slash so that they'll work as url prefix
				if (webServerAddresses != null)
				{
					for (int i = 0; i < webServerAddresses.Count; i++)
					{
						if (webServerAddresses[i] != null && !webServerAddresses[i].EndsWith("/"))
						{
							webServerAddresses[i] = webServerAddresses[i] + "/";
						}
					}
				}
			}
		}

		private List<String> serviceServerAddresses;
		/// <summary>
		/// Follows the same trailing-slash rule as WebServerAddresses.
		/// </summary>
		public List<String> ServiceServerAddresses
		{
			get
			{
				return serviceServerAddresses;
			}
			set
			{
				serviceServerAddresses = value;

				// make sure all addresses end in a slash so that they'll work as url prefix
				if (serviceServerAddresses != null)
				{
					for (int i = 0; i < serviceServerAddresses.Count; i++)
					{
						if (serviceServerAddresses[i] != null && !serviceServerAddresses[i].EndsWith("/"))
						{
							serviceServerAddresses[i] = serviceServerAddresses[i] + "/";
						}
					}
				}
			}
		}

		public List<String> CacheHostAddresses { get; set; }

		/// <summary>
		/// Not set by the constructor, so it starts at 0.
		/// </summary>
		public Int32 CachePort { get; set; }

		#region Database life

		public string DatabaseHostName { get; set; }

		public string DatabaseInstanceName { get; set; }

		public string DatabaseName { get; set; }

		public string DatabasePort { get; set; }

		public string DatabaseUsername { get; set; }

		public string DatabasePassword { get; set; }

		public string DatabaseConnectionString { get; set; }

		#endregion Database life

		/// <summary>
		/// Not set by the constructor, so a new instance holds Guid.Empty.
		/// </summary>
		public Guid DeploymentId { get; set; }

		public String PaymentProcessorURL { get; set; }

		public String MasterServiceAddress { get; set; }
		public String SerialKey { get; set; }
		public String DomainVersion { get; set; }
		public String EnrollmentCodesDBConnectionString { get; set; }
		public String SerialNumbersDBConnectionString { get; set; }

		public String SharedContentFilePath { get; set; }
		public String DownloadsFilePath { get; set; }

		public String PayflowConnectionData { get; set; }
		public String PayflowMerchantUserData { get; set; }
		public String PaypalMerchantInfo { get; set; }

		public String ParentSyncUsername { get; set; }
		public String ParentSyncPassword { get; set; }

		public String SmtpServerAddress { get; set; }
		public String SmtpServerPort { get; set; }
		public String CornerstoneEmailAddress { get; set; }

		private String loadBalancedWebAddress;

		public String LoadBalancedWebAddress
		{
			get
			{
				return loadBalancedWebAddress;
			}
			set
			{
				loadBalancedWebAddress = value;
				if (loadBalancedWebAddress != null && !loadBalancedWebAddress.EndsWith("/"))
				{
					loadBalancedWebAddress = loadBalancedWebAddress + "/";
				}
			}
		}

		private String loadBalancedServiceAddress;

		/// <summary>
		/// Follows the same trailing-slash rule as LoadBalancedWebAddress.
		/// </summary>
		public String LoadBalancedServiceAddress
		{
			get
			{
				return loadBalancedServiceAddress;
			}
			set
			{
				loadBalancedServiceAddress = value;
				if (loadBalancedServiceAddress != null && !loadBalancedServiceAddress.EndsWith("/"))
				{
					loadBalancedServiceAddress = loadBalancedServiceAddress + "/";
				}
			}
		}

		/// <summary>
		/// Writes through target's own setters, so target's address normalization runs as well.
		/// </summary>
		public void CloneTo(IInfrastructureSettings target)
		{
			Clone(this, target);
		}

		/// <summary>
		/// List properties receive new List copies, so later edits to one object's lists leave the
		/// other's alone. Strings and values are assigned directly.
		/// </summary>
		public static void Clone(IInfrastructureSettings from, IInfrastructureSettings to)
		{
			// CloneSettingsCollection turns a null source list into an empty one.
			to.ServerConfigFilePaths = CloneSettingsCollection(from.ServerConfigFilePaths);
			to.WebServerAddresses = CloneSettingsCollection(from.WebServerAddresses);
			to.ServiceServerAddresses = CloneSettingsCollection(from.ServiceServerAddresses);
			to.DatabaseHostName = from.DatabaseHostName;
			to.DatabaseInstanceName = from.DatabaseInstanceName;
			to.DatabaseName = from.DatabaseName;
			to.DatabasePassword = from.DatabasePassword;
			to.DatabasePort = from.DatabasePort;
			to.DatabaseUsername = from.DatabaseUsername;
			to.DatabaseConnectionString = from.DatabaseConnectionString;
			to.DeploymentId = from.DeploymentId;
			to.PaymentProcessorURL = from.PaymentProcessorURL;
			to.MasterServiceAddress = from.MasterServiceAddress;
			to.SerialKey = from.SerialKey;
			to.DomainVersion = from.DomainVersion;
			to.EnrollmentCodesDBConnectionString = from.EnrollmentCodesDBConnectionString;
			to.SerialNumbersDBConnectionString = from.SerialNumbersDBConnectionString;
			to.SharedContentFilePath = from.SharedContentFilePath;
			to.PayflowConnectionData = from.PayflowConnectionData;
			to.PayflowMerchantUserData = from.PayflowMerchantUserData;
			to.PaypalMerchantInfo = from.PaypalMerchantInfo;
			to.ParentSyncUsername = from.ParentSyncUsername;
			to.ParentSyncPassword = from.ParentSyncPassword;
			to.LoadBalancedWebAddress = from.LoadBalancedWebAddress;
			to.LoadBalancedServiceAddress = from.LoadBalancedServiceAddress;
			to.CornerstoneEmailAddress = from.CornerstoneEmailAddress;
			to.SmtpServerAddress = from.SmtpServerAddress;
			to.SmtpServerPort = from.SmtpServerPort;
			to.DownloadsFilePath = from.DownloadsFilePath;
			// Unlike the lists above, a null source here makes new List throw
			// ArgumentNullException. The constructor's empty list keeps a fresh source from being
			// null.
			to.CacheHostAddresses = new List<String>(from.CacheHostAddresses);
			to.CachePort = from.CachePort;
		}

		/// <summary>
		/// Returns null when the file is missing, unreadable or not valid XML for this type. The
		/// failure is only logged as a warning, whereas Save rethrows.
		/// </summary>
		public static InfrastructureSettings Load()
		{
			InfrastructureSettings settings = null;

			try
			{
				FileInfo file = new FileInfo(InfrastructureSettingsFilename);
				XmlSerializer serializer = new XmlSerializer(typeof(InfrastructureSettings));

				using (FileStream stream = file.OpenRead())
				{
					// The as cast yields null instead of throwing if the root deserializes to
					// another type.
					settings = serializer.Deserialize(stream) as InfrastructureSettings;
					if (settings != null)
					{
						// Reassigning each list to itself runs its setter, which appends missing
						// trailing slashes to the loaded entries. The deserializer can fill the
						// constructor's lists without calling the setter.
						settings.WebServerAddresses = settings.WebServerAddresses;
						settings.ServiceServerAddresses = settings.ServiceServerAddresses;
					}
				}
			}
			catch (Exception ex)
			{
				// non-critical for production
				InfrastructureSettings.log.Warn("Failed to read InfrastructureSettings", ex);
			}

			return settings;
		}

		/// <summary>
		/// Errors are logged and rethrown to the caller.
		/// </summary>
		public void Save()
		{
			try
			{
				FileInfo configFile = new FileInfo(InfrastructureSettingsFilename);
				XmlSerializer serializer = new XmlSerializer(typeof(InfrastructureSettings));

				// OpenWrite on an existing file overwrites from the start without truncating.
				// Deleting first stops stale bytes remaining when the new XML is shorter.
				if (configFile.Exists)
				{
					configFile.Delete();
				}
				using (Stream stream = configFile.OpenWrite())
				{
					serializer.Serialize(stream, this);
				}
			}
			catch (Exception ex)
			{
				InfrastructureSettings.log.Error("Failed to write InfrastructureSettings", ex);
				throw;
			}
		}

		/// <summary>
		/// Returns a shallow copy, or an empty list for null, so a clone target never gets a null
		/// list.
		/// </summary>
		private static List<String> CloneSettingsCollection(List<String> settingCollection)
		{
			if (settingCollection != null)
			{
				return new List<string>(settingCollection);
			}
			else return new List<string>();
		}

		/// <summary>
		/// When the configured file is missing, this looks in the same folder for the same base
		/// name with an .xml extension and renames it to the configured name. For example, a
		/// missing dir/InfrastructureSettings.v2.config leads to dir/InfrastructureSettings.v2.xml
		/// being moved to that name. If neither file exists, nothing happens.
		/// </summary>
		public static void UpgradeInfrastructureSettingsFilename()
		{
			if (!File.Exists(InfrastructureSettingsFilename))
			{
				InfrastructureSettings.log.Info("InfrastructureSettings.v2.config not found, checking for prior version filename...");
				string v1Filename = Path.Combine(Path.GetDirectoryName(InfrastructureSettingsFilename), Path.GetFileNameWithoutExtension(InfrastructureSettingsFilename) + ".xml");
				if (File.Exists(v1Filename))
				{
					File.Move(v1Filename, InfrastructureSettingsFilename);
					InfrastructureSettings.log.Info("Found InfrastructureSettings.v2.xml file, renaming to InfrastructureSettings.v2.config");
				}
			}
		}

		public String ReleaseFilesPath { get; set; }
		public String StandardsDatabaseFilesPath { get; set; }
		public String LogUploadPath { get; set; }
	}
}
