using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for teachers.
    /// </summary>
    public interface ITeacherRepository : IEntityRepository, IRepository<ITeacher>
    {
    }
}
