using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for the response choices of questions.
    /// </summary>
    public interface IResponseChoiceRepository : IEntityRepository, IRepository<IResponseChoice>
    {
    }
}
