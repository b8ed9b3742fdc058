/*
 * Builds reusable validation rules for entities of type T. Each rule is a ValidationRule wrapping
 * a predicate that reads the named property by reflection every time it is checked. A passing
 * value returns true. On failure the predicate returns false, except when
 * Entity.CurrentDataEntryMode is Headless, where it throws ValidationException carrying the rule's
 * message instead. The rule's name is the property name. Because ValidationRule equality and
 * ValidationRuleSet.Contains match on name, two rules built for the same property count as the
 * same rule.
 */
using System;
using System.Reflection;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.DomainLibrary
{
    public class StandardValidationRules<T> where T : IEntity
    {
        /// <summary>
        /// Requires a string with at least one non-whitespace character, so null, empty and
        /// all-blank values fail; for example "   " trims to length 0 and is rejected. The property
        /// name must exist on T, because GetProperty returns null otherwise and reading through it
        /// throws NullReferenceException.
        /// </summary>
        public static IValidationRule<T> GetStringRequiredRule(string propertyName, string errorMessage)
        {
            return new ValidationRule<T>( propertyName,
                                          errorMessage,
                                          delegate( T entity )
                                              {
                                                  bool good = false;
                                                  PropertyInfo inf = typeof( T ).GetProperty( propertyName );
                                                  // The as cast turns a non-string property value into
                                                  // null, so a property of any other type always fails
                                                  // this rule.
                                                  string propVal = inf.GetValue( entity, null ) as string;
                                                  if( propVal != null && propVal.Trim().Length > 0 )
                                                  {
                                                      good = true;
                                                  }
                                                  else if( Entity.CurrentDataEntryMode == DataEntryMode.Headless )
                                                  {
                                                      // In Headless mode a failure never comes back as
                                                      // false: the exception carries errorMessage to
                                                      // whoever ran the rule, and
                                                      // ValidationRuleSet.BrokenBy stops at that rule.
                                                      throw new ValidationException(errorMessage);
                                                  }
                                                  return good;
                                              } );
        }

        /// <summary>
        /// Passes any non-null value, so an empty string or a boxed default such as 0 or false is
        /// accepted. The message is the label followed by " is required", for both the stored
        /// description and the Headless exception.
        /// </summary>
        public static IValidationRule<T> GetObjectRequiredRule(string propertyName, string propertyLabel)
        {
            return new ValidationRule<T>( propertyName,
                                          propertyLabel + " is required",
                                          delegate( T entity )
                                              {
                                                  bool good = false;
                                                  PropertyInfo inf = typeof( T ).GetProperty( propertyName );
                                                  // Reading a value-type property boxes it, so such a
                                                  // property is never null here and the rule always
                                                  // passes for it.
                                                  object propVal = inf.GetValue( entity, null );
                                                  if( propVal != null )
                                                  {
                                                      good = true;
                                                  }
                                                  else if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                                  {
                                                      throw new ValidationException(propertyLabel + " is required");
                                                  }
                                                  return good;
                                              } );
        }

        /// <summary>
        /// Checks the trimmed length against an inclusive range. With bounds 2 and 5, "  ab " trims
        /// to "ab" of length 2 and passes, while "abcdef" of length 6 fails. Null fails even when
        /// minLength is 0, because the null test comes first.
        /// </summary>
        public static IValidationRule<T> GetPropertyLengthRule(
            string propertyName,
            string propertyLabel,
            int minLength,
            int maxLength
            )
        {
            return new ValidationRule<T>( propertyName,
                                          propertyLabel + " must be between " + minLength + " and " + maxLength +
                                          " characters in length",
                                          delegate( T entity )
                                              {
                                                  bool good = false;
                                                  PropertyInfo inf = typeof( T ).GetProperty( propertyName );
                                                  string propVal = inf.GetValue( entity, null ) as string;
                                                  if( propVal != null &&
                                                      ( propVal.Trim().Length >= minLength &&
                                                        propVal.Trim().Length <= maxLength )
                                                    )
                                                  {
                                                      good = true;
                                                  }
                                                  else if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                                  {
                                                      throw new ValidationException(propertyLabel + " must be between " + minLength + " and " + maxLength + " characters in length");
                                                  }
                                                  return good;
                                              } );
        }

        /// <summary>
        /// Same inclusive range check as GetPropertyLengthRule, but on the raw length, so leading
        /// and trailing spaces count. With bounds 2 and 5, "  ab " has length 5 and passes, while "
        /// abcd " has length 6 and fails. Null still always fails.
        /// </summary>
        public static IValidationRule<T> GetPropertyLengthUntrimmedRule(
            string propertyName,
            string propertyLabel,
            int minLength,
            int maxLength
            )
        {
            return new ValidationRule<T>( propertyName,
                                          propertyLabel + " must be between " + minLength + " and " + maxLength +
                                          " characters in length",
                                          delegate( T entity )
                                              {
                                                  bool good = false;
                                                  PropertyInfo inf = typeof( T ).GetProperty( propertyName );
                                                  string propVal = inf.GetValue( entity, null ) as string;
                                                  if( propVal != null &&
                                                      ( propVal.Length >= minLength &&
                                                        propVal.Length <= maxLength )
                                                    )
                                                  {
                                                      good = true;
                                                  }
                                                  else if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                                  {
                                                      throw new ValidationException(propertyLabel + " must be between " + minLength + " and " + maxLength + " characters in length");
                                                  }
                                                  return good;
                                              } );
        }

	/// <summary>
	/// Trimmed-length check that takes the full error message instead of building one from a label.
	/// The message is both the rule description and the Headless exception text. The parameter
	/// order differs from the label overload: the bounds come before the message.
	/// </summary>
	public static IValidationRule<T> GetPropertyLengthRule(
            string propertyName,
            int minLength,
            int maxLength,
            string errorMessage
            )
        {
            return new ValidationRule<T>( propertyName,
					  errorMessage,
                                          delegate( T entity )
                                              {
                                                  bool good = false;
                                                  PropertyInfo inf = typeof( T ).GetProperty( propertyName );
                                                  string propVal = inf.GetValue( entity, null ) as string;
                                                  if( propVal != null &&
                                                      ( propVal.Trim().Length >= minLength &&
                                                        propVal.Trim().Length <= maxLength )
                                                    )
                                                  {
                                                      good = true;
                                                  }
                                                  else if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                                  {
                                                      throw new ValidationException(errorMessage);
                                                  }
                                                  return good;
                                              } );
        }
    }
}
