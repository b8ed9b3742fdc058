using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;
using garviNo.Cornerstone.InfrastructureUtility;
using MonoData = Mono.Data.Sqlite;
using Mono.Data.Sqlite;

namespace garviNo.Cornerstone.Hibernate.NativeDatabaseSupport
{
	public class SQLiteHibernateSupport : INativeDatabaseSupport
	{
		static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SQLiteHibernateSupport));

		/// <summary>
		/// Keyed by thread so each thread gets its own open connection; every access to this map
		/// must hold its lock, since threads add and remove entries concurrently.
		/// </summary>
		static Dictionary<Thread, SqliteConnection> connections = new Dictionary<Thread, SqliteConnection>();

		#region INativeDatabaseSupport Members

		// for right now, I'm going to have a connection for every thread
		void Connect()
		{
			lock (connections)
			{
				// Connect is idempotent per thread: a second call reuses the open connection, and
				// the first Disconnect on that thread closes it for all callers on the thread.
				if (!connections.ContainsKey(Thread.CurrentThread))
				{
					SqliteConnection connection = new SqliteConnection(ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>().DatabaseConnectionString);
					// If Open throws, nothing is added to the map, so later calls on this thread
					// retry.
					try
					{
						connection.Open();
					}
					catch
					{
						connection.Dispose();
						throw;
					}
					connections[Thread.CurrentThread] = connection;
				}
			}
		}

		/// <summary>
		/// This thread's connection, read under the map's lock.
		/// </summary>
		SqliteConnection CurrentConnection()
		{
			lock (connections)
				return connections[Thread.CurrentThread];
		}

		public bool IsDatabaseAvailable()
		{
			bool retVal = false;
			try
			{
				Connect();
				lock (connections)
				{
					// True only when Connect opened a connection without throwing; the connection
					// is closed again right after.
					if (connections.ContainsKey(Thread.CurrentThread))
						retVal = true;
				}
				Disconnect();
			}
			catch (Exception ex)
			{
				log.Error("Unable to determine if database is available", ex);
			}

			return retVal;
		}

		void Disconnect()
		{
			lock (connections)
			{
				if (connections.ContainsKey(Thread.CurrentThread))
				{
					SqliteConnection connection = connections[Thread.CurrentThread];
					connection.Close();
					connection.Dispose();
					connections.Remove(Thread.CurrentThread);
				}
			}
		}

		/// <summary>
		/// The folder of the database file; the scripts are read relative to the working directory.
		/// </summary>
		public string DataFilePath { get; set; }

		/// <summary>
		/// Rewrites one Guid with another in a column; the Guids travel as parameters.
		/// </summary>
		public void ReplaceColumnIdValue(string tableName, string columnName, Guid origValue, Guid newValue)
		{
			string commandText = "UPDATE " + tableName + " SET " + columnName + " = @newValue WHERE " + columnName + " = @origValue";
			ExecuteSQLCommand(commandText, "Failed to replace " + columnName + " in " + tableName,
				new SqliteParameter("@newValue", newValue), new SqliteParameter("@origValue", origValue));
		}

		/// <summary>
		/// SQLite checks foreign keys only on a connection that turns them on, and the connections
		/// opened here never do, so there is nothing to switch off.
		/// </summary>
		public void DisableConstraints(params string[] tableNames)
		{
			log.Debug("Foreign keys are not enforced on SQLite connections; nothing to disable");
		}

		public void EnableConstraints(params string[] tableNames)
		{
			log.Debug("Foreign keys are not enforced on SQLite connections; nothing to enable");
		}

		#region Schema Upgrade

		public void UpgradeSchema()
		{
			log.Debug("Upgrading schema...");

			// Order matters: pre-upgrade data tasks, then the schema update, then post-upgrade
			// tasks, each flagged as an upgrade.
			ExecutePreUpgradeTasks();
			ExecuteSchemaUpgrade();
			ExecutePostUpgradeTasks();

			log.Debug("Schema Upgrade Finished");
		}

		#endregion

		public void ExecuteCommand(string sqlCommand)
		{
			Connect();
			try
			{
				// Relies on Connect having just added this thread's entry; if Connect threw, the
				// lookup is skipped because the exception escapes before the try.
				SqliteConnection conn = CurrentConnection();
				using (SqliteTransaction trans = conn.BeginTransaction())
				{
					using (SqliteCommand command = new SqliteCommand(sqlCommand, conn, trans))
					{
						command.CommandTimeout = 300;
						command.ExecuteNonQuery();
					}
					trans.Commit();
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and swallowed, so callers cannot tell a failed command from
				// a successful one.
				log.Error("Error executing SQL [" + sqlCommand + "]", ex);
			}
			finally
			{
				Disconnect();
			}
		}

		public void ExecuteScript(string filename)
		{
			ExecuteScript(filename, string.Empty);
		}

		public void ExecuteScript(string filename, string scriptParameters)
		{
			try
			{
				if (filename != null)
				{
					if (File.Exists(filename))
					{
						log.Info("Executing sql script [" + filename + "]");
						string cmdText = File.ReadAllText(filename);
						Connect();
						try
						{
							SqliteConnection conn = CurrentConnection();
							using (SqliteTransaction trans = conn.BeginTransaction())
							{
								using (SqliteCommand command = new SqliteCommand(cmdText, conn, trans))
								{
									command.CommandTimeout = 300;
									command.ExecuteNonQuery();
								}
								trans.Commit();
							}
						}
						finally
						{
							Disconnect();
						}
					}
					else
						log.Info("Ignoring request to execute script [" + filename + "] because it wasn't found");
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a missing connection, is logged at info level and
				// swallowed.
				log.Info("Failed to execute script [" + filename + "] due to: " + ex.Message + " - this is usually normal");
			}
			finally
			{
				// Runs even when the script was missing or failed, so the version stamp and the
				// device cleanup still happen for this file name.
				if (filename == "PostGenSchemaCommands.sql")
				{
					UpdateDatabaseVersion();
					DeleteiPadDevices();
				}

			}
		}

		public string GetDatabaseVersion()
		{
			string databaseVersion = "0.0.0.0";

			if (DatabaseHasBeenCreated())
			{
				Connect();

				try
				{
					databaseVersion = "1.0.0.0";
					// This will throw an exception if not found
					try
					{
						using (SqliteCommand command = new SqliteCommand("Select DatabaseVersion from ServerSettings", CurrentConnection()))
						{
							if (command.ExecuteScalar() != System.DBNull.Value)
								databaseVersion = command.ExecuteScalar().ToString();
						}
					}
					catch (Exception)
					{
						log.Info("Unable to retrieve DatabaseVersion from the ServerSettings, assuming default");
					}
				}
				finally
				{
					Disconnect();
				}
			}

			return databaseVersion;
		}

		public bool DatabaseHasBeenCreated()
		{
			var databaseCreated = false;
			try
			{
				Connect();
				using (SqliteCommand command = new SqliteCommand("Select ID from CornerstoneRole where Name='Administrator'", CurrentConnection()))
				{
					// Guids are stored as text. A missing Administrator row yields null, and reading
					// it throws; that exception, like a missing table, means "not created".
					Guid id = new Guid(command.ExecuteScalar().ToString());

					if (id != Guid.Empty)
						databaseCreated = true;
				}
			}
			catch (Exception ex)
			{
				log.Info("Database has not been created", ex);
			}
			finally
			{
				Disconnect();
			}

			return databaseCreated;
		}

		/// <summary>
		/// Executes the schema update script
		/// </summary>
		private void ExecuteSchemaUpgrade()
		{
			log.Debug("Upgrading Database schema...");
			ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().UpdateSchema();
		}

		/// <summary>
		/// Executes the Pre Upgrade Tasks
		/// </summary>
		private void ExecutePreUpgradeTasks()
		{
			log.Debug("Performing Pre-Upgrade tasks...");

			ISchemaGenerationAttributes schemaGenerationAttributes = ApplicationContainer.Instance.ResolveConcrete<ISchemaGenerationAttributes>();
			schemaGenerationAttributes.IsUpgrade = true;
			schemaGenerationAttributes.SchemaGenerationEvent = SchemaGenerationEventType.PreSchemaGeneration;

			ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().LoadDatabaseWithData(false, schemaGenerationAttributes);
		}

		/// <summary>
		/// Executes the Post Upgrade Tasks
		/// </summary>
		private void ExecutePostUpgradeTasks()
		{
			log.Debug("Performing Post-Upgrade tasks...");

			ISchemaGenerationAttributes schemaGenerationAttributes = ApplicationContainer.Instance.ResolveConcrete<ISchemaGenerationAttributes>();
			schemaGenerationAttributes.IsUpgrade = true;
			schemaGenerationAttributes.SchemaGenerationEvent = SchemaGenerationEventType.PostSchemaGeneration;

			ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().LoadDatabaseWithData(false, schemaGenerationAttributes);
		}

		/// <summary>
		/// Updates the database version
		/// </summary>
		private void UpdateDatabaseVersion()
		{
			log.Info("Updating the database version...");
			IApplicationProperties versionInformation = DomainApplication.GetCornerstoneVersionInformation();
			string commandText = "UPDATE ServerSettings SET DatabaseVersion = @version";
			string errorText = "Failed to update the database version";
			// Writes the running application's version into every ServerSettings row; if the table
			// has no rows, nothing is stamped.
			ExecuteSQLCommand(commandText, errorText, new SqliteParameter("@version", versionInformation.ApplicationVersion));
		}

		/// <summary>
		/// Executes the specified SQL command.
		/// </summary>
		/// <param name="commandText">The command text.</param>
		/// <param name="errorText">The error text.</param>
		/// <param name="parameters">The command parameters.</param>
		private void ExecuteSQLCommand(string commandText, string errorText, params SqliteParameter[] parameters)
		{
			// While schema generation work holds a transaction on the Hibernate session, SQLite lets
			// no other connection write, so the command joins that transaction.
			HibernateDatabaseSession session = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().GetOpenSession() as HibernateDatabaseSession;
			if (session != null && session.Transaction != null)
			{
				try
				{
					using (SqliteCommand command = new SqliteCommand(commandText, (SqliteConnection)session.HibernateSession.Connection))
					{
						session.HibernateSession.Transaction.Enlist(command);
						command.Parameters.AddRange(parameters);
						command.ExecuteNonQuery();
					}
				}
				catch (Exception ex)
				{
					log.Error(errorText, ex);
				}
				return;
			}

			Connect();
			try
			{
				SqliteConnection conn = CurrentConnection();
				using (SqliteTransaction trans = conn.BeginTransaction())
				{
					using (SqliteCommand command = new SqliteCommand(commandText, conn, trans))
					{
						command.CommandTimeout = 300;
						// Parameters are added only when some are given, so plain commands such as
						// the device delete pass none.
						if (parameters != null && parameters.Length > 0)
							command.Parameters.AddRange(parameters);
						command.ExecuteNonQuery();
					}
					trans.Commit();
				}
			}
			catch (Exception ex)
			{
				log.Error(errorText, ex);
			}
			finally
			{
				Disconnect();
			}
		}

		/// <summary>
		/// Delete older iPad devices from the iPad 1.0.5
		/// </summary>
		private void DeleteiPadDevices()
		{
			// Skipped when DeviceEntity is not mapped, since the table may then not exist.
			if (HibernateUtilities.Instance.IsEntityMapped(typeof(DeviceEntity)))
			{
				log.Info("Deleting iPad device on the Admin's Device Management");
				var commandText = "DELETE FROM DeviceEntity WHERE DeviceSubType='iFish' OR DeviceSubType='SoftMobiLearner'";
				string errorText = "Failed to remove iPad devices";
				ExecuteSQLCommand(commandText, errorText);
			}
		}
		#endregion
	}
}
