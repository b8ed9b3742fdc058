/*
 * Two course scenarios. SaveCourse writes a named course and two students inside one read-write
 * transaction, enrolling each student with a sticker number. Courses reads every course back
 * through the course service and lists its students. It then looks each course up again through
 * the repository by its course identifier, inside a transaction of its own. Both resolve
 * everything from ApplicationContainer.Instance, so the container must already map the session
 * manager, the repositories and the course service.
 */
using System;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Services.ServiceModel;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>SaveCourse:Name — a course with two students, saved through the repositories.</summary>
        public static void SaveCourse(string name)
        {
            // The course, both students and both enrolments are all made inside this one
            // read-write unit of work.
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
            {
                ICourseRepository courses = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>();
                ICourse course = courses.Create();
                course.Name = name;
                courses.Save(course);
                IStudentRepository students = ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>();
                // Sticker numbers start at 1 and rise with each enrolment: Lee gets 1 and Ray gets
                // 2.
                int sticker = 1;
                foreach (string last in new[] { "Lee", "Ray" })
                {
                    IStudent student = students.Create();
                    student.FirstName = "Ann";
                    student.LastName = last;
                    students.Save(student);
                    course.AddStudent(student, sticker++);
                }
            });
        }

        /// <summary>Courses — each course with its students as CourseServiceCore reads them, and the course the repository finds by its identifier.</summary>
        public static void Courses(string argument)
        {
            ICourseService service = ApplicationContainer.Instance.ResolveConcrete<ICourseService>();
            foreach (ICourse course in service.GetClasses().ToList())
            {
                var students = service.GetAllStudentsInCourse(course.Id).CourseStudents;
                // Entries are formatted first and then sorted as text, for example "1 Ann Lee,2
                // Ann Ray", so the printed line does not depend on the order the service returns
                // them in.
                Program.Print("course." + course.Name, string.Join(",", students.Select(s => s.StickerId + " " + s.Student.FirstName + " " + s.Student.LastName).OrderBy(s => s)));
                // The repository lookup runs in its own read-write transaction for each course,
                // apart from the service calls above, and prints the name found through the
                // course's CourseId.
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
                    Program.Print("course." + course.Name + ".byIdentifier", ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetCourseByCourseIdentifier(course.CourseId).Name));
            }
        }
    }
}
