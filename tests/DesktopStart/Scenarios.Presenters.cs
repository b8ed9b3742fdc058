using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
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
        /// the question zone; a second teacher device then connects. Prints whether the device was answered connected and
        /// became the presenter, the zone page the presenter manager tracks, the students' lock state and whether the
        /// second device was told a teacher is already connected.
        /// </summary>
        public static void PresenterDevice(string argument)
        {
            IPresenterManager presenters = ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>();
            IMultiUserSession session = ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>();
            DeviceMessenger device = PlayPresenterDevice();
            Program.Print("presenter.connected", device.IsConnected);
            StartClassFromDevice(device);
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

            // Last: in this one process the answer to the second device reaches the first device's messenger too.
            DeviceMessenger second = new DeviceMessenger { HostEndpoint = device.HostEndpoint };
            bool told = false;
            second.OnTeacherAlreadyConnectedReceived += () => told = true;
            Task.Run(() => second.ConnectTeacherToHost(MobilePassword, 1, 0));
            WaitUntil(() => told, "the second device is told a teacher is connected");
            Program.Print("presenter.second", told + " " + second.IsConnected);
            device.Disconnect();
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
