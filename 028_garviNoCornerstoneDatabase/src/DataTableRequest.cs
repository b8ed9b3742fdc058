namespace garviNo.Cornerstone.Database
{
    /// <summary>
    /// Encapsulates the set of parameters that can be passed into a DataTableCommand.
    /// </summary>
    public class DataTableRequest
    {
        /// <summary>
        /// Initializes a new instance of the DataTableRequest class.
        /// </summary>
        public DataTableRequest() : this(0, 0) { }


        /// <summary>
        /// Initializes a new instance of the DataTableRequest class.
        /// </summary>
        /// <param name="startRecord">An integer representing the record number to start reading from the database.</param>
        /// <param name="maxRecords">An integer representing the maximum number of records to read from the database.</param>
        public DataTableRequest(int startRecord, int maxRecords) : this(startRecord, maxRecords, true, true) { }
        

        /// <summary>
        /// Initializes a new instance of the DataTableRequest class.
        /// </summary>
        /// <param name="startRecord">An integer representing the record number to start reading from the database.</param>
        /// <param name="maxRecords">An integer representing the maximum number of records to read from the database.</param>
        /// <param name="acceptChangesDuringFill"></param>
        /// <param name="acceptChangesDuringUpdate"></param>
        public DataTableRequest(int startRecord, int maxRecords, bool acceptChangesDuringFill, bool acceptChangesDuringUpdate)
        {
            // The parameterless constructor gives (0, 0, true, true), and the two-argument one
            // sets both accept-changes flags to true. Values are stored without checks, so
            // negative numbers are kept as given.
            this.StartRecord = startRecord;
            this.MaxRecords = maxRecords;
            this.AcceptChangesDuringFill = acceptChangesDuringFill;
            this.AcceptChangesDuringUpdate = acceptChangesDuringUpdate;
        }


        /// <summary>
        /// Gets or sets the StartRecord.
        /// </summary>
        public int StartRecord
        {
            // DataTableCommand.StartRecord reads and writes this property directly.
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
