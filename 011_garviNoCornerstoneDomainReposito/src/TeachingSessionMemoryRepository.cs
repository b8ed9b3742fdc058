using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of teaching sessions.
    /// </summary>
    public class TeachingSessionMemoryRepository : MemoryRepository<ITeachingSession>, ITeachingSessionRepository
    {
        /// <summary>
        /// Gets the current session.  This is the session that either is open, or was the last session.
        /// </summary>
        /// <returns></returns>
        public ITeachingSession GetCurrentTeachingSession()
        {
            // Latest CreatedTime wins, whether or not that session is still open; null when there
            // are no sessions.
            return GetAll().OrderByDescending(x => x.CreatedTime).FirstOrDefault();
        }

        /// <summary>
        /// Gets the open sessions.  Either zero or one session should be open at any time.
        /// </summary>
        /// <returns>
        /// A collection of active (open) teaching sessions
        /// </returns>
        public IEnumerable<ITeachingSession> GetOpenSessions()
        {
            // A session counts as open while EndTime still equals Entity.DefaultDate, meaning it
            // was never closed.
            return GetAll()
                .Cast<ITeachingSession>()
                .Where(s => s.EndTime == Entity.DefaultDate);
        }

        /// <summary>
        /// Gets all open sessions in the database
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ITeachingSession> GetAllOpenSessions()
        {
            // Same filter as GetOpenSessions, so both return the same sessions.
            return GetAll()
                .Cast<ITeachingSession>()
                .Where(s => s.EndTime == Entity.DefaultDate);
        }

        /// <summary>
        /// Gets the current CBL (Self Paced) session.
        /// </summary>
        /// <returns></returns>
        public ITeachingSession GetCurrentSelfPacedSession()
        {
            // Returns the first open self-paced session in storage order and null if none; any
            // others are ignored.
            return GetAll()
                .Cast<ITeachingSession>()
                .Where(s => s.EndTime == Entity.DefaultDate && s.IsSelfPaced)
                .FirstOrDefault();
        }

        /// <summary>
        /// Like GetCurrentSelfPacedSession, but returns every open self-paced session.
        /// </summary>
        public IEnumerable<ITeachingSession> GetOpenSelfPacedSessions()
        {
            return GetAll()
                .Cast<ITeachingSession>()
                .Where(s => s.EndTime == Entity.DefaultDate && s.IsSelfPaced);
        }

        /// <summary>
        /// Get the teaching session that contains a particular course, start time and end time.
        /// </summary>
        /// <param name="course">The course.</param>
        /// <param name="minTime">The min time.</param>
        /// <param name="maxTime">The max time.</param>
        /// <returns>The list of teaching session that match the specified criteria.</returns>
        public IEnumerable<ITeachingSession> GetByCourseAndDateRange(ICourse course, DateTime minTime, DateTime maxTime)
        {
            // get the list of all teaching sessions that have a specified course
            return GetAll()
                .Cast<ITeachingSession>()
                .Where(s => s.Course.Id == course.Id && s.EndTime >= minTime && s.EndTime <= maxTime);
        }

        /// <summary>
        /// Gets the list of all the Teaching Sessions for a specified course.
        /// </summary>
        /// <param name="course">The course.</param>
        /// <returns></returns>
        public IEnumerable<ITeachingSession> GetAllTeachingSessionsForCourse(ICourse course)
        {
            // get the list of all teaching sessions that have a specified course
            return GetAll()
                .Cast<ITeachingSession>()
                .Where(s => s.Course.Id == course.Id);
        }

        /// <summary>
        /// Gets all sessions for a student
        /// </summary>
        /// <param name="student"></param>
        /// <returns></returns>
        public IEnumerable<ITeachingSession> GetAllSessionsForStudent(IStudent student)
        {
            // Lazy iterator, so nothing is read until enumeration and the repository is read again
            // each time it is enumerated.
            foreach (var s in GetAll())
            {
                foreach (var sessionStudent in s.Students)
                {
                    // Throws on a session student whose Student is null, unlike GetByStudent in
                    // the student repository.
                    if (sessionStudent.Student.Id == student.Id)
                    {
                        yield return s;
                        // Stops after the first match so a session is returned only once, even if
                        // the student is listed in it twice.
                        break;
                    }
                }
            }
        }
    }
}
