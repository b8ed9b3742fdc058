using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Repositories;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using garviNo.Desktop.SRS;
using garviNo.Desktop.WebClicker;
using garviNo.Starfish.UsageReporting;
using garviNo.SteamPunk.DesktopHost.Configuration;
using Microsoft.AspNet.SignalR.Client;
using ServiceStack.Text;
using SteamPunk.HostSystemUtility;
using SteamPunkMessaging;
using Tests.Persistence;
using WebClickerServiceStandIn;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// 004 SessionControlManager and WebClickerManager against the web clicker service's stand-in on
    /// 127.0.0.1 (WebClickerUri from the host settings), with a web student played through the SignalR client.
    /// </summary>
    [Collection("Container")]
    public class WebClickerTests : IDisposable
    {
        private class TempPaths : PlatformPathManager
        {
            public readonly string Root = Path.Combine(Path.GetTempPath(), "desktop-webclicker-" + Guid.NewGuid().ToString("N"));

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
            public string FingerprintValue { get { return "web-machine"; } }
        }

        private readonly TempPaths paths = new TempPaths();
        private readonly IPlatformPathManager previousPaths;
        private readonly WebClickerServer service = new WebClickerServer(8653);

        public WebClickerTests()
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
            service.Start();
            c.RegisterInstanceAsSingleton<IHostSettings>(new DesktopHostSettings { EnableWebClicker = true, WebClickerUri = service.BaseUrl });
            LicenseManager licence = new LicenseManager();
            licence.Start();
            c.RegisterInstanceAsSingleton<ILicenseManager>(licence);
            c.RegisterTypeAsSingleton(typeof(IApplication), typeof(ClassroomApplication));
            c.RegisterTypeAsSingleton(typeof(ISrsSessionController), typeof(SrsSessionController));
            c.RegisterTypeAsSingleton(typeof(ISessionControlManager), typeof(SessionControlManager));
            c.RegisterTypeAsSingleton(typeof(IWebClickerManager), typeof(WebClickerManager));
        }

        public void Dispose()
        {
            service.Dispose();
            if (previousPaths != null)
            {
                ApplicationContainer.Instance.RegisterInstanceAsSingleton(previousPaths);
            }
            Directory.Delete(paths.Root, true);
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void TheSessionCodeComesFromTheServiceAndAWebStudentsVoteReachesTheDesktopThroughTheHub()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            IMessageRouter router = c.ResolveConcrete<IMessageRouter>();
            c.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
            {
                IMobileSettingsRepository repository = c.ResolveConcrete<IMobileSettingsRepository>();
                IMobileSettings settings = repository.GetMobileSettings() ?? repository.Create();
                settings.AllowWebStudents = true;
                settings.SessionCode = string.Empty;
                repository.Save(settings);
            });
            ConcurrentQueue<SessionCodeMessage> codes = new ConcurrentQueue<SessionCodeMessage>();
            router.AddHandler<SessionCodeMessage>(m => codes.Enqueue(m));

            // As StartServices starts them.
            c.ResolveConcrete<ISessionControlManager>().Start();
            WebClickerManager web = (WebClickerManager)c.ResolveConcrete<IWebClickerManager>();
            web.Start();
            WaitFor(() => codes.Any(m => !string.IsNullOrEmpty(m.SessionCode)));
            string code = service.CodeFor("web-machine");
            Assert.NotNull(code);
            Assert.Contains(codes, m => m.SessionCode == code && m.IsUseful);

            // This machine has no route to the internet probe hosts; the probe's cache is given the
            // answer a reachable host leaves there.
            FieldInfo cacheField = typeof(WebClickerManager).GetField("hostReachabilityCache", BindingFlags.NonPublic | BindingFlags.Instance);
            object cache = cacheField.GetValue(web);
            Type resultType = typeof(WebClickerManager).GetNestedType("HostReachabilityResult", BindingFlags.NonPublic);
            object reachable = Activator.CreateInstance(resultType, true);
            resultType.GetProperty("Time", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(reachable, DateTime.Now);
            resultType.GetProperty("IsReachable", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(reachable, true);
            cache.GetType().GetProperty("Item").SetValue(cache, reachable, new object[] { "google.com" });

            ITeachingSession teaching = c.ResolveConcrete<ITeachingSession>();
            router.HandleMessage(new SessionStateChangeMessage { State = SessionStateChangeMessage.SessionState.Started, TeachingSession = teaching });
            WaitFor(() => service.HasTeacher(code));
            Assert.True(service.HasTeacher(code));

            // A web student of the session votes without having joined: the Desktop sends it off.
            BlockingCollection<string> toStudent = new BlockingCollection<string>();
            using (HubConnection student = new HubConnection(service.BaseUrl, "sessionCode=" + code))
            {
                IHubProxy hub = student.CreateHubProxy("SessionHub");
                hub.On<string>("onMessageReceived", toStudent.Add);
                Assert.True(student.Start().Wait(20000));
                hub.Invoke("SendToTeacher", JsonSerializer.SerializeToString<WebMessage>(new VoteWebMessage { PadId = 7, Vote = "A", QuestionNumber = 1 })).Wait(20000);
                string reply;
                Assert.True(toStudent.TryTake(out reply, 20000));
                StudentDisconnectWebMessage sentOff = JsonSerializer.DeserializeFromString<WebMessage>(reply) as StudentDisconnectWebMessage;
                Assert.NotNull(sentOff);
                Assert.Equal(7, sentOff.PadId);
            }
            router.HandleMessage(new SessionStateChangeMessage { State = SessionStateChangeMessage.SessionState.Ended, TeachingSession = teaching });
            web.Stop();
        }

        private class Browsers : IWebSelfHost
        {
            public readonly List<WebMessage> Sent = new List<WebMessage>();

            public void SendMessageToStudent(string connectionId, WebMessage msg) { lock (Sent) Sent.Add(msg); }

            public void SendMessageToAllStudents(WebMessage msg) { }
        }

        [Fact]
        public void AJoinTheSessionControllerRefusesReachesTheStudentAsRefused()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            c.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
            {
                IPreferencesRepository preferences = c.ResolveConcrete<IPreferencesRepository>();
                preferences.Save(preferences.Create());
            });
            // As the program's start readies it.
            c.ResolveConcrete<ISrsSessionController>().Init();
            WebClickerManager web = (WebClickerManager)c.ResolveConcrete<IWebClickerManager>();
            Browsers browsers = new Browsers();
            web.WebSelfHost = browsers;

            // The web clicker takes a self-paced session as under way (as its start leaves it), while the session
            // controller holds no session, so the controller refuses the join of a student of the browser.
            FieldInfo selfPacedSession = typeof(WebClickerManager).GetField("currentSmaSession", BindingFlags.NonPublic | BindingFlags.Instance);
            selfPacedSession.SetValue(web, c.ResolveConcrete<ITeachingSession>());
            web.HandleWebMessageReceived(new JoinWebMessage { ConnectionId = "browser-1", StudentId = string.Empty });
            selfPacedSession.SetValue(web, null);
            web.WebSelfHost = null;

            List<JoinResultWebMessage> results;
            lock (browsers.Sent) results = browsers.Sent.OfType<JoinResultWebMessage>().ToList();
            Assert.NotEmpty(results);
            Assert.All(results, r => Assert.False(r.Success));
        }
    }

    /// <summary>The started Desktop program (tests/DesktopStart) takes its session code from the service's stand-in at WebClickerUri (127.0.0.1:8651).</summary>
    public class WebClickerStartTests
    {
        [Fact]
        public void TheStartedProgramStoresTheSessionCodeTheServiceGivesItsMachine()
        {
            using (WebClickerServer service = new WebClickerServer(8651))
            {
                service.Start();
                string[] lines = StartTests.Run(StartTests.NewHome(), "SessionCode:30");

                string fingerprint = lines.First(l => l.StartsWith("fingerprint=")).Substring("fingerprint=".Length);
                Assert.NotNull(service.CodeFor(fingerprint));
                Assert.Contains("sessioncode=" + service.CodeFor(fingerprint), lines);
            }
        }
    }
}
