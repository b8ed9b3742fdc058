using FluentNHibernate.Cfg.Db;
using NHibernate.Dialect;

namespace garviNo.Cornerstone.Hibernate
{
    /// <summary>
    /// The SQLite database setup of the Mobile scheme: SQLite's dialect spoken through the
    /// MonoSqliteDriver.
    /// </summary>
    public class CornerstoneSQLiteConfiguration : PersistenceConfiguration<CornerstoneSQLiteConfiguration>
    {
        public CornerstoneSQLiteConfiguration()
        {
            Driver<MonoSqliteDriver>();
            Dialect<SQLiteDialect>();
            // SQLite has no boolean type, so HQL true and false are written as 1 and 0.
            Raw("query.substitutions", "true=1;false=0");
        }

        /// <summary>
        /// A new configuration; the caller adds the connection string.
        /// </summary>
        public static CornerstoneSQLiteConfiguration Standard
        {
            get { return new CornerstoneSQLiteConfiguration(); }
        }
    }
}
