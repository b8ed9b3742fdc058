/*
 * Manages the SQLite database file the desktop application works on: it finds, creates, opens and
 * deletes the file and reports when the database is usable. Creation builds the schema in a
 * scratch file under the temp folder, copies that file to the target path and then opens the copy.
 * Opening points the shared infrastructure settings at the file, reconfigures the persistence
 * session factory, upgrades the schema if needed and initializes the domain. Only after all of
 * that is IsDatabaseReady set, and AccessDatabase waits on this flag before it runs a caller's
 * delegate. DatabaseName or fixedDatabaseFilename must be set before DefaultDatabaseName is first
 * read, because that value is cached.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;
using garviNo.Cornerstone.InfrastructureUtility;
using garviNo.Cornerstone.Utility;
using SteamPunk.HostSystemUtility;

namespace garviNo.Desktop.Support
{
    public class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Upper bound on how long AccessDatabase waits for IsDatabaseReady before it throws.
        /// </summary>
        private const int DbAccessTimeoutSeconds = 30;
        /// <summary>
        /// Appended by CreateDatabase to names that lack it; the EndsWith check is case-sensitive,
        /// so "Lessons.S3DB" becomes "Lessons.S3DB.s3db".
        /// </summary>
        private const string DbExtension = ".s3db";

        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DatabaseService));
        /// <summary>
        /// Cache behind DefaultDatabaseName; once it is set, later changes to DatabaseName or
        /// fixedDatabaseFilename have no effect on this instance.
        /// </summary>
        private string defaultDatabaseName;

        /// <summary>
        /// This is a solution to enable specifying a specifc DB to use when an answer can use
        /// a custom displayed DB. Language Powerpoint usage does this.  
        /// </summary>
        public static string fixedDatabaseFilename;

        #region IDatabaseService Members

        /// <summary>
        /// Gets or sets the name of the database.  This must be a valid filename with extension.
        /// </summary>
        /// <value>The name of database.  Including extension</value>
        public string DatabaseName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Database is ready for access.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the Database is ready; otherwise, <c>false</c>.
        /// </value>
        public bool IsDatabaseReady { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether the database that will be opened by the DatabaseService will be used for
        /// either temporary or testing purposes.  If true the database will be deleted and created anew when opened.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [temporary database file]; otherwise, <c>false</c>.
        /// </value>
        public bool DatabaseIsTemporary { get; set; }

        #endregion

        /// <summary>
        /// Gets the name of the default database.
        /// </summary>
        /// <value>The name of the default database.</value>
        public string DefaultDatabaseName
        {
            get
            {
                // Computed on first read only. A non-null fixedDatabaseFilename is used as given;
                // otherwise DatabaseName is joined to the platform's default data folder, e.g.
                // "Lessons.s3db" becomes "<DefaultDataPath>\Lessons.s3db".
                if (defaultDatabaseName == null)
                {
                    if (fixedDatabaseFilename != null)
                    {
                        defaultDatabaseName = fixedDatabaseFilename;
                    }
                    else
                    {
                        defaultDatabaseName = Path.Combine(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().DefaultDataPath, DatabaseName);
                    }
                }
                return defaultDatabaseName;
            }
        }

        /// <summary>
        /// Creates a new database and ensures that database schema is accurate.
        /// </summary>
        /// <param name="name">The name of the database.</param>
        /// <param name="createTestData">if set to <c>true</c> it [creates test data].</param>
        public void CreateDatabase(string name, bool createTestData)
        {
            // GetTempPath ends with a separator, so plain concatenation gives a valid path such as
            // "<temp>\TempDB.s3db"; every creation reuses this one path.
            string tempdatabaseFileName = Path.GetTempPath() + "TempDB" + DbExtension;
            log.Debug("Creating temp database [" + tempdatabaseFileName + "]");
            try
            {
                if (!name.EndsWith(DbExtension))
                {
                    name += DbExtension;
                }

                // Only the file-name part is checked, so a long folder path does not count toward
                // the 128-character limit.
                if (!IsDatabaseNameLegal(Path.GetFileName(name)))
                {
                    throw new ArgumentException("The name \"" + name
                                                + "\" can't be used as a database name because it contains invalid punctuation or is too long");
                }

                if (!IsDatabaseNameLegal(Path.GetFileName(tempdatabaseFileName)))
                {
                    throw new ArgumentException("The name \"" + tempdatabaseFileName +
                                                "\" can't be used as a database name because it contains invalid punctuation or is too long");
                }

                // An existing target is deleted first because File.Copy without overwrite throws
                // when the destination exists.
                if (File.Exists(name))
                {
                    File.Delete(name);
                }

                // Removing any leftover scratch file means the schema is generated into an empty
                // database.
                if (File.Exists(tempdatabaseFileName))
                {
                    File.Delete(tempdatabaseFileName);
                }

                IInfrastructureSettings infrastructureSettings = ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>();

                // This settings object is shared, so this change redirects the persistence layer
                // to the scratch file until OpenDatabase points it at the copy.
                infrastructureSettings.DatabaseConnectionString = "Data Source=" + tempdatabaseFileName + ";Version=3;New=true;BinaryGUID=false";

                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().Configure(PersistenceScheme.Sqlite);
                log.Debug("creating database [" + tempdatabaseFileName + "] test data [" + createTestData + "]");
                // Builds the schema, and test data when createTestData is true, inside the scratch
                // file that the session factory was just configured for.
                ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().GenerateSchema(createTestData);
                log.Debug("copying database from [" + tempdatabaseFileName + "] to [" + name + "]");
                File.Copy(tempdatabaseFileName, name);
                // Opening the copy moves the connection string off the scratch file and sets
                // IsDatabaseReady.
                OpenDatabase(name);
            }
            catch (Exception exception)
            {
                log.Error("Error creating database", exception);
                // A bare throw keeps the original stack trace after the error has been logged.
                throw;
            }
        }

        public void DeleteDatabase()
        {
            // IsDatabaseReady and the current connection string are left unchanged.
            File.Delete(DefaultDatabaseName);
        }

        /// <summary>
        /// Opens the database with the specified name. if the database does not exist we throw an exception.
        /// </summary>
        /// <param name="name">The name of the database.</param>
        public void OpenDatabase(string name)
        {
            try
            {
                log.Debug("Opening database [" + name + "]");

                // Throws instead of creating a database; creation is left to CreateDatabase or
                // InitializeDefaultDatabase.
                if (!File.Exists(name))
                {
                    log.Debug("database [" + name + "] could not be found");
                    throw new ArgumentException("The database \"" + name + "\" could not be found");
                }

                IInfrastructureSettings infrastructureSettings = ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>();

                infrastructureSettings.DatabaseConnectionString = "Data Source=" + name + ";Version=3;New=true;BinaryGUID=false";

                log.Debug("ConnectionString set to [" + infrastructureSettings.DatabaseConnectionString + "]");

                // Must follow the connection-string change, so the session factory is rebuilt for
                // this file before any schema or domain work.
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().Configure(PersistenceScheme.Sqlite);
                log.Debug("NHibernate reconfigured");

                IApplicationProperties versionInformation = DomainApplication.GetCornerstoneVersionInformation();

                // When the stored version is behind, UpgradeSchema runs. Otherwise, and only with
                // a debugger attached, IDatabaseManager.UpdateSchema runs.
                if (versionInformation.DatabaseNeedsUpdate())
                {
                    log.Debug("Upgrading schema...");
                    ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>().UpgradeSchema();
                    log.Debug("Upgraded");
                }
                else if (Debugger.IsAttached)
                {
                    ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().UpdateSchema();
                }

                log.Debug("Initializing domain...");
                // Runs after any schema change, so the domain is initialized against the final
                // schema.
                ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().InitializeDomain();
                log.Debug("Initialized domain");

                // Set only here and only to true, so a failure above leaves the flag unchanged and
                // waiting callers time out.
                IsDatabaseReady = true;

                log.Info("database [" + name + "] is ready");
            }
            catch (Exception exception)
            {
                log.Error("Error opening database", exception);
                throw;
            }
        }

        /// <summary>
        /// Initializes the default database.
        /// </summary>
        public void InitializeDefaultDatabase()
        {
            log.Debug("Initializing default database");

            try
            {
                // A temporary database is deleted here, so the File.Exists check below fails and a
                // fresh default database is created.
                if (DatabaseIsTemporary && File.Exists(DefaultDatabaseName))
                {
                    log.Info("Deleting existing database because database is specified to be temporary");
                    File.Delete(DefaultDatabaseName);
                }

                if (File.Exists(DefaultDatabaseName))
                {
                    log.Debug("Default database found");
                    OpenDatabase(DefaultDatabaseName);
                }
                else
                {
                    log.Info("Default database not found in working directory, creating new default instance.");
                    CreateDefaultDatabase();
                }
            }
            catch (Exception exception)
            {
                log.Error("Default database could not be initialized", exception);
                throw;
            }
        }

        /// <summary>
        /// Creates the default database.
        /// </summary>
        private void CreateDefaultDatabase()
        {
            // The host's GenerateTestData setting decides whether the new default database gets
            // test data.
            CreateDatabase(ApplicationContainer.Instance.ResolveConcrete<IHostSettings>().GenerateTestData);
            log.Info("New default database created.");
        }

        /// <summary>
        /// Creates the database.
        /// </summary>
        /// <param name="createTestData">if set to <c>true</c> create test data.</param>
        private void CreateDatabase(bool createTestData)
        {
            CreateDatabase(DefaultDatabaseName, createTestData);
        }

        /// <summary>
        /// Determines whether name of the specified database is legal name.
        /// </summary>
        /// <param name="name">The name we want to check.</param>
        /// <returns>true if the given name is a valid filename and false otherwise.</returns>
        private static bool IsDatabaseNameLegal(string name)
        {
            // Returns false for null or empty input, for names of 128 characters or more (so at
            // most 127), and for any character in Path.GetInvalidFileNameChars; on Windows
            // "a:b.s3db" is rejected because of the colon.
            bool legalname = !string.IsNullOrEmpty(name);
            if (legalname)
            {
                legalname = name.Length < 128;
                if (legalname)
                {
                    char[] invalidChars = Path.GetInvalidFileNameChars();
                    foreach (char c in invalidChars)
                    {
                        if (name.Contains(c))
                        {
                            legalname = false;
                            break;
                        }
                    }
                }
            }

            return legalname;
        }

         /// <summary>
        /// Accesses the database.
        /// </summary>
        /// <param name="dbAccess">The delegate that will be executed when the database becomes ready.</param>
        /// <exception cref="System.Exception">Thrown if database access is taking too long.</exception>
        public void AccessDatabase(AccessDatabaseMethod dbAccess)
        {
            var waitStartTime = DateTime.Now;
            // Polls every 10 ms for up to 30 seconds, measured on the local clock. The debug line
            // is written on each pass, so a full timeout logs about 3,000 lines.
            while (!IsDatabaseReady && DateTime.Now.Subtract(waitStartTime).TotalSeconds < DbAccessTimeoutSeconds)
            {
                log.Debug("Waiting for database to become ready...");
                Thread.Sleep(10);
            }

            // Checked again after the loop, because the loop also ends when the time runs out.
            if (!IsDatabaseReady)
            {
                log.Error("Database timeout.  Database did not become ready prior to timeout.");
                throw new Exception("Database timeout.");
            }

            // Runs on the caller's thread with no lock held, so it is not kept apart from other
            // callers or from a later OpenDatabase.
            dbAccess();
        }
    }
}
