/*
 * Records one usage entry for a fingerprint and a software version as two string key-value pairs,
 * one for context and one for detail.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IUsage : DomainLibrary.IEntity, INotifyPropertyChanged
    {
        string Fingerprint { get; set; }
        string SoftwareVersion { get; set; }
        string ContextKey { get; set; }
        string ContextValue { get; set; }
        string DetailKey { get; set; }
        string DetailValue { get; set; }
    }
}
