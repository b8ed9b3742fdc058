using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.Query;
using garviNo.Cornerstone.Repositories;
using Xunit;

namespace Tests.Persistence
{
    /// <summary>
    /// The in-memory store (010) with its repositories (011).
    /// </summary>
    [Collection("Container")]
    public class MemoryPersistenceTests
    {
        public MemoryPersistenceTests()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            PersistenceSetup.RegisterCommon();
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionFactory), typeof(MemoryPersistenceSessionFactory));
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionManager), typeof(DesktopSessionManager));
            c.RegisterTypeAsSingleton(typeof(IDatabaseManager), typeof(garviNo.Cornerstone.Repositories.MemoryDatabaseManager));
            PersistenceSetup.RegisterRepositories(typeof(MemoryRepository<>));
        }

        [Fact]
        public void SavedStudentsAreFoundFilteredSortedAndDeleted()
        {
            IStudentRepository students = ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>();
            foreach (string name in new[] { "Gus", "Hal", "Ida" })
            {
                IStudent student = students.Create();
                student.FirstName = name;
                student.LastName = name == "Hal" ? "Other" : "Same";
                student.StudentId = "M-" + name;
                students.Save(student);
            }

            var filters = new List<IDataFilter> { new DataFilter { FieldName = "LastName", Operator = Operator.Equal, Operand1 = "Same" } };
            var sorts = new List<ISortOrder> { new SortOrder { SortPropertyName = "FirstName", IsAscending = false } };
            Assert.Equal(new[] { "Ida", "Gus" }, students.GetFiltered(filters, sorts).Select(s => s.FirstName).ToArray());

            IStudent hal = students.GetByStudentId("M-Hal");
            students.Delete(hal);
            Assert.Null(students.GetById(hal.Id));
        }

        [Fact]
        public void ResponsesSavedInADerivedRepositoryShowInTheGeneralOne()
        {
            var constructed = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionConstructedResponseRepository>();
            ITeachingSessionStudent sessionStudent = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentRepository>().Create();
            ITeachingSessionConstructedResponse response = constructed.Create();
            response.TeachingSessionStudent = sessionStudent;
            response.FullImageId = Guid.NewGuid();
            constructed.Save(response);

            Assert.Contains(response, ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionResponseRepository>().GetAll());
            Assert.Equal(new[] { response }, constructed.GetResponsesWithImagesForStudent(sessionStudent).ToArray());
        }

        [Fact]
        public void ScreenshotOrderStartsAtZeroAndFollowsTheLast()
        {
            var screenshots = ApplicationContainer.Instance.ResolveConcrete<ILessonScreenshotRepository>();
            ITeachingSession session = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().Create();
            Assert.Equal(0, screenshots.GetNextOrder(session.Id));

            ILessonScreenshot first = screenshots.Create();
            first.TeachingSession = session;
            first.Order = screenshots.GetNextOrder(session.Id);
            screenshots.Save(first);
            Assert.Equal(1, screenshots.GetNextOrder(session.Id));
        }
    }
}
