namespace garviNo.Desktop.DeviceManagement
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using Cryptography;
    using garviNo.Cornerstone.Configuration;
    using garviNo.Cornerstone.Domain.Entities;
    using garviNo.Cornerstone.Domain.Repositories;
    using garviNo.Cornerstone.DomainLibrary;
    using garviNo.Cornerstone.Messaging;
    using garviNo.Cornerstone.Utility;
    using garviNo.Desktop.SRS;
    using garviNo.Desktop.StudentApplication;
    using garviNo.Device;
    using garviNo.Device.DeviceMessages;
    using Lightwave.Core;
    using Lightwave.Core.Presenters;

    /// <summary>
    /// The server the teacher's presenter device connects to (the Lightwave port). The device sends
    /// its 256-byte hello ("LWVT", version major and minor, the password padded with zeros) and is
    /// answered with a Connected message: connected when no other teacher device is connected and
    /// the password matches the mobile access password of the mobile settings (its stored hash). A
    /// connected device gets the presenters of its pages, is a potential presenter, may take the
    /// video feed and is the teacher of the students' model; all of that is undone when it disconnects.
    /// </summary>
    public class PresenterDeviceManager
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(PresenterDeviceManager));

        private readonly object teacherLock = new object();
        private TcpListener listener;
        private int lastDeviceId;
        private DeviceMessenger teacher;
        private PresenterBase[] pages;

        /// <summary>The connected teacher device's connection; null while none is connected.</summary>
        public IDeviceTransceiver Teacher
        {
            get { return teacher; }
        }

        public void Init()
        {
            // The status bar, question zone and results presenters follow the class from the start, so a device that connects later gets the joins before it.
            ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>();
            listener = new TcpListener(IPAddress.Any, (int)StarfishWellKnownPorts.LightwaveServer);
            listener.Start();
            new Thread(AcceptDevices) { IsBackground = true, Name = "PresenterDeviceManager Accept" }.Start();
        }

        private void AcceptDevices()
        {
            try
            {
                while (true)
                {
                    Socket socket = listener.AcceptSocket();
                    ThreadPool.QueueUserWorkItem(_ => ConnectDevice(socket));
                }
            }
            catch (Exception ex)
            {
                log.Warn("Presenter devices are no longer accepted", ex);
            }
        }

        private void ConnectDevice(Socket socket)
        {
            try
            {
                byte[] hello = new byte[256];
                DeviceMessenger.ReadFromSocket(socket, hello, hello.Length);
                int end = Array.IndexOf(hello, (byte)0, 6);
                string password = Encoding.UTF8.GetString(hello, 6, (end < 0 ? hello.Length : end) - 6);

                DeviceMessenger device = new DeviceMessenger();
                device.ConnectClient((uint)Interlocked.Increment(ref lastDeviceId), socket);
                HardwareDeviceManager hardware = ApplicationContainer.Instance.ResolveConcrete<IHardwareDeviceManager>() as HardwareDeviceManager;
                // The Desktop keeps no device version it requires: IsCompatibleVersion keeps its default, true.
                ConnectedDeviceMessage connected = new ConnectedDeviceMessage
                {
                    SRSReceiverFound = hardware != null && hardware.IsConnected,
                    SessionActive = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().CurrentTeachingSession != null,
                };
                lock (teacherLock)
                {
                    connected.TeacherAlreadyConnected = teacher != null;
                    connected.IsConnected = teacher == null && IsMobilePassword(password);
                    if (connected.IsConnected)
                    {
                        teacher = device;
                    }
                }
                if (!connected.IsConnected)
                {
                    device.SendMessage(connected);
                    log.Info("Presenter device refused" + (connected.TeacherAlreadyConnected ? ": a teacher device is already connected" : ""));
                    device.Disconnect();
                    return;
                }

                // The presenters are there before the device is told it is connected and sends its pages.
                AddPresenters(device);
                device.OnCommunicationError += (messenger, error) => RemovePresenters(messenger);
                device.SendMessage(connected);
                // Registered with the students' model once told it is connected: a late teacher is sent the class at once.
                ApplicationContainer.Instance.ResolveConcrete<IDesktopStudentDataModel>().RegisterTeacher(device);
                log.Info("Presenter device connected: " + device.DeviceId);
            }
            catch (Exception ex)
            {
                log.Warn("Presenter device connection failed", ex);
                socket.Close();
            }
        }

        private static bool IsMobilePassword(string password)
        {
            string hash = null;
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, s =>
            {
                IMobileSettings settings = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().GetMobileSettings();
                hash = settings != null && settings.Enabled ? settings.HashedPassword : null;
            });
            return !string.IsNullOrEmpty(hash) && ApplicationContainer.Instance.ResolveConcrete<IHasher>().CheckPassword(password, hash);
        }

        private void AddPresenters(IDeviceTransceiver device)
        {
            IPresenterManager presenters = ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>();
            pages = new PresenterBase[]
            {
                presenters.CreateTeachClassPresenter(new DeviceTeachClassView(device), device),
                presenters.CreateLessonZonePresenter(new DeviceLessonZoneView(device), device),
                presenters.CreateMultiUserControlPresenter(null, device),
                presenters.CreateQuestionZonePresenter(new DeviceQuestionZoneView(device), device),
                presenters.CreateResultsZonePresenter(new DeviceResultsZoneView(device), device),
                presenters.CreateStatusBarPresenter(new DeviceStatusBarView(device), device),
                presenters.CreateSelectClassPresenter(new DeviceSelectClassView(device), device),
                presenters.CreateNotesPresenter(null, device),
                presenters.CreateFavoritesPresenter(new DeviceFavoritesView(device), device),
                presenters.CreateEndClassPresenter(null, device),
            };
            foreach (PresenterBase page in pages)
            {
                page.Activate();
            }
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<RequestClassesDeviceMessage>(HandleRequestClassesMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().AddPotentialPresenter(presenters.CreatePresenterDevicePresenter(new DevicePresenterView(device), device));
            ApplicationContainer.Instance.ResolveConcrete<IRemoteVideoStreamController>().RegisterDevice(device);
        }

        /// <summary>The device asks for its classes: its select-class presenter loads the first page.</summary>
        private void HandleRequestClassesMessage(RequestClassesDeviceMessage request)
        {
            IDeviceTransceiver device = teacher;
            if (device != null && request.DeviceId == device.DeviceId)
            {
                ((SelectClassPresenterBase)pages[6]).Init();
            }
        }

        private void RemovePresenters(DeviceMessenger device)
        {
            lock (teacherLock)
            {
                if (teacher != device)
                {
                    return;
                }
                teacher = null;
            }
            log.Info("Presenter device disconnected: " + device.DeviceId);
            IPresenterManager presenters = ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>();
            PresenterDevicePresenter presenter = presenters.GetPresenterDevicePresenter(device);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new PresenterDeviceDisconnectingMessage { DeviceId = device.DeviceId });
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<RequestClassesDeviceMessage>(HandleRequestClassesMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().RemovePotentialPresenter(presenter);
            presenters.RemovePresenter(presenter);
            ApplicationContainer.Instance.ResolveConcrete<IRemoteVideoStreamController>().RemoveDevice(device);
            ApplicationContainer.Instance.ResolveConcrete<IDesktopStudentDataModel>().UnRegisterTeacher(device);
            // The teach class, select class and notes presenters are made anew for each device; the others are kept for the next one.
            pages[0].Dispose();
            pages[6].Dispose();
            pages[7].Dispose();
            foreach (PresenterBase page in pages)
            {
                page.Deactivate();
            }
            device.Disconnect();
        }
    }
}
