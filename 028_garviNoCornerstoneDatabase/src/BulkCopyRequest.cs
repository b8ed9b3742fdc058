/*
 * Carries a bulk copy's source rows, its destination table name, and the connection and
 * transaction it runs on.
 */
namespace garviNo.Cornerstone.Database
{
    using System.Data;

    public class BulkCopyRequest
    {
        public BulkCopyRequest()
        {

        }

        public DataTable SourceTable { get; set; }

        public string DestinationTable { get; set; }

        public IDbTransaction Transaction { get; set; }

        public IDbConnection Connection { get; set; }
    }
}
