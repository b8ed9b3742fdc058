/*
 * Wire form of a query filter, with the operator carried as text; every member is optional in the
 * data contract.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
	[DataContract(Namespace = "http://schemas.vendor-sample.example/cornerstone/servicemodel")]
	public class DataFilterDTO
	{
		/// <summary>
		/// Members start as empty strings and an empty list, so a new DTO starts without nulls; an
		/// empty Operator still fails enum parsing when the DTO is restored.
		/// </summary>
		public DataFilterDTO()
		{
			FieldName = string.Empty;
			Operator = string.Empty;
			Operand1 = string.Empty;
			Operand2 = string.Empty;
			OperandStringList = new List<string>();
		}


		[DataMember(IsRequired = false)]
		public string FieldName
		{
			get;
			set;
		}

		[DataMember(IsRequired = false)]
		public string Operator
		{
			get;
			set;
		}

		[DataMember(IsRequired = false)]
		public string Operand1
		{
			get;
			set;
		}

		[DataMember(IsRequired = false)]
		public string Operand2
		{
			get;
			set;
		}

		[DataMember(IsRequired = false)]
		public List<string> OperandStringList
		{
			get;
			set;
		}
	}
}
