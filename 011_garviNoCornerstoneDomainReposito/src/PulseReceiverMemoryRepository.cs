/*
 * Ties IPulseReceiver entities to the generic MemoryRepository base and IPulseReceiverRepository
 * without adding members.
 */
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public class PulseReceiverMemoryRepository : MemoryRepository<IPulseReceiver>, IPulseReceiverRepository
    {
    }
}
