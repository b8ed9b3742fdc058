/*
 * Lets a repository run SQL on the connection and transaction of the session that resolved it,
 * returning an INullableDataReader. Session must be set before use, as
 * SqlSession.ResolveRepository does. Each property reads through it, so a null Session throws
 * NullReferenceException.
 */
using System.Data;

using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Database
{
	public class SqlRepository : ISqlRepository
	{
		public SqlRepository()
		{
		}

		#region ISqlRepository Members

        public ISqlSession Session
        {
            get;
            set;
        }

        public IDbConnection Connection
		{
			get
			{
				return this.Session.Connection;
			}
		}

		public IDbTransaction Transaction
		{
			get
			{
				return this.Session.Transaction;
			}
		}

		public CommandBehavior CommandBehavior
		{
			get
			{
				return this.Session.CommandBehavior;
			}
		}

		public INullableDataReader GetNullableDataReader(string sqlText)
		{
            IDataReaderCommand cmd = ApplicationContainer.Instance.ResolveConcrete<IDataReaderCommand>();
			// Passes the session's transaction, which DoTransactedWork sets and DoSessionWork
			// leaves unset.
			cmd.Command = SqlUtilities.CreateDbCommand(sqlText, this.Connection, this.Transaction);
			return cmd.ExecuteNullableDataReader(this.CommandBehavior);
		}

		public INullableDataReader GetNullableDataReader(string sqlText, IDbDataParameter[] parameters)
		{
            IDataReaderCommand cmd = ApplicationContainer.Instance.ResolveConcrete<IDataReaderCommand>();
			cmd.Command = SqlUtilities.CreateDbCommand(sqlText, this.Connection, this.Transaction);

			// Parameters are added in array order; a null array throws before the command runs.
			foreach (IDbDataParameter parameter in parameters)
			{
				cmd.Parameters.Add(parameter);
			}

			return cmd.ExecuteNullableDataReader(this.CommandBehavior);
		}

		#endregion
	}
}
