/*
 * Base command contract: a settable IDbCommand, its connection and command type, and a
 * parameterless Execute that IDataReaderCommand extends with reader variants.
 */
using System.Data;

namespace garviNo.Cornerstone.Database
{
    public interface ISqlDataCommand
    {
        IDbCommand Command
        {
            get;
            set;
        }

        IDbConnection Connection
        {
            get;
            set;
        }

        IDataParameterCollection Parameters
        {
            get;
        }

        CommandType CommandType
        {
            get;
            set;
        }

        void Execute();
    }
}
