using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for message center messages.
    /// </summary>
    public interface IMessageCenterMessageRepository : IEntityRepository, IRepository<IMessageCenterMessage>
    {
    }
}
