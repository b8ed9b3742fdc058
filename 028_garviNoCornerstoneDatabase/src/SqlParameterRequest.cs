namespace garviNo.Cornerstone.Database
{
    using System.Data;
    using garviNo.Cornerstone.Database;

    /// <summary>
    /// Encapsulates a request for creating a parameter to be used with a SqlDataCommand.
    /// </summary>
    public class SqlParameterRequest : ISqlParameterRequest
    {
        /// <summary>
        /// Initializes a new instance of the SqlParameterRequest.
        /// </summary>
        public SqlParameterRequest()
        {
            // When the container resolves ISqlParameterRequest to this class, these are the values
            // that the SqlUtilities.CreateParameter overloads leave in place for fields they don't
            // set. The result is a String Input parameter with size, precision and scale of 0 and
            // DataRowVersion.Default.
            this.DataType = SqlDataLayerDbType.String;
            this.Direction = ParameterDirection.Input;
            // No SqlUtilities.CreateParameter overload sets IsNullable, so through those overloads
            // it stays false.
            this.IsNullable = false;
            this.ParameterName = string.Empty;
            this.Precision = 0;
            this.Scale = 0;
            this.Size = 0;
            this.SourceColumn = string.Empty;
            this.SourceVersion = DataRowVersion.Default;
            // This is a CLR null, not DBNull.Value. How a null value is sent to the database
            // depends on the data layer's CreateNativeParameter.
            this.Value = null;
        }

        #region ISqlParameterRequest Members

        /// <summary>
        /// Gets or sets the parameter data type.
        /// </summary>
        public SqlDataLayerDbType DataType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parameter direction type.
        /// </summary>
        public ParameterDirection Direction
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets an indicator of whether the parameter is nullable.
        /// </summary>
        public bool IsNullable
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parameter name.
        /// </summary>
        public string ParameterName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parameter precision.
        /// </summary>
        public byte Precision
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parameter scale.
        /// </summary>
        public byte Scale
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parameter size.
        /// </summary>
        public int Size
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parameter source column.
        /// </summary>
        public string SourceColumn
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parameter source version.
        /// </summary>
        public DataRowVersion SourceVersion
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parameter value.
        /// </summary>
        public object Value
        {
            get;
            set;
        }

        #endregion
    }
}
