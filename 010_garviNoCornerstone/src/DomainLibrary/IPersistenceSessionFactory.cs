using System;

namespace garviNo.Cornerstone.DomainLibrary
{
	/// <summary>
	/// Creates sessions against the configured storage; Configure must run before CreateSession so
	/// the preferences and preloaded objects are in place.
	/// </summary>
	public interface IPersistenceSessionFactory
	{
		/// <summary>
		/// Yanks a new persistence session directly from the storage source.
		/// </summary>
		/// <returns></returns>
		IPersistenceSession CreateSession();

		/// <summary>
		/// So, for sessions that read from the storage source, this allows us to set preferences and objects that need to be in memory all the time so we can
		/// rely on them when we know they will be pre-loaded.  For example, the storage implementation may contain local singletons which correspond to entities
		/// in the storage source - things like Organization and License and TimeZone, that we usually need and would prefer not to read every time.
		/// </summary>
		/// <param name="scheme"></param>
		void Configure(PersistenceScheme scheme);
	}
}
