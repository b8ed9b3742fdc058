using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for multiple choice responses.
    /// </summary>
    public interface ITeachingSessionMultipleChoiceResponseRepository : IEntityRepository, IRepository<ITeachingSessionMultipleChoiceResponse>
    {
    }
}
