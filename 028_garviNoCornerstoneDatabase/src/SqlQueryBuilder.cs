/*
 * Builds a SQL string from three optional clauses: select, from and where. Each clause appears
 * only when its property is non-empty and ends with a trailing space.
 */
namespace garviNo.Cornerstone.Database
{
    public class SqlQueryBuilder : ISqlQueryBuilder
    {
        public SqlQueryBuilder()
        {
        }

        #region ISqlQueryBuilder Members

        public string SelectFields
        {
            get;
            set;
        }

        public string FromClause
        {
            get;
            set;
        }


        public string WhereClause
        {
            get;
            set;
        }

        public string BuildSql()
        {
            // Example: SelectFields "id", FromClause "users" and an empty WhereClause give "select
            // id from users " with a trailing space. If all three are empty, the result is an
            // empty string.
            string s = $"{GenerateSelect()}{GenerateFrom()}{GenerateWhere()}";

            return s;
        }

        string GenerateSelect()
        {
            string sql = string.Empty;

            // Null and empty both skip the clause; whitespace-only text still produces one.
            if (!string.IsNullOrEmpty(this.SelectFields))
            {
                sql = $"select {this.SelectFields} ";
            }

            return sql;
        }

        string GenerateFrom()
        {
            string sql = string.Empty;

            if (!string.IsNullOrEmpty(this.FromClause))
            {
                sql = $"from {this.FromClause} ";
            }

            return sql;
        }

        string GenerateWhere()
        {
            string sql = string.Empty;

            if (!string.IsNullOrEmpty(this.WhereClause))
            {
                sql = $"where {this.WhereClause} ";
            }

            return sql;
        }

        #endregion
    }

}
