/*
 * Declares a reader contract that wraps an IDataReader and reads columns by field name instead of
 * by ordinal. Most typed getters are paired with a Nullable counterpart. SqlRepository returns it
 * from both GetNullableDataReader overloads. Callers step through rows with Read and NextResult,
 * fetch values by name, and finish with Close or Dispose.
 */
using System;
using System.Data;

namespace garviNo.Cornerstone.Database
{
    public interface INullableDataReader
    {
        /// <summary>
        /// Settable, so the wrapped reader can be assigned after the wrapper is created. Most
        /// members below share their names with IDataReader members.
        /// </summary>
        IDataReader DataReader
        {
            get;
            set;
        }

        void Close();

        int Depth
        {
            get;
        }

        DataTable GetSchemaTable();

        bool IsClosed
        {
            get;
        }

        bool NextResult();

        bool Read();

        int RecordsAffected
        {
            get;
        }

        void Dispose();

        int FieldCount
        {
            get;
        }

        bool GetBoolean(string fieldName);

        Nullable<bool> GetNullableBoolean(string fieldName);

        byte GetByte(string fieldName);

        Nullable<byte> GetNullableByte(string fieldName);

        /// <summary>
        /// Parameters follow the IDataReader.GetBytes pattern: field offset, target buffer, buffer
        /// offset and length.
        /// </summary>
        long GetBytes(string fieldName, long fieldOffset, byte[] buffer, int bufferOffset, int length);

        char GetChar(string fieldName);

        Nullable<char> GetNullableChar(string fieldName);

        long GetChars(string fieldName, long fieldOffset, char[] buffer, int bufferOffset, int length);

        DateTime GetDateTime(string fieldName);

        Nullable<DateTime> GetNullableDateTime(string fieldName);

        decimal GetDecimal(string fieldName);

        Nullable<decimal> GetNullableDecimal(string fieldName);

        double GetDouble(string fieldName);

        Nullable<double> GetNullableDouble(string fieldName);

        float GetFloat(string fieldName);

        Nullable<float> GetNullableFloat(string fieldName);

        Guid GetGuid(string fieldName);

        Nullable<Guid> GetNullableGuid(string fieldName);

        short GetInt16(string fieldName);

        Nullable<short> GetNullableInt16(string fieldName);

        int GetInt32(string fieldName);

        Nullable<int> GetNullableInt32(string fieldName);

        long GetInt64(string fieldName);

        Nullable<long> GetNullableInt64(string fieldName);

        string GetString(string fieldName);

        /// <summary>
        /// String is already a reference type, so this nullable variant returns a plain string
        /// rather than a Nullable.
        /// </summary>
        string GetNullableString(string fieldName);

        object GetValue(string fieldName);

        object GetNullableValue(string fieldName);

        bool IsDBNull(string fieldName);

        object this[string fieldName]
        {
            get;
        }

        Type GetFieldType(string fieldName);

        string GetDataTypeName(string fieldName);
    }
}
