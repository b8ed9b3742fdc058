using garviNo.Cornerstone.DomainLibrary;


namespace garviNo.Cornerstone.Repositories
{
	/// <summary>
	/// Simple manager for turning on and off saving of entities
	/// </summary>
	public class MemoryDatabaseManager : BaseDatabaseManager
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public MemoryDatabaseManager()
		{
			// Both flags are set at once, so the in-memory manager counts as ready and entities
			// check values when they are set.
			isApplicationInitialized = true;
			shouldValidatePropertySet = true;
		}

		/// <summary>
		/// Schema generation - stock on purpose
		/// </summary>
		/// <param name="createTestData">Generate test data</param>
		public override void GenerateSchema( bool createTestData )
		{
			// This override only calls the base method, so behaviour is the same as
			// BaseDatabaseManager.
			base.GenerateSchema( createTestData );
		}

		/// <summary>
		/// Initializes the domain - stock on purpose
		/// </summary>
		public override void InitializeDomain()
		{
			base.InitializeDomain();
		}
	}
}
