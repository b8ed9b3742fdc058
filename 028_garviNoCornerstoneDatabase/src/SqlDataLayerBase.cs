namespace garviNo.Cornerstone.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Abstract base class that all SqlDataLayers should inherit from.
    /// </summary>
    public abstract class SqlDataLayerBase
    {
        #region DataElements

        /// <summary>
        /// Field that holds the database type mappings.
        /// </summary>
        private Dictionary<SqlDataLayerDbType, DbType> genericParameterTypes = null;

        #endregion DataElements

        #region Initilization

        /// <summary>
        /// Initializes a new instance of the SqlDataLayerBase class.
        /// </summary>
        protected SqlDataLayerBase() : base()
        {
            // This calls the abstract InitializeNativeParameterTypeMappings before the derived
            // constructor body has run. An override can therefore rely only on the derived class's
            // field initializers.
            this.InitializeParameterTypeMappings();
        }

        /// <summary>
        /// Defines the available parameter types, first the native mappings and then the generic ones.
        /// </summary>
        private void InitializeParameterTypeMappings()
        {
            this.InitializeNativeParameterTypeMappings();
            this.InitializeGenericParameterTypeMappings();
        }

        #endregion Initilization
        
        /// <summary>
        /// Creates an IDbDataParameter.
        /// </summary>
        /// <returns>An IDbDataParameter.</returns>
		public IDbDataParameter CreateParameter(ISqlParameterRequest parameterRequest)
		{
			// Only the native factory is called here. The generic table is consulted only where a
			// subclass calls GetParameterDataType.
			return this.CreateNativeParameter(parameterRequest);
		}

        #region Mapping Parameter Types

        /// <summary>
        /// Maps the generic type to the appropriate DbType.
        /// </summary>
        /// <param name="dbType"></param>
        /// <returns></returns>
        protected DbType GetParameterDataType(SqlDataLayerDbType dbType)
        {
            // Throws ArgumentException for any SqlDataLayerDbType with no entry, for example a
            // value added to the enum but not to InitializeGenericParameterTypeMappings.
            DbType dataType;

            if (this.genericParameterTypes.ContainsKey(dbType))
            {
                // Map our generic type to a Db specific type.
                dataType = this.genericParameterTypes[dbType];
            }
            else
            {
                throw new ArgumentException("SqlDataLayer does not support parameters of type: " + dbType);
            }

            return dataType;
        }

        /// <summary>
        /// Each generic type maps one to one to the DbType of the same name. Dictionary.Add throws
        /// on a repeated key, so listing a type twice makes construction of every data layer fail.
        /// </summary>
        private void InitializeGenericParameterTypeMappings()
        {
            // A new dictionary is created on each call, so a second call replaces the table
            // instead of adding to it.
            this.genericParameterTypes = new Dictionary<SqlDataLayerDbType, DbType>();
            this.genericParameterTypes.Add(SqlDataLayerDbType.AnsiString, DbType.AnsiString);
            this.genericParameterTypes.Add(SqlDataLayerDbType.AnsiStringFixedLength, DbType.AnsiStringFixedLength);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Binary, DbType.Binary);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Boolean, DbType.Boolean);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Byte, DbType.Byte);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Currency, DbType.Currency);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Date, DbType.Date);
            this.genericParameterTypes.Add(SqlDataLayerDbType.DateTime, DbType.DateTime);
            this.genericParameterTypes.Add(SqlDataLayerDbType.DateTime2, DbType.DateTime2);
            this.genericParameterTypes.Add(SqlDataLayerDbType.DateTimeOffset, DbType.DateTimeOffset);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Decimal, DbType.Decimal);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Double, DbType.Double);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Guid, DbType.Guid);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Int16, DbType.Int16);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Int32, DbType.Int32);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Int64, DbType.Int64);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Object, DbType.Object);
            this.genericParameterTypes.Add(SqlDataLayerDbType.SByte, DbType.SByte);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Single, DbType.Single);
            this.genericParameterTypes.Add(SqlDataLayerDbType.String, DbType.String);
            this.genericParameterTypes.Add(SqlDataLayerDbType.StringFixedLength, DbType.StringFixedLength);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Time, DbType.Time);
            this.genericParameterTypes.Add(SqlDataLayerDbType.UInt16, DbType.UInt16);
            this.genericParameterTypes.Add(SqlDataLayerDbType.UInt32, DbType.UInt32);
            this.genericParameterTypes.Add(SqlDataLayerDbType.UInt64, DbType.UInt64);
            this.genericParameterTypes.Add(SqlDataLayerDbType.VarNumeric, DbType.VarNumeric);
            this.genericParameterTypes.Add(SqlDataLayerDbType.Xml, DbType.Xml);
        }

        #endregion Mapping Parameter Types

        #region Unimplemented Methods

        /// <summary>
        /// Creates a DbDataParameter.
        /// </summary>
        /// <returns>An IDbDataParameter.</returns>
        protected abstract IDbDataParameter CreateNativeParameter(ISqlParameterRequest request);

        /// <summary>
        /// Sets up the native parameter type mappings to their corresponding generic
        /// SqlDataLayer parameter type mappings.
        /// </summary>
        protected abstract void InitializeNativeParameterTypeMappings();
        
        /// <summary>
        /// Checks if the parameter type is handled natively, or if it must be mapped to the 
        /// correct type.
        /// </summary>
        /// <param name="dbType"></param>
        /// <returns></returns>
        protected abstract bool IsParameterTypeHandledNatively(SqlDataLayerDbType dbType);

        #endregion Unimplemented Methods
    }
}
