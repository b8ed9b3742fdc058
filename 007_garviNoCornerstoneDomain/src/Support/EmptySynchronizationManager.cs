/*
 * Implements ISynchronizationManager with no work: DownloadOrganizations ignores its credentials
 * and always returns false.
 */
namespace garviNo.Cornerstone.Domain.Support
{
    public class EmptySynchronizationManager : ISynchronizationManager
    {
        public EmptySynchronizationManager()
        {
        }

        public bool DownloadOrganizations(string username, string password)
        {
            return false;
        }
    }
}
