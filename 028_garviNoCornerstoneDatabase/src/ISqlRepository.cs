/*
 * Repository contract bound to an ISqlSession. It exposes the session's connection, transaction
 * and command behavior, and returns name-addressable readers for SQL text.
 */
using System.Data;

namespace garviNo.Cornerstone.Database
{
	public interface ISqlRepository
    {
        ISqlSession Session
        {
            get;
            set;
        }

        IDbConnection Connection
		{
			get;
		}

		IDbTransaction Transaction
		{
			get;
		}

		CommandBehavior CommandBehavior
		{
			get;
		}

		INullableDataReader GetNullableDataReader(string sqlText);

		INullableDataReader GetNullableDataReader(string sqlText, IDbDataParameter[] parameters);
	}
}
