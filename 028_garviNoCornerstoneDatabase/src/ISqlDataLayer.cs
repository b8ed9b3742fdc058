/*
 * Abstracts a provider-specific data layer. It creates connections, adapters and parameters from
 * provider-neutral requests, fills DataSets and DataTables from a select command, clears
 * connection pools and bulk copies.
 */
using System.Data;

namespace garviNo.Cornerstone.Database
{
    public interface ISqlDataLayer
    {
        IDbConnection CreateDbConnection(string connectionString);

        IDbDataAdapter CreateDataAdapter();

        IDbDataParameter CreateParameter(ISqlParameterRequest parameterRequest);

        /// <summary>
        /// rowsAdded is an out count reported alongside the filled DataSet.
        /// </summary>
        DataSet FillDataSet(IDbCommand selectCmd, out int rowsAdded);

        DataSet FillDataSet(IDbCommand selectCmd, DataSetRequest request, out int rowsAdded);

        DataTable FillDataTable(IDbCommand selectCmd, out int rowsAdded);

        DataTable FillDataTable(IDbCommand selectCmd, DataTableRequest request, out int rowsAdded);

        int MaxQueriesPerOpenConnection
        {
            get;
        }

        void ClearConnectionPool(string connectionString);

        void ClearConnectionPool(IDbConnection cn);

        void BulkCopy(BulkCopyRequest request);
    }
}
