/*
 * Runs raw SQL against the database behind the shared NHibernate session factory: single commands,
 * script files, version and availability probes, id replacement and foreign-key switching. Every
 * public command goes through Execute, which opens a fresh session, enlists the command in a
 * transaction and commits. Every probe goes through Query, which returns a scalar with no
 * transaction. Both build their commands with CreateCommand. UpgradeSchema orders the work:
 * pre-generation data tasks, the schema update, then post-generation tasks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using NHibernate;

namespace garviNo.Cornerstone.Hibernate.OracleHibernateSupport
{
	/// <summary>
	/// The commands, version checks and upgrade for an Oracle database, run on connections of the
	/// configured Hibernate session factory.
	/// </summary>
	public partial class OracleHibernateSupport
	{
		/// <summary>
		/// Resolved from the application container when the type is first used, so the container
		/// must already provide an ILogManager by then.
		/// </summary>
		private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(OracleHibernateSupport));

		public void ExecuteCommand(string sqlCommand)
		{
			// Runs with no parameters, in its own session and committed transaction.
			Execute(sqlCommand, null);
		}

		/// <summary>
		/// Reads the script from DataFilePath; a missing file is logged and ignored.
		/// </summary>
		public void ExecuteScript(string filename, string scriptParameters)
		{
			// A null filename or DataFilePath returns silently with nothing logged.
			if (filename == null || DataFilePath == null)
				return;

			string filePath = Path.Combine(DataFilePath, filename);
			if (File.Exists(filePath))
			{
				log.Info("Executing sql script [" + filePath + "]");
				// scriptParameters is prepended to the file text and both run as one command; a
				// null scriptParameters adds nothing, since C# concatenation treats null as empty.
				Execute(scriptParameters + File.ReadAllText(filePath), null);
			}
			else
				log.Info("Ignoring request to execute script [" + filePath + "] because it wasn't found");
		}

		public string GetDatabaseVersion()
		{
			string databaseVersion = "0.0.0.0";
			if (DatabaseHasBeenCreated())
			{
				databaseVersion = "1.0.0.0";
				try
				{
					object version = Query("SELECT DatabaseVersion FROM ServerSettings", null);
					if (version != null && version != DBNull.Value)
						databaseVersion = version.ToString();
				}
				catch (Exception)
				{
					log.Info("Unable to retrieve DatabaseVersion from the ServerSettings, assuming default");
				}
			}

			return databaseVersion;
		}

		public bool DatabaseHasBeenCreated()
		{
			try
			{
				Dictionary<string, object> parameters = new Dictionary<string, object> { { "name", "Administrator" } };
				// ExecuteScalar returns null when no row matches, so a missing role row, a missing
				// table or any other exception all mean not created.
				return Query("SELECT Id FROM CornerstoneRole WHERE Name = :name", parameters) != null;
			}
			catch (Exception ex)
			{
				log.Info("Database has not been created", ex);
				return false;
			}
		}

		public bool IsDatabaseAvailable()
		{
			try
			{
				using (ISession session = OpenSession())
				{
					// Opening a session and reading the connection state is the probe; any failure
					// to connect is logged and reported as false.
					return session.Connection.State == ConnectionState.Open;
				}
			}
			catch (Exception ex)
			{
				log.Info("Database is not available", ex);
				return false;
			}
		}

		public void ReplaceColumnIdValue(string tableName, string columnName, Guid origValue, Guid newValue)
		{
			// Both Guid values are bound as named parameters, and every row holding origValue is
			// updated in one committed transaction.
			Dictionary<string, object> parameters = new Dictionary<string, object> { { "newValue", newValue }, { "origValue", origValue } };
			Execute("UPDATE " + tableName + " SET " + columnName + " = :newValue WHERE " + columnName + " = :origValue", parameters);
		}

		public void DisableConstraints(params string[] tableNames)
		{
			SwitchConstraints("DISABLE", tableNames);
		}

		public void EnableConstraints(params string[] tableNames)
		{
			SwitchConstraints("ENABLE", tableNames);
		}

		public void UpgradeSchema()
		{
			log.Debug("Upgrading schema...");
			// Order matters: pre-generation tasks run before UpdateSchema and post-generation
			// tasks after it, each through the same data-loading path.
			RunUpgradeTasks(SchemaGenerationEventType.PreSchemaGeneration);
			ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().UpdateSchema();
			RunUpgradeTasks(SchemaGenerationEventType.PostSchemaGeneration);
			log.Debug("Schema Upgrade Finished");
		}

		private void RunUpgradeTasks(SchemaGenerationEventType schemaGenerationEvent)
		{
			ISchemaGenerationAttributes attributes = ApplicationContainer.Instance.ResolveConcrete<ISchemaGenerationAttributes>();
			// Marks the load as an upgrade for the given schema event before it is passed to
			// LoadDatabaseWithData.
			attributes.IsUpgrade = true;
			attributes.SchemaGenerationEvent = schemaGenerationEvent;
			ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().LoadDatabaseWithData(false, attributes);
		}

		/// <summary>
		/// Oracle switches foreign keys one by one, so each table's are looked up first.
		/// </summary>
		private void SwitchConstraints(string action, string[] tableNames)
		{
			foreach (string tableName in tableNames)
			{
				// Constraint names are collected fully and the reader and session closed before
				// any ALTER runs; each ALTER then gets its own session and transaction through
				// Execute.
				List<string> constraints = new List<string>();
				// constraint_type R selects referential (foreign key) constraints, and the table
				// name is upper-cased because Oracle's dictionary stores unquoted names that way.
				using (ISession session = OpenSession())
				using (IDbCommand command = CreateCommand(session, "SELECT constraint_name FROM user_constraints WHERE table_name = :tableName AND constraint_type = 'R'",
					new Dictionary<string, object> { { "tableName", tableName.ToUpperInvariant() } }))
				using (IDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
						constraints.Add(reader.GetString(0));
				}

				foreach (string constraint in constraints)
					Execute("ALTER TABLE " + tableName + " " + action + " CONSTRAINT " + constraint, null);
			}
		}

		private ISession OpenSession()
		{
			return HibernateUtilities.Instance.SessionFactory.OpenSession();
		}

		private IDbCommand CreateCommand(ISession session, string commandText, Dictionary<string, object> parameters)
		{
			IDbCommand command = session.Connection.CreateCommand();
			command.CommandText = commandText;
			// CommandTimeout is in seconds, so each command may run up to five minutes.
			command.CommandTimeout = 300;
			if (parameters != null)
			{
				// Parameter names are the SQL placeholders without the colon, such as name for
				// :name.
				foreach (KeyValuePair<string, object> parameter in parameters)
				{
					IDbDataParameter dbParameter = command.CreateParameter();
					dbParameter.ParameterName = parameter.Key;
					dbParameter.Value = parameter.Value;
					command.Parameters.Add(dbParameter);
				}
			}

			return command;
		}

		private void Execute(string commandText, Dictionary<string, object> parameters)
		{
			using (ISession session = OpenSession())
			using (NHibernate.ITransaction transaction = session.BeginTransaction())
			using (IDbCommand command = CreateCommand(session, commandText, parameters))
			{
				// The cast throws if the provider's command is not a DbCommand. An exception from
				// ExecuteNonQuery skips Commit and leaves through the using blocks.
				transaction.Enlist((System.Data.Common.DbCommand)command);
				command.ExecuteNonQuery();
				transaction.Commit();
			}
		}

		private object Query(string commandText, Dictionary<string, object> parameters)
		{
			using (ISession session = OpenSession())
			using (IDbCommand command = CreateCommand(session, commandText, parameters))
			{
				// Returns the first column of the first row, or null when there are no rows.
				return command.ExecuteScalar();
			}
		}
	}
}
