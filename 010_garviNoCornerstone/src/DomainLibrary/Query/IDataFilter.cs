/*
 * One query condition: a field name, an Operator, and operands held as two strings or a string
 * list.
 */
using System.Collections.Generic;

namespace garviNo.Cornerstone.DomainLibrary.Query
{
	public interface IDataFilter
    {
        string FieldName { get; set; }

        string Operand1 { get; set; }

        string Operand2 { get; set; }

        Operator Operator { get; set; }

		List<string> OperandStringList { get; set; }
    }
}
