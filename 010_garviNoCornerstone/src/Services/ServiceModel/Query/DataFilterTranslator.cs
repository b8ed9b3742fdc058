/*
 * Converts query filters between the domain DataFilter and its DataFilterDTO wire form. The
 * operator is mapped through its enum name, and the operand list is copied item by item, so the
 * two objects never share a list.
 */
using System;
using garviNo.Cornerstone.DomainLibrary.Query;

namespace garviNo.Cornerstone.Services.ServiceModel.Query
{
	public class DataFilterTranslator
	{
		public DataFilterTranslator()
		{
		}

		public DataFilter RestoreFilter(DataFilterDTO dto)
		{
			DataFilter filter = new DataFilter();
			
			// Parsing ignores case, so any casing of a member name matches. A null operator throws
			// ArgumentNullException, and an empty or unknown name throws ArgumentException.
			filter.Operator = (Operator) Enum.Parse(typeof(Operator), dto.Operator, true);

			filter.FieldName = dto.FieldName;
			filter.Operand1 = dto.Operand1;
			filter.Operand2 = dto.Operand2;
			if (dto.OperandStringList != null)
			{
				foreach (var value in dto.OperandStringList)
				{
					filter.OperandStringList.Add(value);
				}
			}

			return filter;
		}

		public DataFilterDTO StoreFilter(DataFilter filter)
		{
			DataFilterDTO dto = new DataFilterDTO();
			// Gives null for a value that is not defined in the enum.
			dto.Operator = Enum.GetName(typeof(Operator), filter.Operator);
			dto.Operand1 = filter.Operand1;
			dto.Operand2 = filter.Operand2;
			dto.FieldName = filter.FieldName;

			if (filter.OperandStringList != null)
			{
				foreach (string value in filter.OperandStringList)
				{
					dto.OperandStringList.Add(value);
				}
			}

			return dto;
		}
	}
}
