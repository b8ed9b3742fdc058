using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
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

        /// <summary>
        /// Responses — through the teaching service, on the open session: a short-answer question named past the 20
        /// characters a question name may have, which the database refuses, and one named Powerhouse; two anonymous
        /// students, pads 1 and 2, answer Powerhouse in one batch, pad 2 with 80 characters, which the database
        /// refuses. Prints whether the refused question came back, and the responses returned and stored.
        /// </summary>
        public static void Responses(string argument)
        {
            ITeachingService teaching = ApplicationContainer.Instance.ResolveConcrete<ITeachingService>();
            Guid sessionId = teaching.GetCurrentTeachingSession().TeachingSessions[0].Id;
            ITeachingSessionQuestion refused = teaching.AddSessionQuestion(sessionId, QuestionType.ShortAnswer, 0, AnswerFormat.ALPHA, 1, new string('Q', 30),
                "Mitochondria", 0, false, Guid.Empty, QuestionKind.HandHelds, "", "", "", "");
            ITeachingSessionQuestion question = teaching.AddSessionQuestion(sessionId, QuestionType.ShortAnswer, 0, AnswerFormat.ALPHA, 1, "Powerhouse",
                "Mitochondria", 0, false, Guid.Empty, QuestionKind.HandHelds, "", "", "", "");
            List<ITeachingSessionStudent> students = teaching.AddAnonymousSessionStudents(sessionId, new List<ITeachingSessionStudent> {
                new TeachingSessionStudent { PadId = 1, StudentIdInputForSession = "1", StudentNameForSession = "One" },
                new TeachingSessionStudent { PadId = 2, StudentIdInputForSession = "2", StudentNameForSession = "Two" } });
            List<ITeachingSessionResponse> saved = teaching.AddUpdateSessionResponse(new List<SessionResponseArgs> {
                new SessionResponseArgs { SessionStudent = students[0], SessionQuestion = question, Response = "Nucleus" },
                new SessionResponseArgs { SessionStudent = students[1], SessionQuestion = question, Response = new string('x', 80) } });
            int stored = -1;
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, s =>
                stored = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>().GetById(question.Id).StudentResponses.Count);
            Program.Print("responses", "refused=" + (refused == null ? "none" : "returned") + " saved=" + saved.Count + " stored=" + stored);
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
