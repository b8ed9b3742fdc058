/*
 * Extends the generic ITeachingSessionResponse repository with one lookup that pairs a session
 * student with a session question and returns a single response.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface ITeachingSessionResponseRepository : IEntityRepository, IRepository<ITeachingSessionResponse>
    {
        ITeachingSessionResponse GetStudentResponseForQuestion(ITeachingSessionStudent sessionStudent, ITeachingSessionQuestion sessionQuestion);
    }
}
