/*
 * Saves usage records through a repository resolved from the application container, inside
 * read-write transactions from the persistence session manager. Every Add and AddDistinct overload
 * passes its records on to the array form, which does nothing unless EnableUsageLogging is true.
 * AddDistinct also skips any record whose combined context and detail text this instance has
 * already saved. EnableUsageLogging reads AllowStatisticsCollection from the first product
 * registration, and stops querying once one is found.
 */
using System.Collections.Generic;

using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Starfish.UsageReporting
{
	public class UsageLog : IUsageLog
	{
		private bool enableUsageLogging;
		private bool hasOptedIn;
		/// <summary>
		/// Keys are the four context and detail values joined together. The map lives as long as
		/// this instance and is never cleared, so records are distinct only within one instance.
		/// </summary>
		private Dictionary<string, IUsage> distinctSessionCache = new Dictionary<string, IUsage>();
		private readonly IUsageRepository repository = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();

		public UsageLog()
		{
		}

		public void Add(IUsage usage)
		{
			this.Add(new IUsage[] { usage });
		}

		public void Add(List<IUsage> usagelist)
		{
			this.Add(usagelist.ToArray());
		}

		public void Add(params IUsage[] usagearray)
		{
			// Reading this property may open its own transaction to look up registrations before
			// the transaction below.
			if (this.EnableUsageLogging)
			{
				ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork
				(
					garviNo.Cornerstone.DomainLibrary.SessionType.ReadAndWrite,
					session =>
					{
						foreach (IUsage usage in usagearray)
							this.repository.Save(usage);
					}
				);
			}
		}

		public void AddDistinct(IUsage usage)
		{
			this.AddDistinct(new IUsage[] { usage });
		}

		public void AddDistinct(List<IUsage> usagelist)
		{
			this.AddDistinct(usagelist.ToArray());
		}

		public void AddDistinct(IUsage[] usagearray)
		{
			if (this.EnableUsageLogging)
			{
				ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork
				(
					garviNo.Cornerstone.DomainLibrary.SessionType.ReadAndWrite,
					session =>
					{
						foreach (IUsage usage in usagearray)
						{
							// Example: context SESSIONID/42 with detail SESSION_NAME/Math gives
							// the key SESSIONID42SESSION_NAMEMath. A later record with the same
							// four values, even in this same array, is skipped.
							if (!distinctSessionCache.ContainsKey(string.Format("{0}{1}{2}{3}", usage.ContextKey, usage.ContextValue, usage.DetailKey, usage.DetailValue)))
							{
								this.repository.Save(usage);
								// The key is cached only after Save returns, so a record whose
								// Save throws is not remembered.
								distinctSessionCache.Add(string.Format("{0}{1}{2}{3}", usage.ContextKey, usage.ContextValue, usage.DetailKey, usage.DetailValue), usage);
							}
						}
					}
				);
			}
		}

		public bool EnableUsageLogging
		{
			get
			{
				if (!hasOptedIn)
				{
					IProductRegistration reg = null;
					ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork
					(
						garviNo.Cornerstone.DomainLibrary.SessionType.ReadAndWrite,
						session =>
						{
							IProductRegistrationRepository productRegistrationRepository = ApplicationContainer.Instance.ResolveConcrete<IProductRegistrationRepository>();
							foreach (IProductRegistration registration in productRegistrationRepository.GetAll())
							{
								reg = registration;
								break;
							}
						}
					);
					// If no registration exists, nothing is cached: the field keeps its current
					// value and the next read queries again.
					if (reg != null)
					{
						this.enableUsageLogging = reg.AllowStatisticsCollection;
						this.hasOptedIn = true;
					}
				}

				return this.enableUsageLogging;
			}
			set
			{
				// Until a registration is found, the getter's lookup can overwrite this value.
				// After that, a value set here stays.
				this.enableUsageLogging = value;
			}
		}
	}
}
