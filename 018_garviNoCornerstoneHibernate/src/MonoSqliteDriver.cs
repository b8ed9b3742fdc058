using NHibernate.Engine.Query.Sql;
using NHibernate.Driver;
using NHibernate.AdoNet;

namespace garviNo.Cornerstone.Hibernate
{
    /// <summary>
    /// A NHibernate Driver for using the MonoSqlite database provider.
    /// </summary>
    public class MonoSqliteDriver : ReflectionBasedDriver
    {
        /// <summary>
        /// Creates an instance of <see cref="MonoSqliteDriver" />.
        /// </summary>
        public MonoSqliteDriver()
            : base(
            "Mono.Data.Sqlite",
            "Mono.Data.Sqlite.SqliteConnection",
            "Mono.Data.Sqlite.SqliteCommand")
        {}

        /// <summary>
        /// The SQL parameter prefix is used in the SQL statement.
        /// </summary>
        /// <returns><c>true</c></returns>
        public override bool UseNamedPrefixInParameter
        {
            // Parameter names are sent with their "@" prefix.
            get { return true; }
        }

        /// <summary>
        /// Mono's named prefix is used in Sql statements.
        /// </summary>
        /// <returns><c>true</c></returns>
        public override bool UseNamedPrefixInSql
        {
            // Statements refer to parameters by "@name" rather than positional markers.
            get { return true; }
        }

        /// <summary>
        /// The parameter prefix is "@".
        /// </summary>
        public override string NamedPrefix
        {
            get { return "@"; }
        }

        public override bool SupportsMultipleOpenReaders
        {
            get
            {
                // return false for now as we are not sure that multiple readers don't 
                // cause locking issues (we should do performance tests first)
                // According to http://www.sqlite.org/cvstrac/wiki?p=MultipleReaders it is ok
                // to open multiple readers from multiples connection, BUT careful they only
                // query data, never UPDATE or INSERT
                return false;
            }
        }
    }
}
