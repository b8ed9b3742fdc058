namespace garviNo.Cornerstone.Database
{
    using System;
    using System.Data;
    using System.Data.Common;

    /// <summary>
    /// A wrappper for the Microsoft data reader object that provides
    /// methods for us to obtain/convert nullable values from the data 
    /// reader.
    /// </summary>
    public class NullableDataReader : INullableDataReader
    {
        /// <summary>
        /// Matches the int-ordinal getters, so a method group such as this.GetBoolean binds to the
        /// int overload, not the string one.
        /// </summary>
        private delegate T FieldDataConversion<T>(int fieldIndex);

        /// <summary>
        /// Initializes a new instance of the NullableDataReader class.
        /// </summary>
        public NullableDataReader()
            : base()
        {
            
        }

        /// <summary>
        /// Gets or sets the data reader.
        /// </summary>
        public IDataReader DataReader
        {
            // Must be set before any member other than Dispose is used. Every other member
            // dereferences it without a null check.
            get;
            set;
        }

        #region IDataReader Members

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public void Close()
        {
            // Closes the wrapped reader. If the reader was opened with
            // CommandBehavior.CloseConnection, this also closes its connection.
            this.DataReader.Close();
        }

        /// <summary>
        /// Property abstraction.
        /// </summary>
        public int Depth
        {
            get { return this.DataReader.Depth; }
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public DataTable GetSchemaTable()
        {
            return this.DataReader.GetSchemaTable();
        }

        /// <summary>
        /// Property abstraction.
        /// </summary>
        public bool IsClosed
        {
            get { return this.DataReader.IsClosed; }
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public bool NextResult()
        {
            // Moves to the next result set of a batch. Ordinals and names then refer to the new
            // result's columns.
            return this.DataReader.NextResult();
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public bool Read()
        {
            // Must have returned true before any field is read.
            return this.DataReader.Read();
        }

        /// <summary>
        /// Property abstraction.
        /// </summary>
        public int RecordsAffected
        {
            get { return this.DataReader.RecordsAffected; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public void Dispose()
        {
            // The null check lets a wrapper that never received a reader be disposed, for example
            // at the end of a using block, without throwing.
            if (this.DataReader != null)
            {
                this.DataReader.Dispose();
            }
        }

        #endregion

        #region IDataRecord Members

        /// <summary>
        /// Property abstraction.
        /// </summary>
        public int FieldCount
        {
            get { return this.DataReader.FieldCount; }
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public bool GetBoolean(int fieldIndex)
        {
            // The typed getters do not handle DBNull and throw on a null field. Use the
            // GetNullable counterparts for nullable columns.
            return this.DataReader.GetBoolean(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public bool GetBoolean(string fieldName)
        {
            // Name overloads call GetOrdinal on every call, and an unknown name throws there. In a
            // loop over many rows, look the ordinal up once and use the int overload.
            return this.GetBoolean(this.DataReader.GetOrdinal(fieldName));
        }

        /// <summary>
        /// Converts the data in the field to a nullable boolean.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable bool representing the data for the specified field.</returns>
        public bool? GetNullableBoolean(int fieldIndex)
        {
            // Example: a DBNull field gives null, and a field holding true gives true.
            return this.GetNullable<bool>(fieldIndex, this.GetBoolean);
        }

        /// <summary>
        /// Converts the data in the field to a nullable boolean.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable bool representing the data for the specified field.</returns>
        public bool? GetNullableBoolean(string fieldName)
        {
            return this.GetNullableBoolean(this.DataReader.GetOrdinal(fieldName));
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public byte GetByte(int fieldIndex)
        {
            return this.DataReader.GetByte(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public byte GetByte(string fieldName)
        {
            return this.GetByte(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable byte.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable byte representing the data for the specified field.</returns>
        public byte? GetNullableByte(int fieldIndex)
        {
            return this.GetNullable<byte>(fieldIndex, this.GetByte);
        }

        /// <summary>
        /// Converts the data in the field to a nullable byte.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable byte representing the data for the specified field.</returns>
        public byte? GetNullableByte(string fieldName)
        {
            return this.GetNullableByte(this.DataReader.GetOrdinal(fieldName));
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public long GetBytes(int fieldIndex, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            // Following the IDataRecord convention, a null buffer returns the field's length in
            // bytes, so a caller can size the buffer before reading.
            return this.DataReader.GetBytes(fieldIndex, fieldOffset, buffer, bufferoffset, length);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public long GetBytes(string fieldName, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            return this.GetBytes(this.DataReader.GetOrdinal(fieldName), fieldOffset, buffer, bufferOffset, length);
        }

        /// <summary>
        /// Method abstraction
        /// </summary>
        public char GetChar(int fieldIndex)
        {
            return this.DataReader.GetChar(fieldIndex);
        }

        /// <summary>
        /// Method abstraction
        /// </summary>
        public char GetChar(string fieldName)
        {
            return this.GetChar(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable char.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable char representing the data for the specified field.</returns>
        public char? GetNullableChar(int fieldIndex)
        {
            return this.GetNullable<char>(fieldIndex, this.GetChar);
        }

        /// <summary>
        /// Converts the data in the field to a nullable char.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable char representing the data for the specified field.</returns>
        public char? GetNullableChar(string fieldName)
        {
            return this.GetNullableChar(this.DataReader.GetOrdinal(fieldName));
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public long GetChars(int fieldIndex, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            // A null buffer returns the field's length in characters, as with GetBytes.
            return this.DataReader.GetChars(fieldIndex, fieldoffset, buffer, bufferoffset, length);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public long GetChars(string fieldName, long fieldOffset, char[] buffer, int bufferOffset, int length)
        {
            return this.GetChars(this.DataReader.GetOrdinal(fieldName), fieldOffset, buffer, bufferOffset, length);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public DateTime GetDateTime(int fieldIndex)
        {
            return this.DataReader.GetDateTime(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public DateTime GetDateTime(string fieldName)
        {
            return this.GetDateTime(this.DataReader.GetOrdinal(fieldName));
        }
       
        /// <summary>
        /// Converts the data in the field to a nullable DateTime.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable DateTime representing the data for the specified field.</returns>
        public DateTime? GetNullableDateTime(int fieldIndex)
        {
            // A DBNull field gives null rather than DateTime.MinValue, so the two stay
            // distinguishable.
            return this.GetNullable<DateTime>(fieldIndex, this.GetDateTime);
        }

        /// <summary>
        /// Converts the data in the field to a nullable DateTime.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable DateTime representing the data for the specified field.</returns>
        public DateTime? GetNullableDateTime(string fieldName)
        {
            return this.GetNullableDateTime(this.DataReader.GetOrdinal(fieldName));
        }
    
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public decimal GetDecimal(int fieldIndex)
        {
            return this.DataReader.GetDecimal(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public decimal GetDecimal(string fieldName)
        {
            return this.GetDecimal(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable decimal.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable decimal representing the data for the specified field.</returns>
        public decimal? GetNullableDecimal(int fieldIndex)
        {
            return this.GetNullable<decimal>(fieldIndex, this.GetDecimal);
        }

        /// <summary>
        /// Converts the data in the field to a nullable decimal.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable decimal representing the data for the specified field.</returns>
        public decimal? GetNullableDecimal(string fieldName)
        {
            return this.GetNullableDecimal(this.DataReader.GetOrdinal(fieldName));
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public double GetDouble(int fieldIndex)
        {
            return this.DataReader.GetDouble(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public double GetDouble(string fieldName)
        {
            return this.GetDouble(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable double.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable double representing the data for the specified field.</returns>
        public double? GetNullableDouble(int fieldIndex)
        {
            return this.GetNullable<double>(fieldIndex, this.GetDouble);
        }

        /// <summary>
        /// Converts the data in the field to a nullable double.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable double representing the data for the specified field.</returns>
        public double? GetNullableDouble(string fieldName)
        {
            return this.GetNullableDouble(this.DataReader.GetOrdinal(fieldName));
        }
    
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public float GetFloat(int fieldIndex)
        {
            return this.DataReader.GetFloat(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public float GetFloat(string fieldName)
        {
            return this.GetFloat(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable float.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable float representing the data for the specified field.</returns>
        public float? GetNullableFloat(int fieldIndex)
        {
            return this.GetNullable<float>(fieldIndex, this.GetFloat);
        }

        /// <summary>
        /// Converts the data in the field to a nullable float.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable float representing the data for the specified field.</returns>
        public float? GetNullableFloat(string fieldName)
        {
            return this.GetNullableFloat(this.DataReader.GetOrdinal(fieldName));
        }
    
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public Guid GetGuid(int fieldIndex)
        {
            return this.DataReader.GetGuid(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public Guid GetGuid(string fieldName)
        {
            return this.GetGuid(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable GUID.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable GUID representing the data for the specified field.</returns>
        public Guid? GetNullableGuid(int fieldIndex)
        {
            return this.GetNullable<Guid>(fieldIndex, this.GetGuid);
        }

        /// <summary>
        /// Converts the data in the field to a nullable GUID.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable GUID representing the data for the specified field.</returns>
        public Guid? GetNullableGuid(string fieldName)
        {
            return this.GetNullableGuid(this.DataReader.GetOrdinal(fieldName));
        }
    
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public short GetInt16(int fieldIndex)
        {
            return this.DataReader.GetInt16(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public short GetInt16(string fieldName)
        {
            return this.GetInt16(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable short.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable short representing the data for the specified field.</returns>
        public short? GetNullableInt16(int fieldIndex)
        {
            return this.GetNullable<short>(fieldIndex, this.GetInt16);
        }

        /// <summary>
        /// Converts the data in the field to a nullable short.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable short representing the data for the specified field.</returns>
        public short? GetNullableInt16(string fieldName)
        {
            return this.GetNullableInt16(this.DataReader.GetOrdinal(fieldName));
        }
    
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public int GetInt32(int fieldIndex)
        {
            return this.DataReader.GetInt32(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public int GetInt32(string fieldName)
        {
            return this.GetInt32(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable integer.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable integer representing the data for the specified field.</returns>
        public int? GetNullableInt32(int fieldIndex)
        {
            return this.GetNullable<int>(fieldIndex, this.GetInt32);
        }

        /// <summary>
        /// Converts the data in the field to a nullable integer.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable integer representing the data for the specified field.</returns>
        public int? GetNullableInt32(string fieldName)
        {
            return this.GetNullableInt32(this.DataReader.GetOrdinal(fieldName));
        }
    
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public long GetInt64(int fieldIndex)
        {
            return this.DataReader.GetInt64(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public long GetInt64(string fieldName)
        {
            return this.GetInt64(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable long.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable long representing the data for the specified field.</returns>
        public long? GetNullableInt64(int fieldIndex)
        {
            return this.GetNullable<long>(fieldIndex, this.GetInt64);
        }

        /// <summary>
        /// Converts the data in the field to a nullable long.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable long representing the data for the specified field.</returns>
        public long? GetNullableInt64(string fieldName)
        {
            return this.GetNullableInt64(this.DataReader.GetOrdinal(fieldName));
        }
    
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public string GetString(int fieldIndex)
        {
            return this.DataReader.GetString(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public string GetString(string fieldName)
        {
            return this.GetString(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable string.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable string representing the data for the specified field.</returns>
        public string GetNullableString(int fieldIndex)
        {
            // string is a reference type and cannot go through GetNullable<T>, so this method
            // checks IsDBNull itself. DBNull gives null, while an empty string is returned
            // unchanged.
            string returnValue = null;
            if (!this.DataReader.IsDBNull(fieldIndex))
            {
                returnValue = this.DataReader.GetString(fieldIndex);
            }

            return returnValue;
        }

        /// <summary>
        /// Converts the data in the field to a nullable string.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable string representing the data for the specified field.</returns>
        public string GetNullableString(string fieldName)
        {
            return this.GetNullableString(this.DataReader.GetOrdinal(fieldName));
        }
    
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public object GetValue(int fieldIndex)
        {
            // Returns DBNull.Value, not null, for a null field.
            return this.DataReader.GetValue(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public object GetValue(string fieldName)
        {
            return this.GetValue(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable object.
        /// </summary>
        /// <param name="fieldIndex">Ordinal for the field to get data from.</param>
        /// <returns>A nullable object representing the data for the specified field.</returns>
        public object GetNullableValue(int fieldIndex)
        {
            // DBNull gives null here, whereas GetValue and the indexers return DBNull.Value. Code
            // that compares against DBNull.Value must use those instead.
            object returnValue = null;
            if (!this.DataReader.IsDBNull(fieldIndex))
            {
                returnValue = this.DataReader.GetValue(fieldIndex);
            }

            return returnValue;
        }
        
        /// <summary>
        /// Converts the data in the field to a nullable object.
        /// </summary>
        /// <param name="fieldName">Name for the field to get data from.</param>
        /// <returns>A nullable object representing the data for the specified field.</returns>
        public object GetNullableValue(string fieldName)
        {
            return this.GetNullableValue(this.DataReader.GetOrdinal(fieldName));
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public bool IsDBNull(int fieldIndex)
        {
            // Applies to the current row only.
            return this.DataReader.IsDBNull(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public bool IsDBNull(string fieldName)
        {
            return this.IsDBNull(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public string GetDataTypeName(int fieldIndex)
        {
            return this.DataReader.GetDataTypeName(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public string GetDataTypeName(string fieldName)
        {
            return this.GetDataTypeName(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public Type GetFieldType(int fieldIndex)
        {
            return this.DataReader.GetFieldType(fieldIndex);
        }

        /// <summary>
        /// Method abstraction.
        /// </summary>
        public Type GetFieldType(string fieldName)
        {
            return this.GetFieldType(this.DataReader.GetOrdinal(fieldName));
        }
        
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public IDataReader GetData(int fieldIndex)
        {
            return this.DataReader.GetData(fieldIndex);
        }
        
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public string GetName(int fieldIndex)
        {
            return this.DataReader.GetName(fieldIndex);
        }
        
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public int GetOrdinal(string fieldName)
        {
            return this.DataReader.GetOrdinal(fieldName);
        }
        
        /// <summary>
        /// Method abstraction.
        /// </summary>
        public int GetValues(object[] fields)
        {
            // Copies at most fields.Length values, starting at ordinal 0, and returns how many
            // were copied. Null fields arrive as DBNull.Value.
            return this.DataReader.GetValues(fields);
        }
        
        /// <summary>
        /// Property abstraction.
        /// </summary>
        public object this[string fieldName]
        {
            // Like GetValue, both indexers return DBNull.Value for null fields.
            get { return this.DataReader[fieldName]; }
        }

        /// <summary>
        /// Property abstraction.
        /// </summary>
        public object this[int fieldIndex]
        {
            get { return this.DataReader[fieldIndex]; }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// IsDBNull is tested first so that the converter never runs on a null field, where the
        /// typed getter would throw. Example: a DBNull Int32 column gives an int? without a value,
        /// and a column holding 42 gives 42.
        /// </summary>
        private Nullable<T> GetNullable<T>(int fieldIndex, FieldDataConversion<T> fieldConverter) where T : struct
        {
            return (this.DataReader.IsDBNull(fieldIndex)) ? new Nullable<T>() : new Nullable<T>(fieldConverter(fieldIndex));
        }
        #endregion
    }
}
