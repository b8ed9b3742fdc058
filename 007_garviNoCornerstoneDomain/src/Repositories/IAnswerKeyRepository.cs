/*
 * Answer key storage plus a question count per key and a check for linked teaching sessions.
 */
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IAnswerKeyRepository : IRepository<IAnswerKey>, IEntityRepository
    {
        int GetQuestionCount(IAnswerKey answerKey);

        bool HasTeachingSessions(IAnswerKey answerKey);
    }
}
