using System;
using System.Data.SqlClient;
using System.IO;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;
using garviNo.Cornerstone.InfrastructureUtility;

namespace garviNo.Cornerstone.Hibernate.NativeDatabaseSupport
{
    /// <summary>
    /// This class provides capabilities specific to using 
    /// SQL Server as the native database. The class is primarily
    /// used by various configuration and utility classes.
    /// </summary>
    public class SqlServerHibernateSupport : INativeDatabaseSupport
    {
        private static Utility.ILog log = ApplicationContainer.Instance.ResolveConcrete<Utility.ILogManager>().GetLogger(typeof(SqlServerHibernateSupport));

        /// <summary>
        /// Check to see if the database is currently available
        /// </summary>
        /// <returns>true if the database is available, otherwise false</returns>
        public bool IsDatabaseAvailable()
        {
            var retVal = false;
            try
            {
                using (var sqlConnection = new SqlConnection(ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>().DatabaseConnectionString))
                {
                    sqlConnection.Open();
                    retVal = true;
                }
            }
            catch (Exception exception)
            {
                log.Info("Database is not available", exception);
            }

            return retVal;
        }

        /// <summary>
        /// Execute a native command against the native database
        /// </summary>
        /// <param name="sqlCommand"></param>
        public void ExecuteCommand(string sqlCommand)
        {
            using (var sqlConnection = new SqlConnection(ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>().DatabaseConnectionString))
            {
                sqlConnection.Open();

                using (var sqlCmd = new SqlCommand(sqlCommand, sqlConnection))
                {
                    sqlCmd.ExecuteNonQuery();
                }

            }
        }

        /// <summary>
        /// Execute a sql file directly against the database
        /// </summary>
        /// <param name="filename"></param>
        public void ExecuteScript(string filename)
        {
            ExecuteScript(filename, string.Empty);
        }

        /// <summary>
        /// Execute a sql file directly against the database
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="scriptParameters"></param>
        public void ExecuteScript(string filename, string scriptParameters)
        {
            var scriptFailed = false;
            try
            {
                if (filename != null && DataFilePath != null)
                {
                    var filePath = Path.Combine(DataFilePath, filename);

                    if (File.Exists(filePath))
                    {
                        log.Info("Executing sql script [" + filePath + "]");
                        // The parameter block is prepended, so any variables it declares are in
                        // scope for the whole script text.
                        var text = scriptParameters + File.ReadAllText(filePath);
                        // Only lowercase "go" followed by CRLF is turned into a semicolon, so the
                        // whole file runs as one batch; "GO" in capitals or a "go" at the end of a
                        // file without a line break is left in the text.
                        text = text.Replace("go\r\n", ";");

                        using (var sqlConnection = new SqlConnection(ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>().DatabaseConnectionString))
                        {
                            sqlConnection.Open();

                            // The whole script runs in one transaction, so a failure partway
                            // leaves none of its statements applied.
                            using (var sqlTransaction = sqlConnection.BeginTransaction())
                            {

                                using (var sqlCmd = new SqlCommand(text, sqlConnection, sqlTransaction))
                                {
                                    // 300 seconds, in place of the SqlCommand default of 30, so
                                    // long upgrade scripts are not cut off.
                                    sqlCmd.CommandTimeout = 300; //Set to 5 minutes
                                    sqlCmd.ExecuteNonQuery();
                                }

                                sqlTransaction.Commit();
                            }

                        }

                    }
                    else
                    {
                        log.Info("Ignoring request to execute script [" + filePath + "] because it wasn't found");
                    }
                }
            }
            catch (Exception exception)
            {
                log.Error("Failed to execute script", exception);
                scriptFailed = true;
                throw;
            }
            finally
            {
                // The stored version is updated unless the post-generation script failed; a
                // script that is not found leaves nothing to apply.
                if (!scriptFailed && filename == "PostGenSchemaCommands.sql")
                {
                    UpdateDatabaseVersion();
                }
            }
        }

        private void ExecuteStatement(string sqlStatement)
        {
            using (var sqlConnection = new SqlConnection(ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>().DatabaseConnectionString))
            {
                sqlConnection.Open();

                using (var sqlCommand = new SqlCommand(sqlStatement, sqlConnection))
                {
                    sqlCommand.ExecuteNonQuery();
                }

            }
        }

