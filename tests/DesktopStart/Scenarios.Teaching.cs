using System;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Desktop.SRS;
using garviNo.Starfish.Services.ServiceModel;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>Teach or Teach:CourseName — the teacher starts a class (the anonymous one without a name).</summary>
        public static void Teach(string courseName)
        {
            ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            CourseDTO course = new CourseDTO { Name = DomainStrings.DesktopAnonymous, Period = string.Empty };
            if (!string.IsNullOrEmpty(courseName))
            {
                ICourseService courses = ApplicationContainer.Instance.ResolveConcrete<ICourseService>();
                course = courses.GetCourseById(courses.GetClasses().First(c => c.Name == courseName).Id).Courses[0];
            }
            controller.TeachingSessionCourseDTO = course;
            controller.StartTeachingSession();
            Program.Print("state", controller.State);
        }

        /// <summary>Session — the open teaching session as the teaching service reads it from the database.</summary>
        public static void Session(string argument)
        {
            TeachingSessionListServiceResult result = ApplicationContainer.Instance.ResolveConcrete<ITeachingService>().GetCurrentTeachingSession();
            Program.Print("session", result.Success ? result.TeachingSessions[0].SessionName + " students=" + result.TeachingSessions[0].Students.Count : "none");
        }

        /// <summary>Favorites — each favourite page (by its place in the list) with its name and favourites, as the teaching service reads them.</summary>
        public static void Favorites(string argument)
        {
            var pages = ApplicationContainer.Instance.ResolveConcrete<ITeachingService>().GetFavoritePages().FavoritePages;
            for (int i = 0; i < pages.Count; i++)
            {
                Program.Print("favorites." + i, pages[i].PageName + ": " + string.Join(",", pages[i].Favorites.OrderBy(f => f.SequenceOrder).Select(f => f.SequenceOrder + " " + f.Label)));
            }
        }

        /// <summary>MoveFavorite:From>To — the teacher moves the first favourite of one page to another (pages by their place in the list).</summary>
        public static void MoveFavorite(string move)
        {
            int[] places = move.Split('>').Select(int.Parse).ToArray();
            ITeachingService teaching = ApplicationContainer.Instance.ResolveConcrete<ITeachingService>();
            var pages = teaching.GetFavoritePages().FavoritePages;
            teaching.MoveFavoriteToNewPage(pages[places[0]].Favorites.OrderBy(f => f.SequenceOrder).First().Id, pages[places[1]].Id);
        }
    }
}
