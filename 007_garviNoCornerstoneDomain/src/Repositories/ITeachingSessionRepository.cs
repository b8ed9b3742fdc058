/*
 * Extends the generic ITeachingSession repository with getters for the current session and the
 * current self-paced session, and lists of open sessions. It also adds per-course and per-student
 * queries.
 */
using System.Collections.Generic;
using System;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface ITeachingSessionRepository : IEntityRepository, IRepository<ITeachingSession>
    {
        ITeachingSession GetCurrentTeachingSession();
        IEnumerable<ITeachingSession> GetOpenSessions();
        IEnumerable<ITeachingSession> GetAllOpenSessions();
        ITeachingSession GetCurrentSelfPacedSession();
        IEnumerable<ITeachingSession> GetOpenSelfPacedSessions();
        /// <summary>
        /// Takes the course plus a pair of DateTime values that bound the range.
        /// </summary>
        IEnumerable<ITeachingSession> GetByCourseAndDateRange(ICourse course, DateTime minTime, DateTime maxTime);
        IEnumerable<ITeachingSession> GetAllTeachingSessionsForCourse(ICourse course);

        IEnumerable<ITeachingSession> GetAllSessionsForStudent(IStudent student);
    }
}
