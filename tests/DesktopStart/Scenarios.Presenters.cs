using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using PufferFish.Core.DataModel.Entities;
using PufferFish.Domain;
using garviNo.Desktop;
using garviNo.Desktop.DeviceManagement;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Lightwave.Core;
using Lightwave.Core.Presenters;
using static garviNo.Device.ControlMap;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        private const string MobilePassword = "s3cret7";

        /// <summary>
        /// PresenterDevice — a played presenter device connects to the program with the mobile access password; it picks
        /// the anonymous class and starts it on its teach settings page, shows a monitor page, presses lock-all and shows
        /// the question zone; two guest tablets join, the device starts a constructed-response session, both tablets draw and
        /// the device shares them; it shows the ExamView tab; a second teacher device then connects. Prints whether the device was answered connected,
        /// got the classroom and became the presenter, the zone page the presenter manager tracks, the students' lock state,
        /// whether both tablets got the session and the device their drawings, the shared display's pixels at the strokes,
        /// whether the ExamView reader's window is shown when the device shows the ExamView tab with the reader holding a
        /// file, and whether the second device was told a teacher is already connected.
        /// </summary>
        public static void PresenterDevice(string argument)
        {
            IPresenterManager presenters = ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>();
            IMultiUserSession session = ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>();
            BlockingCollection<IMessage> received = new BlockingCollection<IMessage>();
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<DataUpdateDeviceMessage>(received.Add);
            DeviceMessenger device = PlayPresenterDevice();
            Program.Print("presenter.connected", device.IsConnected);
            StartClassFromDevice(device);
            Program.Print("presenter.classroom", Next<ClassroomEntity>(received).ClassName);
            Program.Print("presenter.presenter", session.Presenter.DeviceMessenger == ApplicationContainer.Instance.ResolveConcrete<PresenterDeviceManager>().Teacher);

            device.SendMessage(new PageActiveDeviceMessage { PageId = PageId.Lesson });
            device.SendMessage(new PageActiveDeviceMessage { PageId = PageId.MonitorMonitorControl });
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.MonitorMonitorControl, ButtonId = MonitorControlButtonId.StudentAllLock });
            WaitUntil(() => Enumerable.Range(1, 4).All(i => session.IsDeviceLocked(i.ToString())), "lock-all locks the students");
            Program.Print("presenter.page", presenters.LastZonePage);
            Program.Print("presenter.locks", string.Join(",", Enumerable.Range(1, 4).Select(i => session.IsDeviceLocked(i.ToString()))));

            device.SendMessage(new PageActiveDeviceMessage { PageId = PageId.QuestionZone });
            WaitUntil(() => presenters.LastZonePage == (int)PageId.QuestionZone, "the question zone is shown");
            Program.Print("presenter.page", presenters.LastZonePage);

            // Two guest tablets join; the device starts a constructed-response session on a white gallery picture, then one on each
            // of the BlankScreen and Graph templates (white placeholder backgrounds); each time each tablet draws a black stroke
            // across its middle (then lower, a new row each time: under libgdiplus, clearing the right half also clears the upper
            // left quarter) and sends it back, and the device shares the two on the left and right halves, then stops sharing.
            DeviceMessenger[] tablets = new DeviceMessenger[2];
            Guid[] ids = new Guid[2];
            ulong[] students = new ulong[2];
            for (int i = 0; i < 2; i++)
            {
                tablets[i] = new DeviceMessenger { HostEndpoint = new IPEndPoint(IPAddress.Loopback, (int)StarfishWellKnownPorts.SoftMobiLearnerServer) };
                tablets[i].ConnectStudentToHost(StudentEntity.CreateBytePacketFromStudentEntity(new StudentEntity { ApplicationId = "SMLA", Guest = true, StudentName = "Tab" + i, UniqueDeviceID = Guid.NewGuid() }), (c, r) => { });
                StudentEntity joined;
                do
                {
                    joined = Next<StudentEntity>(received);
                }
                while (joined.StudentName != "Tab" + i + " (Guest)");
                ids[i] = joined.StudentDatabaseID.Value;
                students[i] = joined.InstanceId;
                tablets[i].SendMessage(new StudentConfirmedIdentityMessage { StudentDatabaseID = ids[i] });
            }
            Bitmap shared = (Bitmap)typeof(ConstructedResponseSharedDisplay).GetField("compositeSurface", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ApplicationContainer.Instance.ResolveConcrete<IConstructedResponseSharedDisplay>());
            ConstructedResponseBackgroundTemplateType[] templates = { ConstructedResponseBackgroundTemplateType.Gallery, ConstructedResponseBackgroundTemplateType.BlankScreen, ConstructedResponseBackgroundTemplateType.Graph };
            for (int t = 0; t < templates.Length; t++)
            {
                int row = 384 + 96 * t, y = shared.Height / 4 + row * shared.Height / 1536;
                Program.RunLoop(1);
                while (received.TryTake(out _))
                {
                }
                using (Bitmap white = new Bitmap(1024, 768))
                using (MemoryStream png = new MemoryStream())
                {
                    Graphics.FromImage(white).Clear(Color.White);
                    white.Save(png, ImageFormat.Png);
                    device.SendMessage(new StartConstructedResponseDeviceMessage { TemplateType = templates[t], DataID = Guid.NewGuid(), Name = "white.png", DataBuffer = t == 0 ? png.ToArray() : null });
                }
                Program.Print("presenter.session", students.All(Updates(received, 2, true).Contains));
                for (int i = 0; i < 2; i++)
                {
                    tablets[i].SendMessage(new MobileApplicationAnnotationDataDeviceMessage { StudentDatabaseID = ids[i], AnnotationCommands = new List<IAnnotationMetaCommand>
                    {
                        new AnnotationMetaCommand { AnnotationToolId = (short)AnnotationTool.Pen, Color = (short)ToolColor.Black, Width = (short)Sizes.Large, PosX = 200, PosY = row, IsLeftButtonDown = true, Order = 1 },
                        new AnnotationMetaCommand { AnnotationToolId = (short)AnnotationTool.Pen, Color = (short)ToolColor.Black, Width = (short)Sizes.Large, PosX = 800, PosY = row, IsLeftButtonDown = true, Order = 2 },
                        new AnnotationMetaCommand { AnnotationToolId = (short)AnnotationTool.Pen, Color = (short)ToolColor.Black, Width = (short)Sizes.Large, PosX = 800, PosY = row, Order = 3 },
                    } });
                }
                // The device is told of each drawing that comes back.
                Program.Print("presenter.drawn", students.All(Updates(received, 2, false).Contains));
                device.SendMessage(new ShareStudentContentDeviceMessage { SharedStudents = new List<ShareStudentContentDeviceMessage.ShareStudentContentInfo>
                {
                    new ShareStudentContentDeviceMessage.ShareStudentContentInfo { StudentDatabaseId = ids[0], Region = SharedRegion.Left },
                    new ShareStudentContentDeviceMessage.ShareStudentContentInfo { StudentDatabaseId = ids[1], Region = SharedRegion.Right },
                } });
                // The shared display's surface at the middles of the strokes on either half, and left of the left stroke (the background).
                WaitUntil(() => shared.GetPixel(shared.Width / 4, y).ToArgb() == Color.Black.ToArgb() && shared.GetPixel(shared.Width * 3 / 4, y).ToArgb() == Color.Black.ToArgb(), "the shared display shows both students");
                Program.Print("presenter.shared", string.Join(" ", new[] { shared.GetPixel(shared.Width / 4, y), shared.GetPixel(shared.Width * 3 / 4, y), shared.GetPixel(shared.Width / 40, y) }.Select(c => c.ToArgb().ToString("X8"))));
                device.SendMessage(new ShareStudentContentDeviceMessage());
            }
            Array.ForEach(tablets, t => t.Disconnect());

            // The ExamView reader holds a file and its window (a rich UI page) is there; the device shows the question zone's
            // ExamView tab.
            ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().OpenFile("unit3.bnk");
            ReaderWindow reader = new ReaderWindow();
            ApplicationContainer.Instance.ResolveConcrete<RIAWindowManagerBase>().RegisterWindow(RIAWindow.ExamViewReader, reader);
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.QuestionZone, ButtonId = (ushort)QuestionButtonId.ExamViewTab });
            WaitUntil(() => reader.Shown, "the reader window is shown");
            Program.Print("presenter.reader", reader.Shown);

            // Last: in this one process the answer to the second device reaches the first device's messenger too.
            DeviceMessenger second = new DeviceMessenger { HostEndpoint = device.HostEndpoint };
            bool told = false;
            second.OnTeacherAlreadyConnectedReceived += () => told = true;
            Task.Run(() => second.ConnectTeacherToHost(MobilePassword, 1, 0));
            WaitUntil(() => told, "the second device is told a teacher is connected");
            Program.Print("presenter.second", told + " " + second.IsConnected);
            device.Disconnect();
        }

        /// <summary>The students of the first count data updates (with the constructed-response session, or without) the devices receive.</summary>
        private static List<ulong> Updates(BlockingCollection<IMessage> received, int count, bool withSession)
        {
            List<ulong> students = new List<ulong>();
            while (students.Count < count)
            {
                DataUpdateDeviceMessage update = Next<DataUpdateDeviceMessage>(received);
                if (update.DeltaEntityList.OfType<ConstructedResponseSessionEntity>().Any() == withSession)
                {
                    students.AddRange(update.DeltaEntityList.OfType<StudentEntity>().Select(e => e.InstanceId));
                }
            }
            return students;
        }

        /// <summary>The ExamView reader's window, a rich UI page: it only notes that it is shown.</summary>
        private class ReaderWindow : IWindow
        {
            public bool Shown { get; private set; }

            public void ShowWindow() { Shown = true; }
            public void HideWindow() { Shown = false; }
            public void SetTitle(string title) { }
            public void SetUrl(string url, Action navigationCompleteHandler) { }
            public void ShowIndeterminateProgress(bool show, string text) { }
            public void ExecuteJavascript(string script) { }
            public void Refresh() { }
            public void Display(Bitmap bitmapToDisplay, Rectangle dirtyRect) { }
        }

        /// <summary>The device picks the anonymous class and starts it on its teach settings page, which makes it the presenter.</summary>
        private static void StartClassFromDevice(DeviceMessenger device)
        {
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.TeachSettings, ButtonId = (ushort)TeachClassButtonId.LogicalClassButton });
            device.SendMessage(new ButtonClickDeviceMessage { PageId = PageId.TeachSettings, ButtonId = (ushort)TeachClassButtonId.StartClass });
            WaitUntil(() => ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().Presenter != null, "the device becomes the presenter");
        }

        /// <summary>
        /// A played presenter device: the teacher has set the mobile access password in the mobile settings, and the
        /// device connects with it to the program on 127.0.0.1 (the Lightwave port).
        /// </summary>
        private static DeviceMessenger PlayPresenterDevice()
        {
            // Set as a whole: each field is checked against the others only once all are set.
            Entity.BeginValidationMode(DataEntryMode.Headless);
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, s =>
            {
                IMobileSettings settings = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().GetMobileSettings();
                settings.ComputerName = "Room 12";
                settings.Enabled = true;
                settings.Password = MobilePassword;
                settings.ConfirmPassword = MobilePassword;
                ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().Save(settings);
            });
            Entity.EndValidationMode();
            DeviceMessenger device = new DeviceMessenger { HostEndpoint = new IPEndPoint(IPAddress.Loopback, (int)StarfishWellKnownPorts.LightwaveServer) };
            // The device is a machine of its own: the program's loop runs on while it connects.
            Task connecting = Task.Run(() => device.ConnectTeacherToHost(MobilePassword, 1, 0));
            while (!connecting.IsCompleted)
            {
                Program.RunLoop(0.1);
            }
            return device;
        }
    }
}
