/*
 * A named rule that tests whether an entity of type T satisfies it.
 */
namespace garviNo.Cornerstone.DomainLibrary
{
	public interface IValidationRule<T> : IRule
	{
		bool IsSatisfiedBy(T entity);
	}
}
