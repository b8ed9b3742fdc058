using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using garviNo.Desktop.Annotation;
using garviNo.Desktop.DeviceManagement;
using garviNo.Desktop.SRS;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using static garviNo.Device.ControlMap;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// PresenterPages:Folder — the teacher has made Folder/unit4.bnk a favourite (slot 4 of a page of its own, after the
        /// page of web favourites the program comes with) and saved two courses of this term (Biology at 9:00, Physics at
        /// 10:00); the desktop's opener records what it opens in Folder/opened. A played presenter device asks for its classes
        /// and picks the first (Select0), asks for the logical class on its teach-settings page and starts the class; on its
        /// favourites page it asks for the favourites, opens the first by its button, pages down, asks for all of them and
        /// opens the ExamView one by its id; on its notes page it draws a stroke, picks the green style and posts the note;
        /// on its lesson page it asks for the lesson state, presses Curtain and asks again; it ends the class on its end-class
        /// page and disconnects. A second device then clicks on the notes and select-class pages and starts a class. Prints
        /// what the device receives (its classes and whether their ids are the saved courses', the class info, the language,
        /// each favourites page as page/pages and labels, whether the curtain is on in each lesson state), the course the
        /// class started with, what the opener and the ExamView reader got, whether an entity is on the overlay at the note's
        /// corner and its pixel there (A,R,G,B), the state once the class ended and once the second device started its class.
        /// </summary>
        public static void PresenterPages(string folder)
        {
            ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            IFavorite exam = null;
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, s =>
            {
                IFavoritePage page = ApplicationContainer.Instance.ResolveConcrete<IFavoritePageRepository>().GetAll().First(p => p.Favorites.Count == 0);
                exam = ApplicationContainer.Instance.ResolveConcrete<IFavoriteRepository>().Create();
                exam.SequenceOrder = 3;
                exam.FilePath = Path.Combine(folder, "unit4.bnk");
                exam.GenerateLabelIfNeeded();
                page.AddFavorite(exam);
                ApplicationContainer.Instance.ResolveConcrete<IFavoriteRepository>().Save(exam);
            });
            Guid[] saved = { SaveTermCourse("Biology", 9), SaveTermCourse("Physics", 10) };

            // What the device receives (in this one process it reaches the message router).
            BlockingCollection<IMessage> received = new BlockingCollection<IMessage>();
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.AddHandler<ClassesDeviceMessage>(received.Add);
            router.AddHandler<LogicalClassInfoDeviceMessage>(received.Add);
            router.AddHandler<LanguageDeviceMessage>(received.Add);
            router.AddHandler<FavoritesDeviceMessage>(received.Add);
            router.AddHandler<InitialLessonZoneStateDeviceMessage>(received.Add);

            DeviceMessenger device = PlayPresenterDevice();
            device.SendMessage(new RequestClassesDeviceMessage());
            var classes = Next<ClassesDeviceMessage>(received).Courses.Courses;
            Program.Print("pages.classes", string.Join(",", classes.Select(c => c.Name)) + " ids=" + classes.Select(c => c.Id).SequenceEqual(saved));
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.SelectClasses, ButtonId = ControlId.Select0 });
            // The pick shows as the class info at once; then the device asks for it.
            Next<LogicalClassInfoDeviceMessage>(received);
            device.SendMessage(new RequestLogicalClassDeviceMessage());
            LogicalClassInfoDeviceMessage info = Next<LogicalClassInfoDeviceMessage>(received);
            Program.Print("pages.class", info.LogicalClassFound + " " + info.ClassName + " " + DateTime.Parse(info.ClassTime).ToString("HH:mm") + " " + info.ClassPeriod);
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.TeachSettings, ButtonId = (ushort)TeachClassButtonId.StartClass });
            Program.Print("pages.language", Next<LanguageDeviceMessage>(received).LanguagueCode);
            WaitUntil(() => controller.CurrentTeachingSession != null, "the class runs");
            Program.Print("pages.course", controller.TeachingSessionCourseDTO.Name);

            device.SendMessage(new RequestFavoritesDeviceMessage());
            PrintFavorites(Next<FavoritesDeviceMessage>(received));
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.Favorites, ButtonId = (ushort)FavoritesButtonId.Favorites1 });
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.Favorites, ButtonId = (ushort)FavoritesButtonId.PageDown });
            PrintFavorites(Next<FavoritesDeviceMessage>(received));
            device.SendMessage(new RequestFavoritesDeviceMessage { RequestAll = true });
            PrintFavorites(Next<FavoritesDeviceMessage>(received));
            device.SendMessage(new OpenFavoriteDeviceMessage { FavoriteId = exam.Id });
            IExamViewReaderManager reader = ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>();
            WaitUntil(() => reader.ExamViewFileLoaded && File.Exists(Path.Combine(folder, "opened")), "the favourites are opened");
            Program.Print("pages.opened", File.ReadAllText(Path.Combine(folder, "opened")));
            Program.Print("pages.reader", reader.CurrentContentFileName);

            // The device draws in its notes page's 8000 x 5100 points, black, medium.
            device.SendMessage(new RequestNotesDeviceMessage());
            foreach (int x in new[] { 2000, 4000, 6000 })
            {
                device.SendMessage(new SketchDataDeviceMessage { X = x, Y = 2550, PenColor = 0, PenType = Defines.PEN_TYPE_SKETCHPEN, PenWidth = 5, IsPenDown = true });
            }
            device.SendMessage(new SketchDataDeviceMessage { X = 6000, Y = 2550, IsPenDown = false });
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.LessonNotes, ButtonId = (ushort)NotesButtonId.Style3Select });
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.LessonNotes, ButtonId = (ushort)NotesButtonId.PostNoteForViewing });
            DrawingCanvas overlay = (DrawingCanvas)ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();
            WaitUntil(() => overlay.GetEntity(303, 303) != null, "the note is on the overlay");
            Program.RunLoop(0.5);
            using (Bitmap image = overlay.CreateFinalImage())
            {
                Color c = image.GetPixel(303, 303);
                Program.Print("pages.note", (overlay.GetEntity(303, 303) != null) + " " + c.A + "," + c.R + "," + c.G + "," + c.B);
            }

            // The lesson state the device asks for, before and after its Curtain button.
            foreach (bool curtain in new[] { false, true })
            {
                if (curtain)
                {
                    device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.LessonZonePage, ButtonId = (ushort)LessonButtonId.LessonCurtain });
                }
                Program.RunLoop(0.5);
                while (received.TryTake(out _))
                {
                }
                device.SendMessage(new RequestLessonZoneStatusDeviceMessage());
                Program.Print("pages.lesson", "curtain=" + Next<InitialLessonZoneStateDeviceMessage>(received).CurtainOn);
            }

            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.END_CLASS_VIEW, ButtonId = ControlId.Classroom.EndClass });
            WaitUntil(() => controller.CurrentTeachingSession == null, "the class ends");
            Program.Print("pages.ended", controller.State);

            device.Disconnect();
            WaitUntil(() => ApplicationContainer.Instance.ResolveConcrete<PresenterDeviceManager>().Teacher == null, "the device is gone");
            DeviceMessenger second = PlayPresenterDevice();
            second.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.LessonNotes, ButtonId = (ushort)NotesButtonId.NextNote });
            second.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.SelectClasses, ButtonId = ControlId.Anonymous });
            second.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.TeachSettings, ButtonId = (ushort)TeachClassButtonId.StartClass });
            WaitUntil(() => controller.State == SrsSessionState.StartClass, "the second device's class runs");
            Program.Print("pages.second", controller.State);
            second.Disconnect();
        }

        private static void PrintFavorites(FavoritesDeviceMessage favorites)
        {
            Program.Print("pages.favorites", favorites.CurrentPage + "/" + favorites.TotalPages + " " + string.Join(",", favorites.Favorites.Select(f => f.Label)));
        }

        /// <summary>A course of this term (from yesterday for a month) that meets every day at the hour given, for an hour.</summary>
        private static Guid SaveTermCourse(string name, int hour)
        {
            Guid id = Guid.Empty;
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, s =>
            {
                ICourse course = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().Create();
                course.Name = name;
                course.Period = (hour - 7).ToString();
                course.StartDate = DateTime.Today.AddDays(-1);
                course.EndDate = DateTime.Today.AddMonths(1);
                ICourseRecurrence recurrence = ApplicationContainer.Instance.ResolveConcrete<ICourseRecurrenceRepository>().Create();
                recurrence.StartTime = TimeSpan.FromHours(hour);
                recurrence.EndTime = TimeSpan.FromHours(hour + 1);
                recurrence.MeetsSunday = recurrence.MeetsMonday = recurrence.MeetsTuesday = recurrence.MeetsWednesday = recurrence.MeetsThursday = recurrence.MeetsFriday = recurrence.MeetsSaturday = true;
                course.AddRecurrence(recurrence);
                ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().Save(course);
                id = course.Id;
            });
            return id;
        }
    }
}
