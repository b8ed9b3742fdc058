/*
 * Answers per-session questions about stored ILessonScreenshot items, matching on
 * TeachingSession.Id and ranking by Order. GetFirst and GetLast take the lowest and highest Order,
 * GetByOrder takes one exact Order, and GetNextOrder builds on GetLast to give the next free
 * position. Every query scans the whole GetAll result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public class LessonScreenshotMemoryRepository : MemoryRepository<ILessonScreenshot>, ILessonScreenshotRepository
    {
        public ILessonScreenshot GetFirst(Guid sessionId)
        {
            // An ascending sort plus FirstOrDefault picks the lowest Order; the result is null
            // when the session has no screenshots.
            return (from ss in GetAll().Cast<ILessonScreenshot>() where ss.TeachingSession.Id == sessionId orderby ss.Order select ss).FirstOrDefault();
        }
        public ILessonScreenshot GetLast(Guid sessionId)
        {
            return (from ss in GetAll().Cast<ILessonScreenshot>() where ss.TeachingSession.Id == sessionId orderby ss.Order descending select ss).FirstOrDefault();
        }

        public ILessonScreenshot GetByOrder(int order, Guid sessionId)
        {
            // The two where clauses act as one AND filter; if several screenshots share an Order,
            // the first in GetAll order is returned.
            return (from ss in GetAll().Cast<ILessonScreenshot>() where ss.TeachingSession.Id == sessionId where ss.Order == order select ss).FirstOrDefault();
        }
        
        public IEnumerable<ILessonScreenshot> GetAllInDescendingOrder(Guid sessionId)
        {
            return (from ss in GetAll().Cast<ILessonScreenshot>() where ss.TeachingSession.Id == sessionId orderby ss.Order descending select ss);
        }

        /// <summary>
        /// Gives one more than the highest Order, so if the highest is 4 the result is 5. A session
        /// with no screenshots gives 0.
        /// </summary>
        public int GetNextOrder(Guid sessionId)
        {
            ILessonScreenshot last = this.GetLast(sessionId);
            return last == null ? 0 : last.Order + 1;
        }

        public int GetScreenshotCount(Guid sessionId)
        {
            // Counts the matches for this session only; the result is 0 when it has none.
            return (from ss in GetAll().Cast<ILessonScreenshot>() where ss.TeachingSession.Id == sessionId select ss).Count();            
        }
    }
}
