using System.Collections.Generic;

namespace garviNo.Cornerstone.DomainLibrary
{
	public interface IValidationRuleSet
	{
		/// <summary>
		/// Note: empty set returns null, else the first rule broken is returned.  Use Count() to show if there are more broken rules in th available rule set.
		/// </summary>
		/// <returns></returns>
		IValidationRuleSet BrokenBy(IEntity entity);

		/// <summary>
		/// Does this rule set contain (exists already) this rule, which must have an implemenation of GetHashCode.
		/// </summary>
		/// <param name="rule"></param>
		/// <returns></returns>
		bool Contains(IRule rule);

		/// <summary>
		/// Use to present errors to the user based on the rules that were broken.
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Messages for the broken rules, one entry for each rule counted by Count.
		/// </summary>
		List<string> Messages { get; }

		/// <summary>
		/// True when the set holds no rules, which is the case a check against BrokenBy treats as
		/// passing.
		/// </summary>
		bool IsEmpty { get; }
	}
}
