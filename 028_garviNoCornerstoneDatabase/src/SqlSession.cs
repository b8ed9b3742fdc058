/*
 * Holds the connection, transaction and command behavior that SqlSessionManager fills in. It
 * resolves repositories from the application container and injects itself, so those repositories
 * share this state.
 */
using System;
using System.Data;

using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Database
{
    public class SqlSession : ISqlSession
    {
        public SqlSession()
        {
        }

        #region ISqlSession Members

        public IDbConnection Connection
        {
            get;
            set;
        }

        public IDbTransaction Transaction
        {
            get;
            set;
        }

        public CommandBehavior CommandBehavior
        {
            get;
            set;
        }

        public T ResolveRepository<T>()
        {
            var repo = ApplicationContainer.Instance.ResolveConcrete<T>();

            // Any resolved type that is not an ISqlRepository is rejected with ArgumentException
            // after resolution, so T must name a repository type. Every repository this session
            // resolves receives the same session instance.
            if ((repo as ISqlRepository) != null)
            {
                var sqlRepo = (ISqlRepository)repo;
                sqlRepo.Session = this;
            }
            else
            {
                throw new ArgumentException("SqlSession is unable to retrieve the specified repository. The repository " +
                                            "must be an instance of an ISqlRepository.");
            }

            return repo;
        }

        #endregion
    }
}
