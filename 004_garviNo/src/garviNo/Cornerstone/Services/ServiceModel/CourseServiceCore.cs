/*
 * Reads course data for callers by asking ApplicationContainer for an IPersistenceSessionManager,
 * running a read-only transacted callback, and querying ICourseRepository inside it. Four methods
 * turn entities into contract objects through a translator resolved per call and collect them in a
 * service result whose Success flag marks completion. GetLogicalClass, GetClasses and
 * GetCourseById log errors and rethrow them. The other three log the error and return their result
 * instead. The static logger is the only state shared between calls.
 */
namespace garviNo.Cornerstone.Services.ServiceModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using garviNo.Cornerstone.Configuration;
    using garviNo.Cornerstone.Domain.Entities;
    using garviNo.Cornerstone.Domain.Repositories;
    using garviNo.Cornerstone.DomainLibrary;
    using garviNo.Cornerstone.Utility;


    public class CourseServiceCore : ICourseService
    {
        /// <summary>
        /// Resolved when the type is first used, so ApplicationContainer must already be able to
        /// supply an ILogManager by then.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(CourseServiceCore));

        /// <summary>
        /// Adds at most one course. With one candidate it adds that one, and with several it adds
        /// the one picked by the two passes below. With none, Courses stays empty but Success is
        /// still set.
        /// </summary>
        public CourseListServiceResult GetLogicalClass()
        {
            var result = new CourseListServiceResult();
            try
            {
                var translator = ApplicationContainer.Instance.ResolveConcrete<ICourseTranslator>();
                // Set before any StoreEntity call so translated courses include recurrence data;
                // GetCourseById leaves this setting as the resolved translator has it.
                translator.IncludeUpcomingAndCurrentRecurrences = true;

                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, (session) =>
                {
                    // ToList materializes the candidates inside the read-only session so the count
                    // and both passes work on one fixed list.
                    var upcomingAndCurrentClasses = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetCurrentAndUpcomingClasses(10).ToList();

                    if (upcomingAndCurrentClasses.Count == 1)
                    {
                        result.Courses.Add(translator.StoreEntity(upcomingAndCurrentClasses[0]));
                    }
                    else if (upcomingAndCurrentClasses.Count > 1)
                    {
                        // First pass: the course whose UpcomingRecurrence starts earliest wins,
                        // and courses without one are skipped. Upcoming starts of 09:00 and 10:30
                        // select the 09:00 course, and strict < keeps the earlier list entry on
                        // ties.
                        ICourse bestClassToReturn = null;
                        foreach (var course in upcomingAndCurrentClasses)
                        {
                            ICourseRecurrence upcomingRecurrence = course.UpcomingRecurrence;

                            if (upcomingRecurrence != null)
                            {
                                // bestClassToReturn.UpcomingRecurrence is only read once
                                // bestClassToReturn has been set from a course whose
                                // UpcomingRecurrence was non-null.
                                if (bestClassToReturn == null || ((upcomingRecurrence.StartTime < bestClassToReturn.UpcomingRecurrence.StartTime)))
                                {
                                    bestClassToReturn = course;
                                }
                            }
                        }

                        // Runs only when no candidate has an upcoming recurrence. It picks the
                        // latest-starting CurrentRecurrence, so current starts of 08:00 and 08:30
                        // select the 08:30 course, and ties keep the earlier entry.
                        if (bestClassToReturn == null)
                        {
                            foreach (var course in upcomingAndCurrentClasses)
                            {
                                ICourseRecurrence currentRecurrence = course.CurrentRecurrence;

                                if (currentRecurrence != null)
                                {
                                    if (bestClassToReturn == null || ((currentRecurrence.StartTime > bestClassToReturn.CurrentRecurrence.StartTime)))
                                    {
                                        bestClassToReturn = course;
                                    }
                                }
                            }
                        }

                        result.Courses.Add(translator.StoreEntity(bestClassToReturn));
                    }
                });

                // Reached only if the transacted work returned normally; an exception jumps to the
                // catch block.
                result.Success = true;

                return result;
            }
            catch (Exception ex)
            {
                log.Error("Error getting logical class", ex);
                // Rethrows with the original stack after logging, so the caller still sees the
                // failure.
                throw;
            }

        }

        /// <summary>
        /// Unlike GetLogicalClass, no ToList is applied here. The enumerable is returned as the
        /// repository produced it, after the session work has finished.
        /// </summary>
        public IEnumerable<ICourse> GetClasses()
        {
            IEnumerable<ICourse> result = null;

            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, (session) =>
                {
                    result = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetAll();
                });
            }
            catch (Exception ex)
            {
                log.Error("Error getting classes", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Passes the paging arguments straight to the repository and translates each course in the
        /// order returned.
        /// </summary>
        public CourseListServiceResult GetCoursesInTimeOrder(int startIndex, int numberToFetch)
        {
            var result = new CourseListServiceResult();
            try
            {
                var translator = ApplicationContainer.Instance.ResolveConcrete<ICourseTranslator>();
                translator.IncludeUpcomingAndCurrentRecurrences = true;

                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, (session) =>
                {
                    // Set before the query runs so it applies to the courses loaded for this page.
                    session.LoadHeavyEntities = false;
                    var courses = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetCoursesInTimeOrder(startIndex, numberToFetch);
                    foreach (var course in courses)
                    {
                        result.Courses.Add(translator.StoreEntity(course));
                    }
                });

                result.Success = true;
            }
            catch (Exception ex)
            {
                // Not rethrown: the caller gets the result with whatever courses were already
                // added and Success left unset.
                log.Error("Error getting classes", ex);
            }
            return result;
        }

        /// <summary>
        /// On failure the error is logged and the new IntServiceResult is returned with Value and
        /// Success as they were.
        /// </summary>
        public IntServiceResult GetNumberOfCoursesInCurrentTerm()
        {
            var result = new IntServiceResult();
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, (session) =>
                    {
                        result.Value = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetNumberOfCoursesInCurrentTerm();
                    });

                result.Success = true;
            }
            catch (Exception ex)
            {
                log.Error("Error getting number of courses in current term", ex);
            }

            return result;
        }

        /// <summary>
        /// Success is set only when the course exists. An unknown id is logged at debug level and
        /// returns with no students added, and exceptions are logged without being rethrown.
        /// </summary>
        public Starfish.Contracts.CourseStudentListServiceResult GetAllStudentsInCourse(Guid courseId)
        {
            var result = new Starfish.Contracts.CourseStudentListServiceResult();
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, (session) =>
                {
                    var course = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetById(courseId);
                    if (course != null)
                    {
                        var studentTranslator = ApplicationContainer.Instance.ResolveConcrete<ICourseStudentTranslator>();
                        foreach (var student in course.Students)
                        {
                            result.CourseStudents.Add(studentTranslator.StoreEntity(student));
                        }

                        result.Success = true;
                    }
                    else
                    {
                        //we don't have an actual course with this ID (meaning the anonymous class was used)
                        log.Debug("Failed to find specified course Id of [" + courseId + "] in GetAllStudentsInCourse.  This is normal for an anonymous class.");
                    }
                });
            }
            catch (Exception ex)
            {
                log.Error("Error getting students in course", ex);
            }

            return result;
        }

        /// <summary>
        /// Uses a translator without setting IncludeUpcomingAndCurrentRecurrences, and logs and
        /// rethrows errors like GetLogicalClass.
        /// </summary>
        public CourseListServiceResult GetCourseById(Guid Id)
        {
            var result = new CourseListServiceResult();
            try
            {
                var translator = ApplicationContainer.Instance.ResolveConcrete<ICourseTranslator>();

                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, (session) =>
                {
                    var course = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetById(Id);
                    result.Courses.Add(translator.StoreEntity(course));
                });

                result.Success = true;

                return result;
            }
            catch (Exception ex)
            {
                log.Error("Error getting course. ", ex);
                throw;
            }

        }

    }

}
