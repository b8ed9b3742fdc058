/*
 * Sort instruction on the wire; the data contract requires both members, yet the name starts as
 * null.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
	[DataContract(Namespace = "http://schemas.vendor-sample.example/cornerstone/servicemodel")]
	public class SortOrderDTO
	{
		public SortOrderDTO()
		{
		}

		[DataMember(IsRequired = true)]
		public string SortPropertyName
		{
			get;
			set;
		}


		[DataMember(IsRequired = true)]
		public bool IsAscending
		{
			get;
			set;
		}
	}
}
