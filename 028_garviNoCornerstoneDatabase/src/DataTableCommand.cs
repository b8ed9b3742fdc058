namespace garviNo.Cornerstone.Database
{
	using System.Data;

	/// <summary>
	/// Class that encapsulates the DataTable functionality 
	/// </summary>
	public class DataTableCommand : SqlDataCommand
	{
        /// <summary>
        /// Null until Execute runs. Each Execute replaces it with the table the data layer returns.
        /// </summary>
        private DataTable data;
        /// <summary>
        /// Zero until Execute runs. FillDataTable writes it through its out parameter.
        /// </summary>
        private int rowsAdded;

        /// <summary>
        /// Initializes a new instance of the DataTableCommand class.
        /// </summary>
        /// <param name="dbCommand">An IDbCommand object.</param>
        public DataTableCommand(IDbCommand dbCommand) : this(dbCommand, new DataTableRequest()) { }
		
		
		/// <summary>
		/// Initializes a new instance of the DataTableCommand class.
		/// </summary>
		/// <param name="commandText">A valid commandText.</param>
		public DataTableCommand(string commandText) : this (commandText, new DataTableRequest()) { }

		
		/// <summary>
		/// Initializes a new instance of the DataTableCommand class.
		/// </summary>
		/// <param name="dbCommand">An IDbCommand object.</param>
		/// <param name="startRecord">An integer representing the record number to start reading from the database.</param>
		/// <param name="maxRecords">An integer representing the maximum number of records to read from the database.</param>
		public DataTableCommand(IDbCommand dbCommand, int startRecord, int maxRecords) : this (dbCommand, new DataTableRequest(startRecord, maxRecords)) { }


		/// <summary>
		/// Initializes a new instance of the DataTableCommand class.
		/// </summary>
		/// <param name="commandText">A valid commandText.</param>
		/// <param name="startRecord">An integer representing the record number to start reading from the database.</param>
		/// <param name="maxRecords">An integer representing the maximum number of records to read from the database.</param>
        public DataTableCommand(string commandText, int startRecord, int maxRecords) : this (commandText, new DataTableRequest (startRecord, maxRecords)) { }
	

		/// <summary>
		/// Initializes a new instance of the DataTableCommand class.
		/// </summary>
		/// <param name="commandText">A valid commandText.</param>
		/// <param name="dataTableRequest">The dataTableRequest containing data about the command to be executed and
		/// the table being filled.</param>
		public DataTableCommand(string commandText, DataTableRequest dataTableRequest)
		{
			// The command gets a new, unopened connection built from the configured connection
			// string.
			this.Command = SqlUtilities.CreateDbCommand(commandText);
			this.Request = dataTableRequest;
            this.rowsAdded = 0;
		}

		/// <summary>
		/// Initializes a new instance of the DataTableCommand class.
		/// </summary>
		/// <param name="dbCommand">An IDbCommand to be used when executing.</param>
        /// <param name="dataTableRequest">The dataTableRequest containing data about the command to be executed and
        /// the table being filled.</param>
		public DataTableCommand(IDbCommand dbCommand, DataTableRequest dataTableRequest)
		{
			// dbCommand is used as given, with its existing connection and transaction.
			this.Command = dbCommand;
			this.Request = dataTableRequest;
            this.rowsAdded = 0;
		}


        /// <summary>
        /// Gets or sets the DataTableRequest.
        /// </summary>
        public DataTableRequest Request
        {
            get;
            set;
        }


		/// <summary>
		/// Gets or sets the maximum record limit.
		/// </summary>
		public int MaxRecords
		{
			get
            {
                return this.Request.MaxRecords;
            }
            set
            {
                this.Request.MaxRecords = value;
            }
		}

        /// <summary>
        /// Gets the number of rows added to the DataTable.
        /// </summary>
        public int RowsAdded
        {
            get
            {
                return this.rowsAdded;
            }
        }

		/// <summary>
		/// Gets the result in a DataTable.
		/// </summary>
		public DataTable DataTable
		{
			get
			{
                return this.data;
			}
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		public override void Execute()
		{
			// Passing the field as out lets the data layer set the row count directly. Request is
			// read at this point, so changes to StartRecord made before Execute take effect.
			this.data = 
                this.dataLayer.FillDataTable(this.Command, this.Request, out this.rowsAdded);
		}


        /// <summary>
        /// Gets or sets the record number to start populating from.
        /// </summary>
        public int StartRecord
        {
            // Forwards to Request, so it throws NullReferenceException if Request has been set to
            // null.
            get
            {
                return this.Request.StartRecord;
            }
            set
            {
                this.Request.StartRecord = value;
            }
        }

    }
}
