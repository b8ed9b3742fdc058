using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for answer key questions.
    /// </summary>
    public interface IQuestionRepository : IEntityRepository, IRepository<IQuestion>
    {
    }
}
