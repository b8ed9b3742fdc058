/*
 * Describes a database parameter in provider-neutral terms, for ISqlDataLayer.CreateParameter to
 * turn into an IDbDataParameter. Its properties match IDbDataParameter's, except that DataType
 * uses the local SqlDataLayerDbType enum instead of DbType.
 */
using System;

namespace garviNo.Cornerstone.Database
{
    public interface ISqlParameterRequest
    {
        SqlDataLayerDbType DataType
        {
            get;
            set;
        }

        System.Data.ParameterDirection Direction
        {
            get;
            set;
        }

        bool IsNullable
        {
            get;
            set;
        }

        string ParameterName
        {
            get;
            set;
        }

        byte Precision
        {
            get;
            set;
        }

        byte Scale
        {
            get;
            set;
        }

        int Size
        {
            get;
            set;
        }

        string SourceColumn
        {
            get;
            set;
        }

        System.Data.DataRowVersion SourceVersion
        {
            get;
            set;
        }

        object Value
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The values are explicit and the enum is serializable, so renumbering members would change
    /// persisted numbers. Names mostly match System.Data.DbType but the numbers do not: Binary is 2
    /// here and 1 in DbType, and Text has no DbType peer. A plain cast between the two therefore
    /// maps to the wrong type.
    /// </summary>
    [Serializable]
    public enum SqlDataLayerDbType
    {
        AnsiString = 0,
        AnsiStringFixedLength = 1,
        Binary = 2,
        Byte = 3,
        Boolean = 4,
        Currency = 5,
        Date = 6,
        DateTime = 7,
        DateTime2 = 8,
        DateTimeOffset = 9,
        Decimal = 10,
        Double = 11,
        Guid = 12,
        Int16 = 13,
        Int32 = 14,
        Int64 = 15,
        Object = 16,
        SByte = 17,
        Single = 18,
        String = 19,
        StringFixedLength = 20,
        Text = 21,
        Time = 22,
        UInt16 = 23,
        UInt32 = 24,
        UInt64 = 25,
        VarNumeric = 26,
        Xml = 27
    }
}
