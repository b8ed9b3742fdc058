/*
 * Holds mobile-access settings: an enable flag, a computer name, a password pair with a hash,
 * session-code options and a web-student switch.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IMobileSettings : DomainLibrary.IEntity, INotifyPropertyChanged
    {
        bool Enabled { get; set; }
        string ComputerName { get; set; }
        string Password { get; set; }
        string ConfirmPassword { get; set; }
        /// <summary>
        /// Read-only through this interface, unlike Password and ConfirmPassword, so callers
        /// holding an IMobileSettings can't assign it.
        /// </summary>
        string HashedPassword { get; }
        bool UseConstructedResponse { get; set; }
        bool RequireSessionCode { get; set; }
        string SessionCode { get; set; }
        string FingerprintUsedForSessionCode { get; set; }
        string UrlUsedForSessionCode { get; set; }
        bool AllowWebStudents { get; set; }

    }
}
