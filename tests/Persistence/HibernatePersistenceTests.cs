using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;
using garviNo.Cornerstone.DomainLibrary.Query;
using Xunit;

namespace Tests.Persistence
{
    /// <summary>
    /// NHibernate on a SQLite file: schema and seed rows, repositories, a reopened database.
    /// </summary>
    [Collection("Container")]
    public class HibernatePersistenceTests : IDisposable
    {
        private readonly string file = PersistenceSetup.NewDatabaseFile();

        public HibernatePersistenceTests()
        {
            PersistenceSetup.RegisterHibernate(file);
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().Configure(PersistenceScheme.Sqlite);
            ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().GenerateSchema(false);
        }

        public void Dispose()
        {
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().KillCurrentSession();
            File.Delete(file);
        }

        private static void Work(SessionWork.DoTransactedWork work)
        {
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, work);
        }

        private static IStudentRepository Students
        {
            get { return ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>(); }
        }

        private static void SaveStudents(params string[] names)
        {
            Work(session =>
            {
                foreach (string name in names)
                {
                    IStudent student = Students.Create();
                    student.FirstName = name;
                    student.LastName = name.Length % 2 == 0 ? "Even" : "Odd";
                    student.StudentId = "S-" + name;
                    Students.Save(student);
                }
            });
        }

        [Fact]
        public void NewDatabaseHasItsSchemaSeedRowsAndVersion()
        {
            INativeDatabaseSupport native = ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>();
            Assert.True(native.DatabaseHasBeenCreated());
            Assert.Equal(DomainApplication.GetCornerstoneVersionInformation().ApplicationVersion, native.GetDatabaseVersion());

            List<string> roles = null;
            Work(session => roles = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>().GetAll().Select(r => r.Name).ToList());
            Assert.Contains("Administrator", roles);
            Assert.Contains("Instructor", roles);
        }

        [Fact]
        public void UpgradeRecordsTheApplicationVersionAgain()
        {
            INativeDatabaseSupport native = ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>();
            Work(session =>
            {
                IServerSettings settings = ApplicationContainer.Instance.ResolveConcrete<IServerSettingsRepository>().GetAll().Single();
                settings.DatabaseVersion = "1.2.3.4";
            });
            Assert.Equal("1.2.3.4", native.GetDatabaseVersion());

            native.UpgradeSchema();

            Assert.Equal(DomainApplication.GetCornerstoneVersionInformation().ApplicationVersion, native.GetDatabaseVersion());
        }

        [Fact]
        public void SavedEntitiesAreReadBackFilteredAndSorted()
        {
            SaveStudents("Ann", "Bea", "Carl", "Dora");

            List<string> evenDescending = null;
            IStudent carl = null;
            Work(session =>
            {
                var filters = new List<IDataFilter> { new DataFilter { FieldName = "LastName", Operator = Operator.Equal, Operand1 = "Even" } };
                var sorts = new List<ISortOrder> { new SortOrder { SortPropertyName = "FirstName", IsAscending = false } };
                evenDescending = Students.GetFiltered(filters, sorts).Select(s => s.FirstName).ToList();
                carl = Students.GetByStudentId("S-Carl");
            });

            Assert.Equal(new[] { "Dora", "Carl" }, evenDescending);
            Assert.Equal("Carl", carl.FirstName);
            Assert.Equal("Even", carl.LastName);
        }

        [Fact]
        public void CoursesInTimeOrderArePagedByCourse()
        {
            // Art meets at 8 and at 13, Chess at 10, Drama has no meetings yet; all run this term.
            string artId = null;
            Work(session =>
            {
                foreach (var meetings in new[] { new[] { "Art", "8", "13" }, new[] { "Chess", "10" }, new[] { "Drama" } })
                {
                    ICourse course = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().Create();
                    course.Name = meetings[0];
                    course.StartDate = DateTime.Today.AddDays(-1);
                    course.EndDate = DateTime.Today.AddMonths(1);
                    foreach (string hour in meetings.Skip(1))
                    {
                        ICourseRecurrence recurrence = ApplicationContainer.Instance.ResolveConcrete<ICourseRecurrenceRepository>().Create();
                        recurrence.StartTime = TimeSpan.FromHours(int.Parse(hour));
                        recurrence.EndTime = TimeSpan.FromHours(int.Parse(hour) + 1);
                        course.AddRecurrence(recurrence);
                    }
                    ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().Save(course);
                    artId = artId ?? course.CourseId;
                }
            });

            var pages = new List<string>();
            int count = 0;
            Work(session =>
            {
                ICourseRepository courses = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>();
                count = courses.GetNumberOfCoursesInCurrentTerm();
                for (int start = 0; start < count; start += 2)
                    pages.Add(string.Join(",", courses.GetCoursesInTimeOrder(start, 2).Select(c => c.Name + c.Recurrences.Count)));
            });

            Assert.Equal(3, count);
            Assert.Equal(new[] { "Drama0,Art2", "Chess1" }, pages);

            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().KillCurrentSession();
            ICourse art = null;
            Work(session => art = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetCourseByCourseIdentifier(artId));
            Assert.Equal("Art", art.Name);
            Assert.Equal(2, art.Recurrences.Count);
        }

        [Fact]
        public void ChangedEntityIdIsFoundUnderTheNewId()
        {
            SaveStudents("Gil");
            Guid oldId = Guid.Empty;
            Work(session => oldId = Students.GetByStudentId("S-Gil").Id);
            Guid newId = Guid.NewGuid();

            ((BaseRepository<IStudent>)Students).ChangeEntityId(oldId, newId);

            Work(session =>
            {
                Assert.Null(Students.GetById(oldId));
                Assert.Equal("Gil", Students.GetById(newId).FirstName);
            });
        }

        [Fact]
        public void ReopenedDatabaseKeepsItsEntitiesAndDeletesStick()
        {
            SaveStudents("Eve", "Finn");
            Work(session => Students.Delete(Students.GetByStudentId("S-Finn")));

            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().KillCurrentSession();
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionFactory>().Configure(PersistenceScheme.Sqlite);

            List<string> names = null;
            Work(session => names = Students.GetAll().Select(s => s.FirstName).ToList());
            Assert.Equal(new[] { "Eve" }, names);
        }
    }
}
