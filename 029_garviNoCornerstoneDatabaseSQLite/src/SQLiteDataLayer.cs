/*
 * Provides SQLite-backed database access through Mono.Data.Sqlite, building Sqlite connections,
 * data adapters and parameters for the shared data-layer base. Each fill method casts the caller's
 * command to SqliteCommand, loads its results into a new DataSet or DataTable through a fresh
 * adapter, and returns the number of rows added through an out argument. Parameter creation copies
 * the request's settings onto a SqliteParameter and takes its DbType from this class's own map
 * when it has an entry, otherwise from the base class mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace garviNo.Cornerstone.Database.SQLite
{
    public class SQLiteDataLayer : SqlDataLayerBase, ISqlDataLayer
    {
        #region Global Variables
        /// <summary>
        /// Created empty in InitializeNativeParameterTypeMappings, and nothing shown adds entries,
        /// so every type check here finds no match and falls back to the base mapping.
        /// </summary>
        private Dictionary<SqlDataLayerDbType, DbType> nativeParameterTypes;
        #endregion

        #region Constructors
        public SQLiteDataLayer()
        {
            // The setter is private, so this value, set only here, is what callers read for the
            // object's lifetime.
            MaxQueriesPerOpenConnection = -1;
        }
        #endregion

        #region Properties
        public int MaxQueriesPerOpenConnection { get; private set; }
        #endregion

        #region Methods
        public IDbConnection CreateDbConnection(string connectionString)
        {
            return new SqliteConnection(connectionString);
        }
        public IDbDataAdapter CreateDataAdapter()
        {
            return new SqliteDataAdapter();
        }
        public DataSet FillDataSet(System.Data.IDbCommand selectCmd, out int rowsAdded)
        {
            DataSet ds = new DataSet();
            SqliteDataAdapter adapter = new SqliteDataAdapter();
            // The cast throws InvalidCastException when the command comes from another provider;
            // the command must already carry its connection and text.
            adapter.SelectCommand = (SqliteCommand)selectCmd;
            rowsAdded = adapter.Fill(ds);
            return ds;
        }
        public DataSet FillDataSet(System.Data.IDbCommand selectCmd, DataSetRequest request, out int rowsAdded)
        {
            DataSet ds = new DataSet();
            SqliteDataAdapter adapter = new SqliteDataAdapter();
            adapter.AcceptChangesDuringFill = request.AcceptChangesDuringFill;
            adapter.AcceptChangesDuringUpdate = request.AcceptChangesDuringUpdate;
            adapter.SelectCommand = (SqliteCommand)selectCmd;
            // Uses the DbDataAdapter overload that skips StartRecord rows and adds at most
            // MaxRecords rows into the table named TableName; for example, 20 and 10 load rows 21
            // to 30.
            rowsAdded = adapter.Fill(ds, request.StartRecord, request.MaxRecords, request.TableName);
            return ds;
        }
        public DataTable FillDataTable(System.Data.IDbCommand selectCmd, out int rowsAdded)
        {
            DataTable dt = new DataTable();
            SqliteDataAdapter adapter = new SqliteDataAdapter();
            adapter.SelectCommand = (SqliteCommand)selectCmd;
            rowsAdded = adapter.Fill(dt);
            return dt;
        }
        public DataTable FillDataTable(System.Data.IDbCommand selectCmd, DataTableRequest request, out int rowsAdded)
        {
            DataTable dt = new DataTable();
            SqliteDataAdapter adapter = new SqliteDataAdapter();
            adapter.AcceptChangesDuringFill = request.AcceptChangesDuringFill;
            adapter.AcceptChangesDuringUpdate = request.AcceptChangesDuringUpdate;
            adapter.SelectCommand = (SqliteCommand)selectCmd;
            // Uses the overload that takes the DataTable last, so this request carries no table
            // name.
            rowsAdded = adapter.Fill(request.StartRecord, request.MaxRecords, dt);
            return dt;
        }
        public void ClearConnectionPool(string connectionString)
        {
            // This connection is only built to name the pool for the connection string, and it is
            // never opened.
            SqliteConnection cn = new SqliteConnection(connectionString);
            ClearConnectionPool(cn);
        }
        public void ClearConnectionPool(IDbConnection cn)
        {
            SqliteConnection.ClearPool((SqliteConnection)cn);
        }
        public void BulkCopy(BulkCopyRequest request)
        {
            throw new NotImplementedException("The BulkCopy command has not been implemented within the SqlLiteDataLayer");
        }
        private void OpenConnection(IDbCommand cmd)
        {
            if (cmd.Connection.State != System.Data.ConnectionState.Open)
            {
                cmd.Connection.Open();
            }
        }
        protected override IDbDataParameter CreateNativeParameter(ISqlParameterRequest parameterRequest)
        {
            SqliteParameter p = new SqliteParameter();
            p.Direction = parameterRequest.Direction;
            p.ParameterName = parameterRequest.ParameterName;
            p.Size = parameterRequest.Size;
            p.SourceColumn = parameterRequest.SourceColumn;
            p.SourceVersion = parameterRequest.SourceVersion;
            p.Value = parameterRequest.Value;

            // A DbType comes from the native map only when it holds an entry for the type;
            // otherwise the base class chooses it.
            if (this.IsParameterTypeHandledNatively(parameterRequest.DataType))
            {
                p.DbType = GetNativeParameterDataType(parameterRequest.DataType);
            }
            else
            {
                p.DbType = base.GetParameterDataType(parameterRequest.DataType);
            }

            return p;
        }
        private DbType GetNativeParameterDataType(SqlDataLayerDbType dbType)
        {
            DbType dataType = default(DbType);
            if (this.nativeParameterTypes.ContainsKey(dbType))
            {
                dataType = this.nativeParameterTypes[dbType];
            }
            else
            {
                // Reached only when a caller skips the IsParameterTypeHandledNatively check,
                // because CreateNativeParameter checks it first.
                throw new ArgumentException("SQLiteDataLayer does not support parameters of type: " + dbType);
            }

            return dataType;

        }
        protected override void InitializeNativeParameterTypeMappings()
        {
            this.nativeParameterTypes = new Dictionary<SqlDataLayerDbType, DbType>();
        }
        protected override bool IsParameterTypeHandledNatively(SqlDataLayerDbType dbType)
        {
            return this.nativeParameterTypes.ContainsKey(dbType);
        }

        /// <summary>
        /// Explicit interface implementation, so callers that hold an ISqlDataLayer reach the base
        /// class's CreateParameter.
        /// </summary>
        IDbDataParameter ISqlDataLayer.CreateParameter(ISqlParameterRequest parameterRequest)
        {
            return base.CreateParameter(parameterRequest);
        }


        #endregion
    }
}