        /// <summary>
        /// Get the Version of the application from the database
        /// </summary>
        /// <returns>version information</returns>
        public string GetDatabaseVersion()
        {
            var retVal = "0.0.0.0";

            if (DatabaseHasBeenCreated())
            {
                using (var sqlConnection = new SqlConnection(ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>().DatabaseConnectionString))
                {
                    sqlConnection.Open();

                    retVal = "1.0.0.0";

                    var versionCommand = "Select DatabaseVersion from ServerSettings";

                    try
                    {
                        using (var sqlCommand = new SqlCommand(versionCommand, sqlConnection))
                        {
                            if (sqlCommand.ExecuteScalar() != DBNull.Value)
                            {
                                retVal = sqlCommand.ExecuteScalar().ToString();
                            }
                        }
                    }
                    catch (Exception)
                    {
                        log.Info("Unable to retrieve DatabaseVersion from the ServerSettings, assuming default");
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Check to see if the database has been created?
        /// </summary>
        /// <returns>true if the database has been created, otherwise false</returns>
        public bool DatabaseHasBeenCreated()
        {
            bool retVal = false;
            // The presence of the 'None' privilege row is used as the marker that the schema and
            // seed data exist.
            var sql = "Select ID from Privilege where Name='None'";

            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>().DatabaseConnectionString))
                {
                    sqlConnection.Open();

                    using (SqlCommand sqlCmd = new SqlCommand(sql, sqlConnection))
                    {
                        // The cast throws when no row is found (null) or when ID is not a Guid;
                        // the catch below turns that into false.
                        System.Guid id = (System.Guid)sqlCmd.ExecuteScalar();

                        if (id != System.Guid.Empty)
                        {
                            retVal = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                log.Info("Database has not been created");
            }

            return retVal;
        }

        /// <summary>
        /// Replace the occurrence of the original id value with the new 
        /// id value in the specified table and column
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="origValue"></param>
        /// <param name="newValue"></param>
        public void ReplaceColumnIdValue(string tableName, string columnName, System.Guid origValue, System.Guid newValue)
        {
            // Table and column names go straight into the SQL text, so they must be trusted
            // identifiers. The Guids are written as quoted string literals.
            string updateStatement = "UPDATE "+tableName+" SET "+columnName+" = '"+GetSqlParameter(newValue)+"' WHERE "+columnName+" = '"+GetSqlParameter(origValue)+"'";
            ExecuteStatement(updateStatement);
        }

        /// <summary>
        /// Disable all constraints on the specified tables
        /// </summary>
        /// <param name="tableNames"></param>
        public void DisableConstraints(params string[] tableNames)
        {
            
            foreach (var tableName in tableNames)
            {
                // NOCHECK leaves these tables unchecked until EnableConstraints is called for the
                // same names. Rows written in between are not validated later, because CHECK
                // without WITH CHECK does not recheck existing data.
                string disableConstraints = "ALTER TABLE " + tableName + " NOCHECK CONSTRAINT ALL";
                ExecuteStatement(disableConstraints);
            }
        }


        /// <summary>
        /// Enable all constraints on the specified tables
        /// </summary>
        /// <param name="tableNames"></param>
        public void EnableConstraints(params string[] tableNames)
        {
            foreach (var tableName in tableNames)
            {
                string enableConstraints = "ALTER TABLE "+tableName+" CHECK CONSTRAINT ALL";
                ExecuteStatement(enableConstraints);
            }
        }

        private string GetSqlParameter(System.Guid identifier)
        {
            // Guid.ToString() with no format argument yields the "D" form, which has no braces, so
            // the Replace calls only matter if the format changes.
            return identifier.ToString().Replace("{", string.Empty).Replace("}", string.Empty);
        }


        /// <summary>
        /// Get or Set the DataFilePath. This is directory where the data files resides
        /// </summary>
        public string DataFilePath { get; set; }

        /// <summary>
        /// Upgrade the schema
        /// </summary>
        public void UpgradeSchema()
        {
            log.Debug("Upgrading schema...");

            // The order matters: pre-upgrade scripts run before the schema update, and
            // post-upgrade scripts run after it. The post step ends with UpdateDatabaseVersion
            // through the script hook.
            ExecutePreUpgradeTasks();
            ExecuteSchemaUpgrade();
            ExecutePostUpgradeTasks();

            log.Debug("Schema Upgrade Finished");
        }

        /// <summary>
        /// Execute a schema upgrade
        /// </summary>
        private void ExecuteSchemaUpgrade()
        {
            log.Debug("Upgrading Sql Server Database schema...");
            ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().UpdateSchema();
        }

        /// <summary>
        /// Execute any instructions before the schema is upgraded, loading
        /// the database with the pre schema generation upgrade tasks.
        /// </summary>
        private void ExecutePreUpgradeTasks()
        {
           log.Debug("Performing Pre-Upgrade tasks...");
            
            var attributes = ApplicationContainer.Instance.ResolveConcrete<ISchemaGenerationAttributes>();
            // The same container-resolved attributes object is changed here; if the container
            // returns a shared instance, this also changes what other holders see.
            attributes.IsUpgrade = true;
            attributes.SchemaGenerationEvent = SchemaGenerationEventType.PreSchemaGeneration;
            ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().LoadDatabaseWithData(false, attributes);
        }

        /// <summary>
        /// Execute any instructions after the schema is upgraded, loading
        /// the database with the post schema generation upgrade tasks.
        /// </summary>
        private void ExecutePostUpgradeTasks()
        {
            log.Debug("Performing Post-Upgrade tasks...");

            var attributes = ApplicationContainer.Instance.ResolveConcrete<ISchemaGenerationAttributes>();
            attributes.IsUpgrade = true;
            attributes.SchemaGenerationEvent = SchemaGenerationEventType.PostSchemaGeneration;
            ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().LoadDatabaseWithData(false, attributes);
        }

        /// <summary>
        /// Update the database version information
        /// </summary>
        private void UpdateDatabaseVersion()
        {
            log.Info("Updating the database version...");
            // The stored version becomes the running assembly's version, taken from the
            // repository's GetCornerstoneVersionInformation.
            var applicationProperties = DomainApplication.GetCornerstoneVersionInformation();

            string updateStatement = "UPDATE ServerSettings SET DatabaseVersion = @DatabaseVersion";
            try
            {
                using (var sqlConnection = new SqlConnection(ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>().DatabaseConnectionString))
                {
                    sqlConnection.Open();

                    using (var sqlTransaction = sqlConnection.BeginTransaction())
                    {

                        using (var sqlCommand = new SqlCommand(updateStatement, sqlConnection, sqlTransaction))
                        {
                            // With no WHERE clause, every ServerSettings row gets the same
                            // version.
                            sqlCommand.Parameters.AddWithValue("@DatabaseVersion", applicationProperties.ApplicationVersion ?? string.Empty);
                            sqlCommand.ExecuteNonQuery();
                        }

                        sqlTransaction.Commit();
                    }

                }
            }
            catch (Exception exception)
            {
                log.Error("Failed to update the database version", exception);
            }
        }


    }
}
