using System.Collections.Generic;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// A validator stores information to validate the enclosing entities of the same type.
    /// 
    /// For an entity such as a Person, we would have an IEntityValidator&lt;Person&gt; implementation which would have three outputs:
    ///     * IValidationRuleSet PersonValidator.SaveRules -> to call before writing entity to database
    ///     * IValidationRuleSet PersonValidator.DeleteRules -> to call before deleting from database (in practice removing logically)
    ///     * Dictionary&lt;string,IValidationRuleSet&gt; PersonValidator.PropertyRules -> as needed before accessing setter properties
    ///     
    /// A <see cref="IRepository&lt;T&gt "/>.Save generally would have logic to check against the appropriate validation rule set prior to attempting to write
    /// the record to the database.
    /// 
    /// <see cref="IEntity&lt;T&gt "/>.SetProperty generally would have logic to check against the appropriate validation rule set, if available, prior to
    /// bind a value to the property.
    /// </summary>
    public interface IEntityValidator
    {
        /// <summary>
        /// Keyed by property name; SetProperty consults these only while validation on property set
        /// is enabled.
        /// </summary>
        Dictionary<string, IValidationRuleSet> GetPropertyRules();
        IValidationRuleSet GetSaveRules();
        IValidationRuleSet GetDeleteRules();

        /// <summary>
        /// Lets each validator change how it checks input to suit the current data entry mode.
        /// </summary>
        DataEntryMode CurrentDataEntryMode { get; set; }
    }
}
