/*
 * Screenshot storage scoped by session Guid: first, last and by-order lookups, a descending
 * listing, the next order value and a count.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface ILessonScreenshotRepository : IEntityRepository, IRepository<ILessonScreenshot>
    {
        ILessonScreenshot GetFirst(Guid sessionId);
        ILessonScreenshot GetLast(Guid sessionId);
        /// <summary>
        /// Takes an int order and a session Guid, matching the int Order on ILessonScreenshot.
        /// </summary>
        ILessonScreenshot GetByOrder(int order, Guid sessionId);
        IEnumerable<ILessonScreenshot> GetAllInDescendingOrder(Guid sessionId);
        int GetNextOrder(Guid sessionId);
        int GetScreenshotCount(Guid sessionId);
    }
}
