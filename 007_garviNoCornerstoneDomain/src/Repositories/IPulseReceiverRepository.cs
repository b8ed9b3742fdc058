using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for Pulse receivers.
    /// </summary>
    public interface IPulseReceiverRepository : IEntityRepository, IRepository<IPulseReceiver>
    {
    }
}
