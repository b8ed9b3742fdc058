using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain
{
    /// <summary>
    /// Returns true when the given user meets the privilege condition.
    /// </summary>
    public delegate bool PrivilegeValidationDelegate(IUser user);

    public interface IPrivilegeValidator
    {
        /// <summary>
        /// Gets/sets the returned evaluation value.
        /// </summary>
        PrivilegeValidationDelegate IsPrivilegeValid { get; set; }

        /// <summary>
        /// Gets/sets the validation message.
        /// </summary>
        string ValidationMessage { get; set; }
    }
}
