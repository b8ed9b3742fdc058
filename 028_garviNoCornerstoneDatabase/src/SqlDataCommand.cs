namespace garviNo.Cornerstone.Database
{
    using System.Data;
    using garviNo.Cornerstone.Configuration;

    /// <summary>
    /// Base class for SqlDataCommands.
    /// </summary>
    public abstract class SqlDataCommand : ISqlDataCommand
    {
        /// <summary>
        /// Abstract method to execute a command.
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Initializes a new instance of the SqlDataCommand base class.
        /// </summary>
        protected SqlDataCommand() : base()
        {
            // Resolved once per instance, so a command keeps the data layer that was registered
            // when it was constructed.
            dataLayer = ApplicationContainer.Instance.ResolveConcrete<ISqlDataLayer>();
        }

        #region DataElements
        protected ISqlDataLayer dataLayer;
        #endregion

        /// <summary>
        /// Gets or sets the IDbCommand object.
        /// </summary>
        public IDbCommand Command
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the IDbConnection object.
        /// </summary>
        public IDbConnection Connection
        {
            get;
            set;
        }

        /// <summary>
        /// Gets an IDataParameterCollection object.
        /// </summary>
        public IDataParameterCollection Parameters
        {
            get 
			{
				// Command must be set first: a null Command throws rather than returning null.
				return this.Command.Parameters;
			}
        }

        /// <summary>
        /// Gets or sets the CommandType enum.
        /// </summary>
        public CommandType CommandType
        {
            get 
            {
                return this.Command.CommandType;
            }
            set
            {
                this.Command.CommandType = value;
            }
        }

        /// <summary>
		/// Opens the connection to the database, if not already open.
		/// </summary>
		protected void OpenConnection()
		{
			// Any state other than Open, including Connecting or Broken, leads to Open being
			// called.
			if (this.Command.Connection.State != ConnectionState.Open)
			{
				this.Command.Connection.Open();
			}
		}

		/// <summary>
		/// Closes the connection to the database.
		/// </summary>
		protected void CloseConnection()
		{
            // Closes the connection unless it is already Closed.
            CloseConnection(CommandBehavior.CloseConnection);
		}

        /// <summary>
        /// Closes the connection to the database.
        /// </summary>
        /// <param name="commandBehavior">The Command Behaviors to apply to the command.</param>
        protected void CloseConnection(CommandBehavior commandBehavior)
        {
            // The test is equality, so a combined value such as CloseConnection | SingleResult
            // leaves the connection open, as Default does.
            if (commandBehavior == CommandBehavior.CloseConnection 
                && this.Command.Connection.State != ConnectionState.Closed)
            {
                this.Command.Connection.Close();
            }
        }
    }
}
