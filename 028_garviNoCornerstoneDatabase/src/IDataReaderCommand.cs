/*
 * Adds reader-producing execution to the SQL command contract. SqlRepository resolves it, sets
 * Command, then calls ExecuteNullableDataReader with the session's behavior.
 */
using System.Data;

using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Database
{
    public interface IDataReaderCommand : ISqlDataCommand
    {
        void Execute(CommandBehavior commandBehavior);

        IDataReader ExecuteReader(CommandBehavior commandBehavior);

        INullableDataReader ExecuteNullableDataReader(CommandBehavior commandBehavior);

        IDataReader DataReader
        {
            get;
        }
    }
}
