namespace garviNo.Cornerstone.Database
{
	/// <summary>
	/// Encapsulates the set of parameters that can be passed into a DataSetCommand.
	/// </summary>
	public class DataSetRequest
	{
		/// <summary>
		/// Initializes a new instance of the DataSetRequest class.
		/// </summary>
        public DataSetRequest() : this("Table1", 0, 0) { }
	

		/// <summary>
		/// Initializes a new instance of the DataSetRequest class.
		/// </summary>
		/// <param name="startRecord">An integer representing the record number to start reading from the database.</param>
		/// <param name="maxRecords">An integer representing the maximum number of records to read from the database.</param>
        public DataSetRequest(string tableName, int startRecord, int maxRecords) : this(tableName, startRecord, maxRecords, true, true)
		{
            
		}

        /// <summary>
        /// Initializes a new DataSetRequest object with specified behaviors.
        /// </summary>
        /// <param name="startRecord">An integer representing the record number to start reading from the database.</param>
        /// <param name="maxRecords">An integer representing the maximum number of records to read from the database.</param>
        /// <param name="acceptChangesDuringFill"></param>
        /// <param name="acceptChangesDuringUpdate"></param>
		public DataSetRequest(string tableName, int startRecord, int maxRecords, bool acceptChangesDuringFill, 
			bool acceptChangesDuringUpdate)
		{
            // The parameterless constructor equals ("Table1", 0, 0, true, true), and the
            // three-argument one sets both accept-changes flags to true. No value is checked here,
            // so a negative start or count, or a null table name, is stored as given.
            this.TableName = tableName;
			this.StartRecord = startRecord;
			this.MaxRecords = maxRecords;
			this.AcceptChangesDuringFill = acceptChangesDuringFill;
			this.AcceptChangesDuringUpdate = acceptChangesDuringUpdate;
		}

        /// <summary>
        /// Gets or sets the data set table name.
        /// </summary>
        public string TableName
        {
            get;
            set;
        }

		/// <summary>
		/// Gets or sets the StartRecord.
		/// </summary>
		public int StartRecord 
		{ 
			get; 
			set; 
		}

		/// <summary>
		/// Gets or sets the MaxRecords.
		/// </summary>
		public int MaxRecords 
		{ 
			get; 
			set; 
		}

		/// <summary>
		/// Gets or sets the AcceptChangesDuringFill.
		/// </summary>
		public bool AcceptChangesDuringFill
		{
			get; 
			set;
		}

		/// <summary>
		/// Gets or sets the AcceptChangesDuringUpdate.
		/// </summary>
		public bool AcceptChangesDuringUpdate
		{
			get; 
			set;
		}
	}
}
