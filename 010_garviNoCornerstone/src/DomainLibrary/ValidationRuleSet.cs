/*
 * Holds the rules for entity type T. BrokenBy runs each rule against an entity and returns a new
 * set holding only the failed rules. Count, IsEmpty and Messages on that set then report the
 * failures, one description per failed rule.
 */
using System;
using System.Collections.Generic;

namespace garviNo.Cornerstone.DomainLibrary
{
	public class ValidationRuleSet<T> : IValidationRuleSet where T : IEntity
	{
		private readonly IList<IValidationRule<T>> validationRules;

		/// <summary>
		/// The params array is copied into a new list, while the other constructor keeps the
		/// caller's list itself.
		/// </summary>
		public ValidationRuleSet(params IValidationRule<T>[] rules) : this(new List<IValidationRule<T>>(rules))
		{
		}

		public ValidationRuleSet(IList<IValidationRule<T>> rules)
		{
			validationRules = rules;
		}

		#region IValidationRuleSet Members

		public IValidationRuleSet BrokenBy(IEntity entity)
		{
			IList<IValidationRule<T>> brokenRules = new List<IValidationRule<T>>();
			foreach( IValidationRule<T> rule in validationRules )
			{
				// The entity must be a T, or the cast throws InvalidCastException. A rule running
				// in Headless mode can throw here instead of returning false, which ends the loop
				// with no set returned.
				if( !rule.IsSatisfiedBy((T) entity) )
				{
					brokenRules.Add(rule);
				}
			}
			return new ValidationRuleSet<T>(brokenRules);
		}

		public bool Contains(IRule rule)
		{
			foreach( var r in validationRules )
			{
				// Matches by name only, so any rule on the same property name counts as contained.
				if(rule.Name.Equals(r.Name))
				{
					return true;
				}
			}
			return false;
		}

		public int Count
		{
			get { return validationRules.Count; }
		}

		public bool IsEmpty
		{
			get { return Count == 0; }
		}

		public List<string> Messages
		{
			get 
			{
				var msgs = new List<string>();
				foreach( var rule in validationRules )
				{
					msgs.Add( rule.Description );
				}
				return msgs;
			}
		}

		#endregion
	}
}
