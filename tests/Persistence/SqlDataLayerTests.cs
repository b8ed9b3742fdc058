/*
 * Exercises the SQL data layer on SQLite. The constructor registers the data layer, session,
 * parameter and reader types in the shared container, with a connection string naming this
 * instance's temp file, and Dispose deletes that file. xUnit builds a new instance for each test,
 * so each test gets its own database. WriteScores creates a Score table with three rows, one with
 * a null Points value, inside a transacted session. The tests then read that table back through
 * the nullable reader, page through it with DataTableCommand, and check that an exception inside
 * DoTransactedWork undoes a delete. The "Container" collection keeps these tests from running in
 * parallel with other tests in that collection.
 */
using System;
using System.Data;
using System.IO;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Database;
using garviNo.Cornerstone.Database.SQLite;
using garviNo.Cornerstone.InfrastructureUtility;
using garviNo.Cornerstone.Utility;
using Xunit;

namespace Tests.Persistence
{
    /// <summary>
    /// The SQL data layer (028) on SQLite (029), each test on its own database file.
    /// </summary>
    [Collection("Container")]
    public class SqlDataLayerTests : IDisposable
    {
        /// <summary>
        /// This is a field initialiser, so each test instance, and therefore each test, gets a
        /// different file name.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "sqllayer-" + Guid.NewGuid() + ".s3db");

        public SqlDataLayerTests()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            c.RegisterTypeAsSingleton(typeof(ILogManager), typeof(garviNo.Cornerstone.Log4NetWrapper.LogManagerWrapper));
            c.RegisterInstanceAsSingleton<IInfrastructureSettings>(new InfrastructureSettings { DatabaseConnectionString = "Data Source=" + file + ";Version=3;New=true;BinaryGUID=false" });
            c.RegisterTypeAsSingleton(typeof(ISqlDataLayer), typeof(SQLiteDataLayer));
            c.RegisterTypeAsSingleton(typeof(ISqlSessionManager), typeof(SqlSessionManager));
            c.RegisterTypeAsNormalInstance(typeof(ISqlSession), typeof(SqlSession));
            c.RegisterTypeAsNormalInstance(typeof(ISqlParameterRequest), typeof(SqlParameterRequest));
            c.RegisterTypeAsNormalInstance(typeof(IDataReaderCommand), typeof(DataReaderCommand));
            c.RegisterTypeAsNormalInstance(typeof(INullableDataReader), typeof(NullableDataReader));
            c.RegisterTypeAsNormalInstance(typeof(SqlRepository), typeof(SqlRepository));
        }

        public void Dispose()
        {
            File.Delete(file);
        }

        /// <summary>
        /// The command is bound to the session's connection and transaction. Statements run inside
        /// DoTransactedWork therefore belong to its transaction and are undone with it.
        /// </summary>
        private static void Run(ISqlSession session, string sql, params IDbDataParameter[] parameters)
        {
            IDbCommand command = SqlUtilities.CreateDbCommand(sql, session.Connection, session.Transaction);
            foreach (IDbDataParameter parameter in parameters)
                command.Parameters.Add(parameter);
            command.ExecuteNonQuery();
        }

        private static IDbDataParameter Parameter(SqlDataLayerDbType type, string name, object value)
        {
            return SqlUtilities.CreateParameter(ParameterDirection.Input, type, name, value);
        }

        private void WriteScores()
        {
            ApplicationContainer.Instance.ResolveConcrete<ISqlSessionManager>().DoTransactedWork(session =>
            {
                Run(session, "CREATE TABLE Score (Name TEXT, Points INTEGER)");
                // The rows are Ada with 90, Bo with DBNull.Value and Cy with 70. The object cast
                // lets one array hold both an int and DBNull.Value.
                foreach (var row in new[] { Tuple.Create("Ada", (object)90), Tuple.Create("Bo", (object)DBNull.Value), Tuple.Create("Cy", (object)70) })
                    Run(session, "INSERT INTO Score (Name, Points) VALUES (@name, @points)",
                        Parameter(SqlDataLayerDbType.String, "@name", row.Item1), Parameter(SqlDataLayerDbType.Int32, "@points", row.Item2));
            });
        }

        [Fact]
        public void RowsWrittenInATransactionAreReadBackThroughTheNullableReader()
        {
            WriteScores();

            string names = "";
            // Starting at -1 rather than null means the later Assert.Null can pass only if the
            // reader really returned null for Bo.
            int? boPoints = -1;
            ApplicationContainer.Instance.ResolveConcrete<ISqlSessionManager>().DoSessionWork(session =>
            {
                SqlRepository repository = session.ResolveRepository<SqlRepository>();
                // @skip removes Cy, and ORDER BY Name returns Ada and then Bo, so names ends up as
                // "AdaBo".
                INullableDataReader reader = repository.GetNullableDataReader("SELECT Name, Points FROM Score WHERE Name <> @skip ORDER BY Name",
                    new[] { Parameter(SqlDataLayerDbType.String, "@skip", "Cy") });
                while (reader.Read())
                {
                    names += reader.GetString("Name");
                    if (reader.GetString("Name") == "Bo")
                        boPoints = reader.GetNullableInt32("Points");
                }
                // The reader is closed inside the session work, before the session ends.
                reader.Close();
            });

            Assert.Equal("AdaBo", names);
            Assert.Null(boPoints);
        }

        [Fact]
        public void DataTableCommandPagesThroughTheRows()
        {
            WriteScores();

            // As the asserts show, the arguments 1 and 2 skip the first ordered row (Ada) and take
            // the next two, Bo and Cy.
            var command = new DataTableCommand("SELECT Name FROM Score ORDER BY Name", 1, 2);
            command.Execute();

            Assert.Equal(2, command.RowsAdded);
            Assert.Equal("Bo", command.DataTable.Rows[0]["Name"]);
            Assert.Equal("Cy", command.DataTable.Rows[1]["Name"]);
        }

        [Fact]
        public void FailedWorkIsRolledBack()
        {
            WriteScores();

            // Assert.Throws proves that DoTransactedWork lets the exception from the work escape,
            // after the DELETE has already run in the transaction.
            Assert.Throws<InvalidOperationException>(() => ApplicationContainer.Instance.ResolveConcrete<ISqlSessionManager>().DoTransactedWork(session =>
            {
                Run(session, "DELETE FROM Score");
                throw new InvalidOperationException("work fails after the delete");
            }));

            // This command takes no session argument. A count of 3 shows that the earlier delete
            // was rolled back along with the failed work.
            var command = new DataTableCommand("SELECT Name FROM Score");
            command.Execute();
            Assert.Equal(3, command.RowsAdded);
        }
    }
}
