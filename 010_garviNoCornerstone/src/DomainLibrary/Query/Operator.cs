/*
 * Comparisons a filter can apply to a field: value tests, null checks, string length tests and
 * list membership.
 */
namespace garviNo.Cornerstone.DomainLibrary.Query
{
	public enum Operator
	{
		Equal,
		NotEqual,
		Contains,
		GreaterThan,
		GreaterThanOrEqual,
		LessThan,
		LessThanOrEqual,
		BetweenInclusive,
		IsNull,
		IsNotNull,
		Length,
		LengthGreaterThan,
		LengthGreaterThanOrEqual,
		LengthLessThan,
		LengthLessThanOrEqual,
		InStringList
    }
}
