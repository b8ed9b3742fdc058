/*
 * Declares how the desktop creates, opens, deletes and reaches its database, with a ready flag, a
 * name and a temporary flag.
 */
namespace garviNo.Desktop.Support
{
    /// <summary>
    /// Encapsulates the database creation
    /// and access model.
    /// </summary>
    public delegate void AccessDatabaseMethod();

    public interface IDatabaseService
    {
        bool IsDatabaseReady { get; }

        void InitializeDefaultDatabase();

        void CreateDatabase(string name, bool createTestData);
        void DeleteDatabase();
        void OpenDatabase(string name);

        /// <summary>
        /// Database work is handed over as a parameterless AccessDatabaseMethod delegate rather
        /// than run directly.
        /// </summary>
        void AccessDatabase(AccessDatabaseMethod dbAccess);

        string DatabaseName { get; set; }
        bool DatabaseIsTemporary { get; set; }
    }
}
