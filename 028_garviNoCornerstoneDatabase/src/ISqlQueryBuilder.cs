/*
 * Contract for assembling SQL text from select, from and where fragments; SqlQueryBuilder
 * implements it by plain concatenation.
 */
namespace garviNo.Cornerstone.Database
{
    public interface ISqlQueryBuilder
    {
        string SelectFields
        {
            get;
            set;
        }

        string FromClause
        {
            get;
            set;
        }

        string WhereClause
        {
            get;
            set;
        }

        string BuildSql();
    }
}
