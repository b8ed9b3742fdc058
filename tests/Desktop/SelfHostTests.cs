using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Repositories;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using garviNo.Desktop.SRS;
using garviNo.Desktop.WebClicker;
using garviNo.Device;
using garviNo.Starfish.UsageReporting;
using garviNo.SteamPunk.DesktopHost.Configuration;
using ServiceStack.Text;
using SteamPunk.HostSystemUtility;
using SteamPunkMessaging;
using Tests.Persistence;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// 004 WebSelfHost with the web clicker manager and the SRS session controller, registered as
    /// the Desktop registers them (web clicker enabled): a browser student, played by an HTTP client
    /// on 127.0.0.1, attaches, receives the question the teacher asks and its answer is stored.
    /// </summary>
    [Collection("Container")]
    public class SelfHostTests : IDisposable
    {
        private class TempPaths : PlatformPathManager
        {
            public readonly string Root = Path.Combine(Path.GetTempPath(), "desktop-selfhost-" + Guid.NewGuid().ToString("N"));

            public override string ResourcesPath { get { return Directory.CreateDirectory(Path.Combine(Root, "Resources")).FullName; } }

            public override string DefaultDataPath { get { return Directory.CreateDirectory(Path.Combine(Root, "Data")).FullName; } }

            public override void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction) { }

            public override void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction, Action closeOrCancelAction) { }
        }

        // The Desktop program's application (DesktopApplication) lives in the program's own assembly.
        private class ClassroomApplication : garviNo.Desktop.Application
        {
            public override string ShortInternalName { get { return "Desktop"; } }
            public override string CurrentUsageContextKey { get { return "Desktop"; } }
            public override string CurrentUsageContextValue { get { return "TeachingSession"; } }
            public override int MaxStudentsInSession { get { return 1000; } }
        }

        private class Machine : IFingerprint
        {
            public string FingerprintValue { get { return "selfhost-machine"; } }
        }

        private static readonly string Host = "http://127.0.0.1:" + (int)StarfishWellKnownPorts.SelfHostHttp;
        private readonly TempPaths paths = new TempPaths();
        private readonly IPlatformPathManager previousPaths;

        public SelfHostTests()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            PersistenceSetup.RegisterCommon();
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionFactory), typeof(MemoryPersistenceSessionFactory));
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionManager), typeof(DesktopSessionManager));
            c.RegisterTypeAsSingleton(typeof(IDatabaseManager), typeof(garviNo.Cornerstone.Repositories.MemoryDatabaseManager));
            PersistenceSetup.RegisterRepositories(typeof(MemoryRepository<>));
            c.RegisterTypeAsSingleton(typeof(IUsageLog), typeof(UsageLog));
            c.RegisterTypeAsSingleton(typeof(IMessageRouter), typeof(MessageRouter));
            c.RegisterInstanceAsSingleton<IFingerprint>(new Machine());
            previousPaths = c.IsSingletonMapped<IPlatformPathManager>() ? c.ResolveConcrete<IPlatformPathManager>() : null;
            c.RegisterInstanceAsSingleton<IPlatformPathManager>(paths);
            c.RegisterInstanceAsSingleton<IHostSettings>(new DesktopHostSettings { EnableWebClicker = true });
            LicenseManager licence = new LicenseManager();
            licence.Start();
            c.RegisterInstanceAsSingleton<ILicenseManager>(licence);
            c.RegisterTypeAsSingleton(typeof(IApplication), typeof(ClassroomApplication));
            c.RegisterTypeAsSingleton(typeof(ISrsSessionController), typeof(SrsSessionController));
            c.RegisterTypeAsSingleton(typeof(ISessionControlManager), typeof(SessionControlManager));
            c.RegisterTypeAsSingleton(typeof(IWebClickerManager), typeof(WebClickerManager));
            c.RegisterTypeAsSingleton(typeof(WebSelfHost));
        }

        public void Dispose()
        {
            if (previousPaths != null)
            {
                ApplicationContainer.Instance.RegisterInstanceAsSingleton(previousPaths);
            }
            Directory.Delete(paths.Root, true);
        }

        private static string Get(string path)
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadString(Host + path);
            }
        }

        private static void Put(string connectionId, WebMessage message)
        {
            using (WebClient client = new WebClient())
            {
                client.UploadString(Host + "/PutMessage", JsonSerializer.SerializeToString<WebMessage>(message));
            }
        }

        [Fact]
        public void BrowserStudentAttachesReceivesTheQuestionAndItsAnswerIsStored()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            ICourse course = null;
            c.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
            {
                ICourseRepository courses = c.ResolveConcrete<ICourseRepository>();
                course = courses.Create();
                course.Name = "Period 1";
                courses.Save(course);
                // The teacher's preferences, which the class reads (join style).
                IPreferencesRepository preferences = c.ResolveConcrete<IPreferencesRepository>();
                if (!preferences.GetAll().Any())
                {
                    preferences.Save(preferences.Create());
                }
            });

            // As StartServices starts them.
            SrsSessionController srs = (SrsSessionController)c.ResolveConcrete<ISrsSessionController>();
            srs.Init();
            // The class runs without scanning the screen for question tags (their own job).
            srs.UseSpectrumTags = false;
            c.ResolveConcrete<IWebClickerManager>();
            WebSelfHost host = c.ResolveConcrete<WebSelfHost>();
            host.Start();
            try
            {
                Assert.Contains("Join Class", Get("/Class"));
                string id = JsonSerializer.DeserializeFromString<GuidWebMessage>(Get("/Guid")).NakedGuid;
                Assert.Equal(string.Empty, Get("/Attach?id=" + id));

                // The teacher starts the class, the student joins it and the teacher asks a question.
                srs.TeachingSessionCourseDTO = new garviNo.Cornerstone.Services.ServiceModel.CourseDTO { Id = course.Id };
                srs.StartTeachingSession();
                Put(id, new JoinWebMessage { ConnectionId = id, StudentId = string.Empty });
                c.ResolveConcrete<IMessageRouter>().HandleMessage(new StartVerbalQuestionMessage(srs.CurrentTeachingSessionQuestion, Lightwave.Core.QuestionMode.Verbal));

                // The question reaches the student's queue on another thread.
                TMAQuestionWebMessage question = null;
                for (int i = 0; i < 50 && question == null; i++)
                {
                    question = JsonSerializer.DeserializeFromString<WebMessage[]>(Get("/GetMessages?id=" + id)).OfType<TMAQuestionWebMessage>().SingleOrDefault();
                    Thread.Sleep(question == null ? 100 : 0);
                }
                Assert.NotNull(question);
                Assert.True(question.IsActive);

                Put(id, new VoteWebMessage { ConnectionId = id, Vote = "B", QuestionNumber = 1, VoteSequenceNumber = 1 });
                for (int i = 0; i < 50 && srs.CurrentTeachingSessionQuestion.StudentResponses.Count == 0; i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal("B", srs.CurrentTeachingSessionQuestion.StudentResponses.Single().DisplayValue);

                Assert.Equal(string.Empty, Get("/Detach?id=" + id));
            }
            finally
            {
                srs.EndTeachingSession();
                host.Stop();
            }
        }
    }
}
