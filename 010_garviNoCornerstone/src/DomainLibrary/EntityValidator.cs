using System;
using System.Collections.Generic;

namespace garviNo.Cornerstone.DomainLibrary
{
	/// <summary>
	/// Defines the standard behavior for all validators. Validators provide a 
	/// means of validating attributes for an entity based on the data entry
	/// mode that is currently defined. Once a validator is creator it may be
	/// updated with a new data entry mode at any time and the validation 
	/// rules will be updated accordingly.
	/// 
	/// This class is primarily here so that skinnying down the code base can be possible.
	/// The validator calls to entities should have been here to begin with.
	/// </summary>
	public class EntityValidator : IEntityValidator
	{
		public EntityValidator()
		{
		}

		/// <summary>
		/// Constructs a dictionary containing the rules for validating a single property
		/// of an entity. The property rule consists of a key containing the property name
		/// and a value containing a validation rule set. 
		/// </summary>
		/// <returns></returns>
		public virtual Dictionary<string, IValidationRuleSet> GetPropertyRules()
		{
			// The base class defines no property rules. An empty dictionary, not null, is returned
			// so callers can enumerate it directly.
			return new Dictionary<string, IValidationRuleSet>();
		}

		public virtual IValidationRuleSet GetSaveRules()
		{
			// The base class returns null for save rules. Subclasses override this, and callers
			// must handle a null result.
			return null;
		}

		public virtual IValidationRuleSet GetDeleteRules()
		{
			// Delete rules are null in the base class as well, under the same contract as the save
			// rules.
			return null;
		}

		/// <summary>
		/// Gets or sets the current data entry mode
		/// </summary>
		public DataEntryMode CurrentDataEntryMode { get; set; }

		/// <summary>
		/// Creates a validation rule set based on the vararg list of rules passed in.
		/// </summary>
		/// <typeparam name="E"></typeparam>
		/// <param name="rules"></param>
		/// <returns></returns>
		protected ValidationRuleSet<E> CreateValidationRuleSet<E>(params IValidationRule<E>[] rules) where E : IEntity
		{
			// The params form allows rules to be listed inline; the IList overload below covers
			// rules built up at runtime.
			return new ValidationRuleSet<E>(rules);
		}

		/// <summary>
		/// Creates a validation rule set based on the vararg list of rules passed in.
		/// </summary>
		/// <typeparam name="E"></typeparam>
		/// <param name="rules"></param>
		/// <returns></returns>
		protected ValidationRuleSet<E> CreateValidationRuleSet<E>(IList<IValidationRule<E>> rules) where E : IEntity
		{
			return new ValidationRuleSet<E>(rules);
		}

		/// <summary>
		/// Creates a validation rule from the name, description, and validation
		/// predicate.
		/// </summary>
		/// <typeparam name="E"></typeparam>
		/// <param name="ruleName"></param>
		/// <param name="ruleDescription"></param>
		/// <param name="validationPredicate"></param>
		/// <returns></returns>
		protected ValidationRule<E> CreateValidationRule<E>(string ruleName, string ruleDescription, Predicate<E> validationPredicate)
			where E : IEntity
		{
			// The predicate receives the entity and must return true when the entity passes the
			// rule.
			return new ValidationRule<E>(ruleName, ruleDescription, validationPredicate);
		}

		/// <summary>
		/// Returns a validation rule for a string that is required (Cant be null or empty)
		/// </summary>
		/// <typeparam name="E"></typeparam>
		/// <param name="propertyName"></param>
		/// <param name="errorMessage"></param>
		protected IValidationRule<E> GetStringRequiredRule<E>(String propertyName, String errorMessage) where E : IEntity
		{
			// The string is rejected when it is null or empty, per the rule's description.
			return StandardValidationRules<E>.GetStringRequiredRule(propertyName, errorMessage);
		}

		/// <summary>
		/// Returns a validation rule for a object that is required (Cant be null)
		/// </summary>
		/// <typeparam name="E"></typeparam>
		/// <param name="propertyName"></param>
		/// <param name="propertyLabel"></param>
		protected IValidationRule<E> GetObjectRequiredRule<E>(String propertyName, String propertyLabel) where E : IEntity
		{
			return StandardValidationRules<E>.GetObjectRequiredRule(propertyName, propertyLabel);
		}

		/// <summary>
		/// Returns a validation rule for a string with a length restriction.  The
		/// string is trimmed before it is checked.
		/// </summary>
		/// <typeparam name="E"></typeparam>
		/// <param name="propertyName"></param>
		/// <param name="propertyLabel"></param>
		/// <param name="minLength"></param>
		/// <param name="maxLength"></param>
		protected IValidationRule<E> GetPropertyLengthRule<E>(String propertyName, String propertyLabel, int minLength, int maxLength) where E : IEntity
		{
			// This variant trims the value before measuring its length, so surrounding spaces do
			// not count toward the limits.
			return StandardValidationRules<E>.GetPropertyLengthRule(propertyName, propertyLabel, minLength, maxLength);
		}

		/// <summary>
		/// Returns a validation rule for a string with a length restriction.
		/// The non-default error message can also be supplied.
		/// </summary>
		/// <typeparam name="E"></typeparam>
		/// <param name="propertyName"></param>
		/// <param name="minLength"></param>
		/// <param name="maxLength"></param>
		/// <param name="errorMessage"></param>
		protected IValidationRule<E> GetPropertyLengthRule<E>(String propertyName, int minLength, int maxLength, String errorMessage)
			where E : IEntity
		{
			// This overload takes an explicit error message in place of a label-based default.
			return StandardValidationRules<E>.GetPropertyLengthRule(propertyName, minLength, maxLength, errorMessage);
		}

		/// <summary>
		/// Returns a validation rule for a string with a length restriction.  The
		/// string is untrimmed before it is tested.
		/// </summary>
		/// <typeparam name="E"></typeparam>
		/// <param name="propertyName"></param>
		/// <param name="propertyLabel"></param>
		/// <param name="minLength"></param>
		/// <param name="maxLength"></param>
		protected IValidationRule<E> GetPropertyLengthUntrimmedRule<E>(String propertyName, String propertyLabel, int minLength, int maxLength)
			where E : IEntity
		{
			// This variant measures the raw value, so leading and trailing whitespace count toward
			// the limits.
			return StandardValidationRules<E>.GetPropertyLengthUntrimmedRule(propertyName, propertyLabel, minLength, maxLength);
		}
	}
}
