/*
 * Extends the generic repository of constructed responses with one query that returns the
 * responses with images for a single session student.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface ITeachingSessionConstructedResponseRepository : IEntityRepository, IRepository<ITeachingSessionConstructedResponse>
    {
        IEnumerable<ITeachingSessionConstructedResponse> GetResponsesWithImagesForStudent(ITeachingSessionStudent sessionStudent);
    }
}
