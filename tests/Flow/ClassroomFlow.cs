using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Threading;
using AlraNiaRelay;
using DeviceManagerStandIn;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow;
using garviNo.Flow.Services;
using garviNo.FlowUtils.Services;
using Tests.Devices;
using Tests.TestBuilder;

namespace Tests.Flow
{
    /// <summary>
    /// One Flow classroom for the classroom tests, started as FlowApplication starts its session: the string
    /// table, notification centre and licence manager (never asked for a licence, so the trial it starts with
    /// applies), then SessionController.StartSession, which connects the Device Manager stand-in and, through
    /// the relay stand-in, the vPad session. Both stand-ins run on 127.0.0.1. Flow has a message router and
    /// string table of its own, put in the process-wide container while a Flow test runs (Enter), so the
    /// TestBuilder's messages (the same FlowUtils types) do not reach Flow's view models, nor Flow's theirs;
    /// Enter also puts back the session's singletons, which the TestBuilder tests' start drops when it
    /// reconfigures the container.
    /// </summary>
    public sealed class ClassroomFlow
    {
        private static readonly object sync = new object();
        private static ClassroomFlow started;

        public readonly DeviceManagerServer DeviceManager;
        public readonly RelayServer Relay;
        public readonly IMessageRouter Router = new MessageRouter();
        private readonly ResourceManager strings = new ResourceManager("garviNo.Flow.Locale.lstrings", typeof(FlowBaseConfig).Assembly);
        private readonly ClassroomScreen screen = new ClassroomScreen();
        private FlowLicenseManager licenceManager;
        // The centre the session shows its notifications through, made on Flow's router; it is put back
        // on entering, since the in-process TestBuilder's Reconfigure drops the container's singletons.
        private Type notificationCenterType;
        private object notificationCenter;

        private static MethodInfo Container(string method, Type type)
        {
            return typeof(ApplicationContainer).GetMethods().First(m => m.Name == method && m.IsGenericMethodDefinition).MakeGenericMethod(type);
        }
        public SessionController Controller { get; private set; }

        public static ClassroomFlow Started
        {
            get
            {
                lock (sync)
                {
                    return started ?? (started = new ClassroomFlow());
                }
            }
        }

        private ClassroomFlow()
        {
            DeviceTestContainer.Ensure();
            using (Enter())
            {
                // The notification centre and its interface are internal to FlowBase.
                Assembly flowBase = typeof(FlowBaseConfig).Assembly;
                notificationCenterType = flowBase.GetType("garviNo.Flow.Services.INotificationCenter");
                ApplicationContainer.Instance.RegisterTypeAsSingleton(notificationCenterType, flowBase.GetType("garviNo.Flow.Services.FlowNotificationCenter"));

                string temp = Path.Combine(Path.GetTempPath(), "flow-classroom-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
                FlowBaseConfig.temp_folder = temp;
                BaseImageUtils.TempImagePath = temp;
                FlowBaseConfig.temp_http_folder = temp + "http_server";
                Directory.CreateDirectory(FlowBaseConfig.temp_http_folder);
                FlowBaseConfig.IsoLenguage = "en";
                FlowBaseConfig.Vpad_EnableBroadcast = false;
                // The devices setting's default (vPad), as FlowApplication.LoadSettings reads it before the session starts.
                FlowBaseConfig.DevicesCapabilities = FlowDomain.FlowDevicesCapabilities.vPad;

                DeviceManager = new DeviceManagerServer(FreePort());
                DeviceManager.Start();
                FlowBaseConfig.CurrentDeviceManagerPort = DeviceManager.Port;
                Relay = new RelayServer(FreePort(), temp + "relay");
                Relay.Start();
                FlowBaseConfig.Vpad_RelayUrl = Relay.ConnectUrl;

                licenceManager = new FlowLicenseManager();
                ApplicationContainer.Instance.RegisterInstanceAsSingleton<FlowLicenseManager>(licenceManager);
                Controller = new SessionController();
                ApplicationContainer.Instance.RegisterInstanceAsSingleton<SessionController>(Controller);
                Controller.StartSession();
                notificationCenter = Container("ResolveConcrete", notificationCenterType).Invoke(ApplicationContainer.Instance, null);
                WaitFor(() => Controller.flowDeviceManager.isConnected, 20);
            }
        }

        /// <summary>Flow's router and string table stand in the container until the result is disposed.</summary>
        public IDisposable Enter()
        {
            return new FlowScope(this);
        }

        private sealed class FlowScope : IDisposable
        {
            private readonly IMessageRouter router = Registered<IMessageRouter>();
            private readonly ResourceManager strings = Registered<ResourceManager>();

            private static T Registered<T>() where T : class
            {
                try
                {
                    return ApplicationContainer.Instance.ResolveConcrete<T>();
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }

            public FlowScope(ClassroomFlow flow)
            {
                ApplicationContainer.Instance.RegisterInstanceAsSingleton<IMessageRouter>(flow.Router);
                ApplicationContainer.Instance.RegisterInstanceAsSingleton<ResourceManager>(flow.strings);
                ApplicationContainer.Instance.RegisterInstanceAsSingleton<garviNo.Desktop.IVideoFeedSource>(flow.screen);
                if (flow.Controller != null)
                {
                    ApplicationContainer.Instance.RegisterInstanceAsSingleton<FlowLicenseManager>(flow.licenceManager);
                    ApplicationContainer.Instance.RegisterInstanceAsSingleton<SessionController>(flow.Controller);
                    Container("RegisterInstanceAsSingleton", flow.notificationCenterType).Invoke(ApplicationContainer.Instance, new[] { flow.notificationCenter });
                }
            }

            /// <summary>What stood before is put back; where nothing did, Flow's stays.</summary>
            public void Dispose()
            {
                if (router != null) ApplicationContainer.Instance.RegisterInstanceAsSingleton<IMessageRouter>(router);
                if (strings != null) ApplicationContainer.Instance.RegisterInstanceAsSingleton<ResourceManager>(strings);
            }
        }

        /// <summary>
        /// The file dialog the session asks for roster files: the one registered (the TestBuilder tests
        /// register the same kind), or a new one.
        /// </summary>
        public CoreFileDialog FileDialog
        {
            get
            {
                CoreFileDialog dialog = null;
                try
                {
                    dialog = ApplicationContainer.Instance.ResolveConcrete<IFileUtils>() as CoreFileDialog;
                }
                catch (Exception)
                {
                }
                if (dialog == null)
                {
                    dialog = new CoreFileDialog();
                    ApplicationContainer.Instance.RegisterInstanceAsSingleton<IFileUtils>(dialog);
                }
                return dialog;
            }
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Waits up to the given seconds for the condition; returns whether it came true.</summary>
        /// <summary>
        /// Clears the session's participants. That restarts the Device Manager's class on its own thread, which ends
        /// by opening the idle question and saying the devices are available again; until then a question started
        /// would lose its id to that idle question, so this returns once the devices are available.
        /// </summary>
        public bool ClearParticipants()
        {
            bool available = !Controller.flowDeviceManager.isConnected;
            Action<garviNo.Flow.Messages.ResponseDevicesAvailabilityMessage> handler = m => available = m.Available;
            Router.AddHandler(handler);
            try
            {
                Controller.ClearParticipants();
                return WaitFor(() => available, 20);
            }
            finally
            {
                Router.RemoveHandler(handler);
            }
        }

        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                if (condition()) return true;
                Thread.Sleep(100);
            }
            return condition();
        }
    }
}
