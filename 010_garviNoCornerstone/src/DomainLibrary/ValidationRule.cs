/*
 * Wraps a predicate as a named validation rule. The predicate's result is returned as is, so it
 * must return true when the entity satisfies the rule. IsSatisfiedBy turns off AutoFlush on the
 * open persistence session while the predicate runs and turns it back on afterwards, even when the
 * predicate throws. With no open session the predicate simply runs.
 */
using System;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.DomainLibrary
{
	public class ValidationRule<T> : IRule, IValidationRule<T> where T : IEntity
	{
		private readonly Predicate<T> brokenPredicate;

		private readonly string name;
		private readonly string description;

		public ValidationRule(string ruleName, string ruleDescription, Predicate<T> rule)
		{
			name = ruleName;
			description = ruleDescription;
			brokenPredicate = rule;
		}

		#region IRule Members

		public string Name
		{
			get
			{
				return name;
			}
		}


		public string Description
		{
			get
			{
				return description;
			}
		}

		#endregion

		#region IValidationRule<T> Members

		public bool IsSatisfiedBy(T entity)
		{
			bool result = false;
			// The session manager must be resolvable from the application container. The finally
			// block always sets AutoFlush to true, whatever it was before the call.
			IPersistenceSession s = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().GetOpenSession();
			if( s != null )
			{
				s.AutoFlush = false;
			}
			try
			{
				result = brokenPredicate(entity);
			}
			finally
			{
				if( s != null )
				{
					s.AutoFlush = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Equality compares names only, so two rules with different predicates but the same name
		/// are equal.
		/// </summary>
		public override bool Equals(Object obj)
		{
			IValidationRule<T> otherRule = obj as IValidationRule<T>;
			return otherRule == null ? false : Name.Equals(otherRule.Name);
		}

		public override int GetHashCode()
		{
			return brokenPredicate.GetHashCode() + 99 * name.GetHashCode();
		}

		#endregion
	}
}
