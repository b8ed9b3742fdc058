using System.Data.Common;
using NHibernate;
using NHibernate.Engine;
using NHibernate.SqlTypes;
using NHibernate.Type;

namespace garviNo.Cornerstone.Domain.Repositories
{
	/// <summary>
	/// Persists GenericEnum as a string value.
	/// </summary>
	public class GenericEnumMapper<TEnum> : EnumStringType
	{
		/// <summary>
		/// Constructs a EnumStringType.
		/// </summary>
		public GenericEnumMapper()
			: base(typeof(TEnum))
		{
		}
	}
}
