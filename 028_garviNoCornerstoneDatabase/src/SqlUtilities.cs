namespace garviNo.Cornerstone.Database
{
    using System;
    using System.Data;
    using System.Xml;
    using garviNo.Cornerstone.Configuration;
	using garviNo.Cornerstone.InfrastructureUtility;

    /// <summary>
    /// Class that provides generic database access methods.
    /// </summary>
    public class SqlUtilities
    {
        /// <summary>
        /// Initializes a new instance of the SqlUtilities class.
        /// </summary>
        public SqlUtilities()
		{
            
		}

        /// <summary>
        /// Creates an IDbConnection object.
        /// </summary>
        /// <returns>An IDbConnection object.</returns>
        public static IDbConnection CreateDbConnection()
        {
            // The connection string is read from IInfrastructureSettings on every call. The
            // connection comes back unopened, and the caller owns closing and disposing it.
            return CreateDbConnection(
                ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>().DatabaseConnectionString);
        }

        /// <summary>
        /// Creates an IDbConnection object.
        /// </summary>
        /// <param name="connectionString">A valid database connection string.</param>
        /// <returns>An IDbConnection object.</returns>
        public static IDbConnection CreateDbConnection(string connectionString)
        {
            // The data layer is resolved on each call, so the connection's provider is whichever
            // ISqlDataLayer the container returns at that moment.
            ISqlDataLayer dataLayer = ApplicationContainer.Instance.ResolveConcrete<ISqlDataLayer>();
            IDbConnection dbConnection = dataLayer.CreateDbConnection(connectionString);

            return dbConnection;
        }

        /// <summary>
        /// Creates an IDbCommand object.
        /// </summary>
        /// <param name="commandText">A string representing the commandText.</param>
        /// <returns>An IDbCommand object.</returns>
        public static IDbCommand CreateDbCommand(string commandText)
        {
            // Each command gets a new connection. Disposing a command does not close its
            // connection, so the connection must be closed through Command.Connection.
            IDbConnection dbConnection =
                CreateDbConnection(ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>().DatabaseConnectionString);

            return CreateDbCommand(commandText, dbConnection);
        }

        /// <summary>
        /// Creates an IDbCommand object.
        /// </summary>
        /// <param name="commandText">A string representing the commandText.</param>
        /// <param name="connectionString">A string representing the connectionString</param>
        /// <returns>An IDbCommand object.</returns>
        public static IDbCommand CreateDbCommand(string commandText, string connectionString)
        {
            // Same as above but with a caller-supplied connection string. The new connection is
            // unopened and owned by the caller.
            IDbConnection dbConnection = CreateDbConnection(connectionString);

            return CreateDbCommand(commandText, dbConnection);
        }

        /// <summary>
        /// Creates an IDbCommand object.
        /// </summary>
        /// <param name="commandText">A string representing the commandText.</param>
        /// <param name="dbConnection">An IDbConnection object.</param>
        /// <returns>An IDbCommand object.</returns>
        public static IDbCommand CreateDbCommand(string commandText, IDbConnection dbConnection)
        {
            // Defaults to CommandType.Text with no transaction.
            return CreateDbCommand(commandText, dbConnection, CommandType.Text);
        }

        /// <summary>
        /// Creates an IDbCommand object.
        /// </summary>
        /// <param name="commandText">A string representing the commandText.</param>
        /// <param name="dbConnection">An IDbConnection object.</param>
        /// <param name="cmdType">A CommandType enum.</param>
        /// <returns>An IDbCommand object.</returns>
        public static IDbCommand CreateDbCommand(string commandText, 
            IDbConnection dbConnection, 
            CommandType cmdType)
        {
            // Passes a null transaction, which leaves the command outside any transaction.
            return CreateDbCommand(commandText, dbConnection, cmdType, null);
        }

        /// <summary>
        /// Creates an IDbCommand object.
        /// </summary>
        /// <param name="commandText">A string representing the commandText.</param>
        /// <param name="dbConnection">An IDbConnection object.</param>
        /// <param name="dbTransaction">An IDbTransaction object.</param>
        /// <returns>An IDbCommand object.</returns>
        public static IDbCommand CreateDbCommand(string commandText, 
            IDbConnection dbConnection, 
            IDbTransaction dbTransaction)
        {
            // A Text command enlisted in dbTransaction. The transaction must have been begun on
            // dbConnection, or ADO.NET providers reject the command when it runs.
            return CreateDbCommand(commandText, dbConnection, CommandType.Text, dbTransaction);
        }

        /// <summary>
        /// Creates an IDbCommand object.
        /// </summary>
        /// <param name="commandText">A string representing the commandText.</param>
        /// <param name="dbConnection">An IDbConnection object.</param>
        /// <param name="cmdType">A CommandType enum.</param>
        /// <param name="dbTransaction">An IDbTransaction object.</param>
        /// <returns>An IDbCommand object.</returns>
        public static IDbCommand CreateDbCommand(string commandText, 
            IDbConnection dbConnection, 
            CommandType cmdType, 
            IDbTransaction dbTransaction )
        {
            // dbConnection must not be null. The connection is not opened here; DataReaderCommand
            // opens it through OpenConnection before executing.
            IDbCommand dbCommand = dbConnection.CreateCommand();
            dbCommand.CommandText = commandText;
            dbCommand.CommandType = cmdType;
            // A null dbTransaction is allowed and means the command runs outside a transaction.
            dbCommand.Transaction = dbTransaction;

            return dbCommand;
        }

        /// <summary>
        /// Creates an IDbDataAdapter.
        /// </summary>
        /// <returns>An IDbDataAdapter.</returns>
        public static IDbDataAdapter CreateDataAdapter()
        {
            // Returns whatever adapter the resolved data layer builds. No command or connection is
            // attached to it here.
            ISqlDataLayer dataLayer = ApplicationContainer.Instance.ResolveConcrete<ISqlDataLayer>();
            IDbDataAdapter dbDataAdapter = dataLayer.CreateDataAdapter();

            return dbDataAdapter;
        }

        /// <summary>
        /// Creates an XmlReader.
        /// </summary>
        /// <param name="dbCommand">An IDbCommand object.</param>
        /// <returns></returns>
        public static XmlReader CreateXmlReader(IDbCommand dbCommand)
        {
            //get the reference to the SqlDataLayer
            ISqlDataLayer dataLayer = 
                ApplicationContainer.Instance.ResolveConcrete<ISqlDataLayer>();

            XmlReader xmlReader = null;
            // Only data layers that also implement IXmlReaderDataLayer can build an XmlReader. The
            // test is on the resolved data layer, not on the command's type.
            if (dataLayer is IXmlReaderDataLayer)
            {
                //call our method that creates the XmlReader
                xmlReader = ((IXmlReaderDataLayer)dataLayer).CreateXmlReader(dbCommand);
            }
            else
            {
                // When the configured data layer lacks XML support, this is thrown for every
                // command, whatever its text.
                throw new ArgumentException("DbCommand does not support creating an XmlReader");
            }

            return xmlReader;
        }

        /// <summary>
        /// Creates an XmlReader.
        /// </summary>
        /// <param name="cmdText">A valid commandText.</param>
        /// <param name="dbConnection">An IDbConnection object.</param>
        /// <returns></returns>
        public static XmlReader CreateXmlReader(string cmdText, IDbConnection dbConnection)
        {
            //create a DbCommand
            IDbCommand dbCommand = CreateDbCommand(cmdText, dbConnection);

            // The command uses dbConnection as given. Nothing in this method opens it.
            XmlReader xmlReader = CreateXmlReader(dbCommand);

            return xmlReader;
        }

        /// <summary>
        /// Creates an XmlReader.
        /// </summary>
        /// <param name="commandText">A valid commandText.</param>
        /// <param name="connectionString">A valid connectionString</param>
        /// <returns></returns>
        public static XmlReader CreateXmlReader(string commandText, string connectionString)
        {
            IDbCommand dbCommand = CreateDbCommand(commandText, connectionString);

            XmlReader xmlReader = CreateXmlReader(dbCommand);

            return xmlReader;
        }

        /// <summary>
        /// Gets the maximum number of queries that can be executed per open connection.
        /// </summary>
        /// <returns>A integer representing the maximum number of queries executed per 
        /// open connection.</returns>
        public static int GetMaxNumberOfQueriesPerOpenConnection()
        {
            // Read from the data layer on every call rather than cached, so it follows the
            // provider currently registered.
            ISqlDataLayer dataLayer = ApplicationContainer.Instance.ResolveConcrete<ISqlDataLayer>();

            return dataLayer.MaxQueriesPerOpenConnection;
        }
        /// <summary>
        /// Creates an IDbDataParameter.
        /// </summary>
        /// <param name="parameterName">A string representing the parameter name.</param>
        /// <param name="value">An object representing the parameter's value.</param>
        /// <param name="dataType">A SqlDataLayerDbType enum.</param>
        /// <returns>An IDbDataParameter object.</returns>
        public static IDbDataParameter CreateParameter(string parameterName, 
            object value, 
            SqlDataLayerDbType dataType)
        {
            // Fields not set here (Direction, Size, Precision, Scale, SourceColumn, SourceVersion)
            // keep the resolved request's initial values. For SqlParameterRequest that means an
            // Input parameter with size 0.
            ISqlParameterRequest request = 
                ApplicationContainer.Instance.ResolveConcrete<ISqlParameterRequest>();

            request.ParameterName = parameterName;
            request.DataType = dataType;
            request.Value = value;

            return CreateParameter(request);
        }

        /// <summary>
        /// Creates an IDbDataParameter.
        /// </summary>
        /// <param name="direction">A ParameterDirection enum.</param>
        /// <param name="dataType">A SqlDataLayerDbType enum.</param>
        /// <param name="parameterName">A string representing the parameter name.</param>
        /// <returns>An IDbDataParameter object.</returns>
        public static IDbDataParameter CreateParameter(ParameterDirection direction,
            SqlDataLayerDbType dataType, 
            string parameterName)
        {
            // No value is set, so Value keeps the request's initial value, which is null for
            // SqlParameterRequest. This suits Output and ReturnValue parameters, whose value the
            // provider fills in.
            ISqlParameterRequest request = 
                ApplicationContainer.Instance.ResolveConcrete<ISqlParameterRequest>();

            request.ParameterName = parameterName;
            request.Direction = direction;
            request.DataType = dataType;

            return CreateParameter(request);
        }

        /// <summary>
        /// Creates an IDbDataParameter.
        /// </summary>
        /// <param name="direction">A ParameterDirection enum.</param>
        /// <param name="dataType">A SqlDataLayerDbType enum.</param>
        /// <param name="parameterName">A string representing the parameter name.</param>
        /// <param name="value">An object representing the parameter's value.</param>
        /// <returns>An IDbDataParameter object.</returns>
        public static IDbDataParameter CreateParameter(ParameterDirection direction,
            SqlDataLayerDbType dataType,
            string parameterName,
            object value)
        {
            ISqlParameterRequest request =
                ApplicationContainer.Instance.ResolveConcrete<ISqlParameterRequest>();

            request.ParameterName = parameterName;
            request.DataType = dataType;
            request.Direction = direction;
            request.Value = value;

            return CreateParameter(request);
        }

        /// <summary>
        /// Creates an IDbDataParameter.
        /// </summary>
        /// <param name="direction">A ParameterDirection enum.</param>
        /// <param name="dataType">A SqlDataLayerDbType enum.</param>
        /// <param name="parameterName">A string representing the parameter name.</param>
        /// <param name="value">An object representing the parameter's value.</param>
        /// <param name="size">An integer representing the parameter's size.</param>
        /// <returns>An IDbDataParameter object.</returns>
        public static IDbDataParameter CreateParameter(ParameterDirection direction,
            SqlDataLayerDbType dataType, 
            string parameterName,
            object value,
            int size)
        {
            // size is passed through without checks. What it counts is left to the data layer's
            // native parameter.
            ISqlParameterRequest request =
                ApplicationContainer.Instance.ResolveConcrete<ISqlParameterRequest>();

            request.ParameterName = parameterName;
            request.DataType = dataType;
            request.Direction = direction;
            request.Size = size;
            request.Value = value;

            return CreateParameter(request);
        }

        /// <summary>
        /// Creates an IDbDataParameter.
        /// </summary>
        /// <param name="direction">A ParameterDirection enum.</param>
        /// <param name="dataType">A SqlDataLayerDbType enum.</param>
        /// <param name="parameterName">A string representing the parameter name.</param>
        /// <param name="value">An object representing the parameter's value.</param>
        /// <param name="precision">A byte representing the parameter's precision.</param>
        /// <param name="scale">A byte representing the parameter's scale.</param>
        /// <returns>An IDbDataParameter object.</returns>
        public static IDbDataParameter CreateParameter(ParameterDirection direction,
            SqlDataLayerDbType dataType, 
            string parameterName,
            object value,
            byte precision,
            byte scale)
        {
            // Size is not set here and keeps the request's initial value.
            ISqlParameterRequest request =
                ApplicationContainer.Instance.ResolveConcrete<ISqlParameterRequest>();

            request.ParameterName = parameterName;
            request.Precision = precision;
            request.Scale = scale;
            request.Value = value;
            request.Direction = direction;
            request.DataType = dataType;

            return CreateParameter(request);
        }

        /// <summary>
        /// Creates an IDbDataParameter.
        /// </summary>
        /// <param name="direction">A ParameterDirection enum.</param>
        /// <param name="dataType">A SqlDataLayerDbType enum.</param>
        /// <param name="parameterName">A string representing the parameter name.</param>
        /// <param name="size">An integer representing the parameter's size.</param>
        /// <param name="sourceColumn">A string representing the parameter's source 
        /// column.</param>
        /// <param name="sourceVersion">A DataRowVersion enum.</param>
        /// <returns>An IDbDataParameter object.</returns>
        public static IDbDataParameter CreateParameter(ParameterDirection direction, 
            SqlDataLayerDbType dataType,
            string parameterName,
            int size,
            string sourceColumn,
            DataRowVersion sourceVersion)
        {
            // SourceColumn and SourceVersion bind the parameter to a DataRow column. Value is left
            // unset, so it comes from the row rather than from this call.
            ISqlParameterRequest request =
                ApplicationContainer.Instance.ResolveConcrete<ISqlParameterRequest>();

            request.ParameterName = parameterName;
            request.DataType = dataType;
            request.Direction = direction;
            request.Size = size;
            request.SourceColumn = sourceColumn;
            request.SourceVersion = sourceVersion;

            return CreateParameter(request);
        }

        /// <summary>
        /// Creates an IDbDataParameter.
        /// </summary>
        /// <param name="direction">A ParameterDirection enum.</param>
        /// <param name="dataType">A SqlDataLayerDbType enum.</param>
        /// <param name="parameterName">A string representing the parameter name.</param>
        /// <param name="size">An integer representing the parameter's size.</param>
        /// <param name="precision">A byte representing the parameter's precision.</param>
        /// <param name="scale">A byte representing the parameter's scale.</param>
        /// <param name="sourceColumn">A string representing the parameter's source 
        /// column.</param>
        /// <param name="sourceVersion">A DataRowVersion enum.</param>
        /// <returns>An IDbDataParameter object.</returns>
        public static IDbDataParameter CreateParameter(ParameterDirection direction, 
            SqlDataLayerDbType dataType,
            string parameterName,
            int size,
            byte precision,
            byte scale,
            string sourceColumn,
            DataRowVersion sourceVersion)
        {
            // Combines size, precision and scale with DataRow binding. Value is left unset.
            ISqlParameterRequest request =
                ApplicationContainer.Instance.ResolveConcrete<ISqlParameterRequest>();

            request.ParameterName = parameterName;
            request.DataType = dataType;
            request.Direction = direction;
            request.Size = size;
            request.Precision = precision;
            request.Scale = scale;
            request.SourceColumn = sourceColumn;
            request.SourceVersion = sourceVersion;

            return CreateParameter(request);
        }

        /// <summary>
        /// Creates an IDbDataParameter.
        /// </summary>
        /// <param name="request">The <see cref="ISqlParameterRequest">request</see> containing the fields of
        /// the parameter to create.</param>
        /// <returns>An IDbDataParameter object.</returns>
        private static IDbDataParameter CreateParameter(ISqlParameterRequest request)
        {
            // Every overload ends here. Mapping DataType to a provider type, and any error for an
            // unsupported type, happen in the data layer.
            return ApplicationContainer.Instance.ResolveConcrete<ISqlDataLayer>().CreateParameter(request);
        }
    }
}
