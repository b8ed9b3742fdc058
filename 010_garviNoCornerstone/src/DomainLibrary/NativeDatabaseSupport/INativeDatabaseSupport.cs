using System;

namespace garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport
{
	public interface INativeDatabaseSupport
	{
	    /// <summary>
	    /// The path to the data file on disk, where applicable.
	    /// </summary>
	    string DataFilePath { get; set; }

	    /// <summary>
		/// As this is a native handler, it is important to consider that the only supported use of this API is single command execution with no chaining,
		/// and if the command is not SELECT, nothing is returned
		/// </summary>
		/// <param name="sqlCommand"></param>
		void ExecuteCommand(string sqlCommand);

		/// <summary>
		/// Execute a script.
		/// </summary>
		/// <param name="filename"></param>
		void ExecuteScript(string filename);
        /// <summary>
        /// Execute a script file with string parameters
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="scriptParameters"></param>
	    void ExecuteScript(string filename, string scriptParameters);

		/// <summary>
		/// Returns the schema version recorded in the database as a string; it is compared against
		/// the version the application expects.
		/// </summary>
		string GetDatabaseVersion();

		/// <summary>
		/// Return true if the database has been created.  Which database?  Specified by outer code.
		/// </summary>
		/// <returns></returns>
		bool DatabaseHasBeenCreated();

		bool IsDatabaseAvailable();

		/// <summary>
		/// Rewrites every occurrence of one Guid with another in a single column, which supports
		/// ChangeEntityId during data migration.
		/// </summary>
		void ReplaceColumnIdValue(string tableName, string columnName, Guid origValue, Guid newValue);

		/// <summary>
		/// Disable and Enable should come in pairs around bulk edits such as id replacement; if
		/// Enable is left out, constraints stay off.
		/// </summary>
		void DisableConstraints(params string[] tableNames);

		void EnableConstraints(params string[] tableNames);

        /// <summary>
        /// Applies any pending schema upgrades to the existing database.
        /// </summary>
        void UpgradeSchema();
	}
}
