/*
 * Runs the shared startup sequence for an application. Start checks that a support assembly is set
 * and logs environment details. It then lets the first IPlatformConfiguration type found register
 * its types, and only after that resolves the platform host and path manager. It finishes with
 * culture, fingerprint and Spinnaker logging setup. Error messages raised before a host exists are
 * held in a static dictionary and replayed when PlatformHost is assigned. GetMacAddress separately
 * builds a machine identifier that is cached in a data file.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Net.NetworkInformation;
using System.IO;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;
using garviNo.FlowUtils.messages;
using System.Threading;

namespace garviNo.FlowUtils
{
	public abstract class FlowBaseApplication : IApplication
	{
		/// <summary>
		/// Static, so it is shared by every instance. It is keyed by title, so queuing a second
		/// message with the same title replaces the earlier body.
		/// </summary>
		private static Dictionary<string,string> deferredErrorMessages = new Dictionary<string,string>();
		
		/// <summary>
		/// Static initializer: it runs when the type is first initialized, so the container must
		/// already be able to resolve ILogManager by then.
		/// </summary>
		private static garviNo.Cornerstone.Utility.ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(ApplicationId)); 
		
		#region ABSTRACT AND VIRTUAL PROPERTIES
		public abstract string ShortInternalName { get; }
		
		public abstract string CurrentUsageContextKey { get; }
		
		public abstract string CurrentUsageContextValue { get; }
		
		public abstract int MaxStudentsInSession { get; }
		#endregion
		
		public Assembly PlatformSupportAssembly { get; set; }
		
		/// <summary>
		/// Optional. When set, Start scans this assembly for IPlatformConfiguration instead of
		/// PlatformSupportAssembly.
		/// </summary>
		public Assembly PlatformConfigurationAssembly { get; set; }
		
		public virtual void Start()
		{
			// Fails early with ArgumentException, because without a support assembly there is
			// nothing to scan for a configuration type.
			if(this.PlatformSupportAssembly == null)
			{
				throw new ArgumentException("PlatformSupportAssembly must be set on Application before the application can be started");
			}
		
			// Takes the version from the assembly that defines IPlatformHost, not from the running
			// application's assembly.
			Version version = typeof(IPlatformHost).Assembly.GetName().Version;
			string frameworkVersion = String.Format("Framework version [{0}.{1}.{2}.{3}]", version.Major, version.Minor, version.Build, version.Revision);
			
			log.Info(frameworkVersion);
		
			// log the timezone
			log.Info("Timezone = [" + TimeZone.CurrentTimeZone.StandardName + "]");
			
			log.Debug("Init from working folder [" + Environment.CurrentDirectory + "] ...");
			
			// Register log event handlers
			BaseLog.LogEvents = ApplicationContainer.Instance.ResolveConcrete<ILogEvents>();
			ApplicationContainer.Instance.ResolveConcrete<ILogEvents>().OnErrorLogged += HandleErrorLogged;
			
			// scan the baseSupportAssembly for implementors of IPlatformConfiguration
			Assembly supportAssembly = PlatformSupportAssembly;
			
			if(PlatformConfigurationAssembly != null)
			{
				supportAssembly = PlatformConfigurationAssembly;
			} 
			
			{
				// Stops at the first assignable type, so only one configuration is registered. If
				// no type matches, nothing is registered here.
				foreach(Type type in supportAssembly.GetTypes())
				{
					if(typeof(IPlatformConfiguration).IsAssignableFrom(type))
					{	
						log.Debug("Using " + type.Name + " as IPlatformConfiguration...");
						ApplicationContainer.Instance.RegisterTypeAsSingleton(typeof(IPlatformConfiguration), type);
						// RegisterTypes runs before IPlatformHost and IPlatformPathManager are
						// resolved below, so those resolves can rely on the registrations it
						// makes.
						ApplicationContainer.Instance.ResolveConcrete<IPlatformConfiguration>().RegisterTypes();
						log.Debug("Registered " + type.Name + " as IPlatformConfiguration");
						break;
					}
				}
			}
			
			
			// retrieve the platform host, we cannot resolve the IPlatformPathManager
			// until the host is ready.
			this.PlatformHost = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>();
		
			// Initialize paths 
			ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().InitializePaths();
			
			// allow device drivers, etc. to be de-activated via command line
			if (Environment.CommandLine.Contains("UnloadDMKexts"))
			{
				PlatformHost.UnloadDMKexts();
				// Returning here skips the culture setup, fingerprint logging and
				// ConfigureSpinnaker.
				return;
			}
			
			// grab your current thread
			Thread thread = Thread.CurrentThread;						
			
			// copy the CurrentCulture to the CurrentUICulture
			thread.CurrentUICulture = thread.CurrentCulture;
			
			log.Debug("CurrentCulture [" + thread.CurrentCulture + "] UICulture [" + thread.CurrentUICulture + "] Name [" + thread.Name + "]");
			
			// A failure to resolve or read the fingerprint is tolerated. It is logged as
			// NOFINGERPRINT and startup continues.
			try
			{
				log.Debug("FP = [" + ApplicationContainer.Instance.ResolveConcrete<IFingerprint>().FingerprintValue + "]");
			}	
			catch (Exception)
			{
				log.Debug("FP = NOFINGERPRINT");
			}
			
			ConfigureSpinnaker();
		}
		
		public virtual void StartServices()
		{
			
		}
		
		public virtual void MapEntities()
		{
		}
		
		/// <summary>
		/// Picks a physical address, preferring the value cached in MacCache.dat. If that file is
		/// missing or empty, any qualifying interface is accepted. Otherwise only an interface
		/// whose address equals the cached text is accepted. Whatever is chosen, including a
		/// generated GUID, is written back to the cache file.
		/// </summary>
		public string GetMacAddress()
		{
			String macAddress = null;
			String configuredMac = null;
		
			String macAddressPath = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetDataFilename("MacCache.dat");
			
			if(File.Exists(macAddressPath))
			{
				configuredMac = File.ReadAllText(macAddressPath);
			}
			try
			{
				NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
				foreach (NetworkInterface ni in nics)
				{
					NetworkInterfaceType type = ni.NetworkInterfaceType;
					
					// Adapters reported as not present are skipped before their type is even
					// considered.
					if(ni.OperationalStatus == OperationalStatus.NotPresent)
					{
						continue;
					}
					
					if(type == NetworkInterfaceType.Ethernet ||
						type == NetworkInterfaceType.Ethernet3Megabit ||
						type == NetworkInterfaceType.FastEthernetFx ||
						type == NetworkInterfaceType.FastEthernetT ||
						type == NetworkInterfaceType.GigabitEthernet ||
						type == NetworkInterfaceType.Wireless80211)
					{
						try
						{
							string mac = ni.GetPhysicalAddress().ToString();
							// With no cached value, each qualifying interface overwrites
							// macAddress, so the last one enumerated wins.
							if(string.IsNullOrEmpty(configuredMac) || mac == configuredMac)
							{
								macAddress = mac;
							}
						}
						catch (Exception e)
						{
							// A failure on one interface is logged and the loop continues with the
							// next.
							log.Info("Unable to get physical address of NIC - skipping [" + e.Message + "]");
						}
					}
				}
			}
			catch (Exception e)
			{
				log.Error("FlowBaseApplication.GetMacAddress error", e);
			}

			// If a valid mac was not found, generate
			// a GUID and use that string instead
			if(String.IsNullOrEmpty(macAddress) || macAddress.Length < 6)
			{
				// The "N" format gives 32 hex digits without hyphens, which always passes the
				// length check above.
				macAddress = Guid.NewGuid().ToString("N");
			}

			// Cache the mac in the file system in case we are
			// unable to detect the NIC in the future
			File.WriteAllText(macAddressPath, macAddress);

			return macAddress;
		}
		
		/// <summary>
		/// Assigning the host replays every queued message through ShowDeferredErrorMessage and
		/// then empties the queue. The backing field is static, so the host is shared by all
		/// instances.
		/// </summary>
		public IPlatformHost PlatformHost 
		{
			get 
			{
				return platformHost;
			}
			
			set 
			{
				platformHost = value;
				
				foreach(KeyValuePair<string, string> e in deferredErrorMessages) 
				{
					platformHost.ShowDeferredErrorMessage(e.Key, e.Value);
				}
				
				deferredErrorMessages.Clear();
			}
		}
		
		/// <summary>
		/// Shows the message at once if a host is set. Otherwise it queues the message until the
		/// PlatformHost setter replays it.
		/// </summary>
		public void EnqueueDeferredErrorMessage(string title, string body) 
		{
			if(platformHost == null) 
			{
				deferredErrorMessages[title] = body;
			}
			else 
			{
				platformHost.ShowDeferredErrorMessage(title, body);
			}
		}
		
		public void ConfigureSpinnaker()
		{
			// The guard flag is per instance. Configure() with no arguments reads log4net settings
			// from the application configuration file, and this must happen before the adapter is
			// initialised.
			if (!isSpinnakerConfigured)
			{
				Spinnaker.Core.SpinnakerConfiguration.LogLevel = Spinnaker.Core.SpinnakerLogLevel.TRACE;
				log4net.Config.XmlConfigurator.Configure();
				Spinnaker.Log4net.SpinnakerLog4netAdapter.Init();
				isSpinnakerConfigured = true;
			}
		}
		
		void HandleErrorLogged (Exception ex)
		{
		}
		
		#region PRIVATE MEMBERS
		
		private void ConfigureAppSettings()
		{
			log.Debug("Configuring app settings not implemented ...");			
		}
		private static IPlatformHost platformHost;
		private bool isSpinnakerConfigured = false;
		#endregion
	}
}
