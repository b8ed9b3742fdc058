/*
 * Copies a DataTable into a named destination table inside one transaction on a newly created
 * connection. It hands the request to the resolved data layer and commits only if that call
 * returns without error.
 */
namespace garviNo.Cornerstone.Database
{
    using System;
    using System.Data;

    public class BulkCopyCommand : SqlDataCommand
    {
        public BulkCopyCommand() : this(new BulkCopyRequest()) { }
      
        public BulkCopyCommand(DataTable srcTable, string destinationTableName)
            : this(new BulkCopyRequest() { DestinationTable=destinationTableName, SourceTable=srcTable}) { }

        public BulkCopyCommand(BulkCopyRequest request)
        {
            this.Request = request; 
        }

        public BulkCopyRequest Request { get; set; }

        public override void Execute()
        {
            using (IDbConnection dbConnection = SqlUtilities.CreateDbConnection())
            {
                dbConnection.Open();
                using (IDbTransaction transaction = dbConnection.BeginTransaction())
                {
                    // The request carries the open connection and transaction so that the data
                    // layer's copy joins this transaction.
                    this.Request.Connection = dbConnection;
                    this.Request.Transaction = transaction;

                    try
                    {
                        dataLayer.BulkCopy(this.Request);

                        transaction.Commit();
                    }
                    catch (Exception)
                    {
                        // Any failure rolls back the whole copy and then rethrows the original
                        // exception.
                        transaction.Rollback();
                        throw;
                    }
                }
                dbConnection.Close();
            }
        }
    }
}
