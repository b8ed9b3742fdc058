/*
 * Declares a single organization download call that takes a username and password and returns a
 * bool.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
namespace garviNo.Cornerstone.Domain.Support
{
    public interface ISynchronizationManager
    {
        bool DownloadOrganizations(string username, string password);
    }
}
