using System.Drawing;
using System.IO;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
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
        /// PresenterPages:Folder — the teacher has made Folder/unit4.bnk a favourite (slot 4 of the first page, beside the
        /// web favourites the program comes with); the desktop's opener records what it opens in Folder/opened. A played
        /// presenter device picks Anonymous on its select-class page and starts the class; on its favourites page it opens
        /// the first favourite by its button and the ExamView one by its id; on its notes page it draws a stroke, picks the
        /// green style and posts the note; it ends the class on its end-class page and disconnects. A second device then
        /// clicks on the notes and select-class pages and starts a class. Prints the course set, what the opener and the
        /// ExamView reader got, whether an entity is on the overlay at the note's corner and its pixel there (A,R,G,B), the
        /// state once the class ended and once the second device started its class.
        /// </summary>
        public static void PresenterPages(string folder)
        {
            ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            IFavorite exam = null;
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, s =>
            {
                IFavoritePage page = ApplicationContainer.Instance.ResolveConcrete<IFavoritePageRepository>().GetAll().First(p => p.Favorites.Count > 0);
                exam = ApplicationContainer.Instance.ResolveConcrete<IFavoriteRepository>().Create();
                exam.SequenceOrder = 3;
                exam.FilePath = Path.Combine(folder, "unit4.bnk");
                exam.GenerateLabelIfNeeded();
                page.AddFavorite(exam);
                ApplicationContainer.Instance.ResolveConcrete<IFavoriteRepository>().Save(exam);
            });

            DeviceMessenger device = PlayPresenterDevice();
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.SelectClasses, ButtonId = ControlId.Anonymous });
            WaitUntil(() => controller.TeachingSessionCourseDTO != null, "the course is set");
            Program.Print("pages.course", controller.TeachingSessionCourseDTO.Name);
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.TeachSettings, ButtonId = (ushort)TeachClassButtonId.StartClass });
            WaitUntil(() => controller.CurrentTeachingSession != null, "the class runs");

            device.SendMessage(new RequestFavoritesDeviceMessage());
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.Favorites, ButtonId = (ushort)FavoritesButtonId.Favorites1 });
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
    }
}
