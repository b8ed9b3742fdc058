/*
 * Binds course recurrence entities to the generic MemoryRepository base so that it satisfies
 * ICourseRecurrenceRepository, with no queries of its own.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
  public class CourseRecurrenceMemoryRepository : MemoryRepository<ICourseRecurrence>, ICourseRecurrenceRepository
  {
  }
} 
