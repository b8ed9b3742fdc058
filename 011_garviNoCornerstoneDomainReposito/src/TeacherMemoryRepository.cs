/*
 * Binds teacher entities to the generic MemoryRepository base to satisfy ITeacherRepository, and
 * adds no queries of its own.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
  public class TeacherMemoryRepository : MemoryRepository<ITeacher>, ITeacherRepository
  {
  }
} 
