/*
 * Server-wide settings: an auth session timeout in minutes, filespace limits held as long, a
 * client update switch and a database version string.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IServerSettings : DomainLibrary.IEntity, INotifyPropertyChanged
    {
        int AuthSessionTimeoutMinutes { get; set; }
        long SystemwideFilespaceAllocation { get; set; }
        long PerUserFilespaceAllocation { get; set; }
        bool CanClientUpdate { get; set; }

        string DatabaseVersion { get; set; }
    }
}
