using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for the correct answers of session questions.
    /// </summary>
    public interface ITeachingSessionQuestionAnswerRepository : IEntityRepository, IRepository<ITeachingSessionQuestionAnswer>
    {
    }
}
