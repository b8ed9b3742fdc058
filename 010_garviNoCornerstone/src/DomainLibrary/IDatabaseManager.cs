using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// A database manager is responsible for implementing any routines that manipulate the database schema or data.
    /// Different underlying database technologies will implement these differences.
    /// </summary>
    public interface IDatabaseManager
    {
        /// <summary>
        /// Generate the entire schema and optionally populate with desired test data.
        /// </summary>
        /// <param name="createTestData">Whether or not test data should be written to the database new schema.</param>
        void GenerateSchema(bool createTestData);

        /// <summary>
        /// Update the schema to incorporate any updates.  If there is no new schema, this results in no schema changes.  This function generally
        /// refactors the schema.
        /// </summary>
        void UpdateSchema();

        /// <summary>
        /// Load the database with data in our standard data files.  This will not affect the schema.
        /// </summary>
        /// <param name="createTestData">Whether or not to include the test data.</param>
        void LoadDatabaseWithData(bool createTestData);

		/// <summary>
		/// Less used.  Much like [LoadDatabaseWithData]
		/// </summary>
		/// <param name="createTestData"></param>
		/// <param name="schemaAttributes"></param>
		void LoadDatabaseWithData(bool createTestData, ISchemaGenerationAttributes schemaAttributes);

		/// <summary>
		/// Log the system integrator in with the administrator@domain credentials.  I.e. authorize them.  Also creates a default organization.
		/// </summary>
		void InitializeDomain();

        /// <summary>
        /// Checks to see whether the system has been initialized for use.  Initialization includes (via DatabaseManagerFactory) checking that the database exists, its
        /// version is correct, and that there is a system integrator.  
        /// For use by consumers of the DomainLibrary.  
        /// </summary>
        bool IsApplicationInitialized { get; }

		/// <summary>
		/// Should Validation be performed in SetProperty methods?
		/// </summary>
		bool ShouldValidatePropertySet { get; set; }
    }
}
