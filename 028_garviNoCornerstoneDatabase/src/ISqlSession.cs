/*
 * Carries the connection, the optional transaction and the command behavior for one unit of work,
 * and passes them to the repositories it resolves.
 */
using System.Data;

namespace garviNo.Cornerstone.Database
{
    public interface ISqlSession
    {
        IDbConnection Connection
        {
            get;
            set;
        }

        IDbTransaction Transaction
        {
            get;
            set;
        }

        CommandBehavior CommandBehavior
        {
            get;
            set;
        }

        T ResolveRepository<T>();
    }
}
