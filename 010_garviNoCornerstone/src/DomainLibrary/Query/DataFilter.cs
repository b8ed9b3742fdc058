using System.Collections.Generic;

namespace garviNo.Cornerstone.DomainLibrary.Query
{

	/// <summary>
	/// This is a filter of the form FieldName Operator operands. OperandStringList carries
	/// multi-value operands.
	/// </summary>
	public interface IDataFilter
	{
		List<string> OperandStringList
		{
			get;
			set;
		}
		string FieldName
		{
			get;
			set;
		}

		Operator Operator
		{
			get;
			set;
		}

		string Operand1
		{
			get;
			set;
		}

		string Operand2
		{
			get;
			set;
		}

		/// <summary>
		/// This is a generic place holder for data that might be 
		/// need to be set post do a data filter.  
		/// 
		/// For example, if we filter on a time stamp. In order to 
		/// do the filter we need to convert the time to UTC.  Then in  
		/// the data we need to convert it back to something the
		/// application expects. This is a spot where that can be stored 
		/// </summary>
		object TmpValue1
		{
			get;
			set;
		}

		/// <summary>
		/// This is a generic place holder for data that might be 
		/// need to be set post do a data filter.  
		/// 
		/// For example, if we filter on a time stamp. In order to 
		/// do the filter we need to convert the time to UTC.  Then in  
		/// the data we need to convert it back to something the
		/// application expects. This is a spot where that can be stored 
		/// </summary>
		object TmpValue2
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Represents a filter constraint applied to a specifically-typed 
	/// list of Entities at the query level.
	/// </summary>
	public class DataFilter : IDataFilter
	{
		public DataFilter()
		{
			// The list starts empty, not null. The setter can still assign null, and the
			// translator allows for that.
			OperandStringList = new List<string>();
		}

		public string FieldName { get; set; }
		public Operator Operator { get; set; }
		public string Operand1 { get; set; }
		public string Operand2 { get; set; }
		public List<string> OperandStringList { get; set; }

		/// <summary>
		/// This is a generic place holder for data that might be 
		/// need to be set post do a data filter.  
		/// 
		/// For example, if we filter on a time stamp. In order to 
		/// do the filter we need to convert the time to UTC.  Then in  
		/// the data we need to convert it back to something the
		/// application expects. This is a spot where that can be stored 
		/// </summary>
		public object TmpValue1 { get; set; }


		/// <summary>
		/// This is a generic place holder for data that might be 
		/// need to be set post do a data filter.  
		/// 
		/// For example, if we filter on a time stamp. In order to 
		/// do the filter we need to convert the time to UTC.  Then in  
		/// the data we need to convert it back to something the
		/// application expects. This is a spot where that can be stored 
		/// </summary>
		public object TmpValue2 { get; set; }
	}

}
