using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using FlowDomain;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.Flow.ViewModels;
using garviNo.FlowUtils.Services;
using Xunit;

namespace Tests.Flow
{
    /// <summary>
    /// Flow's licence as the licence window asks for it: a dongle file, a server and a host key that
    /// are no licences are refused, and the trial (its counter unreadable without the hidden key)
    /// counts as ended, so the expired caps apply to the session.
    /// </summary>
    public class CoreLicenceTests
    {
        /// <summary>One USB volume, a folder holding the given Flow.lic text.</summary>
        private sealed class OneDongle : ILicenseUtils
        {
            private readonly string folder;
            public OneDongle(string licence)
            {
                folder = Path.Combine(Path.GetTempPath(), "flow-dongle-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                File.WriteAllText(Path.Combine(folder, "Flow.lic"), licence);
            }
            public List<UsbVolumeInfo> GetUsbDevices()
            {
                return new List<UsbVolumeInfo> { new UsbVolumeInfo { DevicePath = folder, DeviceHardwareId = "1234" } };
            }
            public string GetHostHardwareId() { return "HOST-0001"; }
        }

        [Fact]
        public void NoLicenceIsTakenAndTheEndedTrialsCapsApply()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            // A licence server that answers every host with something that is no licence.
            HttpListener server = new HttpListener();
            string url = "http://127.0.0.1:" + ClassroomFlow.FreePort() + "/";
            server.Prefixes.Add(url);
            server.Start();
            server.BeginGetContext(Refuse, server);
            try
            {
                using (flow.Enter())
                {
                    ApplicationContainer.Instance.RegisterInstanceAsSingleton<ILicenseUtils>(new OneDongle("0123456789ABCDEF"));
                    FlowBaseConfig.HostHardwareId = "HOST-0001";
                    FlowBaseConfig.UseLicenseServer = false;
                    FlowLicenseManager manager = new FlowLicenseManager();
                    ApplicationContainer.Instance.RegisterInstanceAsSingleton<FlowLicenseManager>(manager);
                    int changes = 0;
                    flow.Router.AddHandler<CurrentLicenseChangedMessage>(m => Interlocked.Increment(ref changes));

                    LicenseInfoViewModel window = new LicenseInfoViewModel();
                    window.ClickRefresh();
                    Assert.True(ClassroomFlow.WaitFor(() => changes == 1, 15));
                    LicenseInfo licence = manager.GetCurrentLicense();
                    Assert.Equal(LicenseType.Trial, licence.LicenseType);
                    Assert.False(licence.IsValid);
                    Assert.Equal(LicenseStatus.Expired, licence.Status);
                    Assert.Equal(2, licence.MaxVpads);
                    Assert.Equal(1, licence.MaxHomeworkDownloads);

                    // A host key that is not a licence for this computer is refused and not stored.
                    string stored = manager.GetHostEncodedLicense();
                    window.ChangeLicenseSourceType("0");
                    window.LicenseContent = "not a licence";
                    window.ClickPopupSave();
                    Assert.Equal(stored, manager.GetHostEncodedLicense());
                    Assert.True(window.PopUpViewModel.Show);

                    // The licence server's answer is refused; the server is not taken as the source.
                    window.ChangeLicenseSourceType("1");
                    window.ServerUrl = url;
                    window.SetServerType("Moodle");
                    window.ClickPopupSave();
                    Assert.False(FlowBaseConfig.UseLicenseServer);
                    Assert.Equal(1, changes);
                }
            }
            finally
            {
                server.Close();
                // The classroom's own licence manager again.
                using (flow.Enter()) { }
            }
        }

        private static void Refuse(IAsyncResult result)
        {
            HttpListener server = (HttpListener)result.AsyncState;
            try
            {
                HttpListenerContext context = server.EndGetContext(result);
                byte[] body = Encoding.UTF8.GetBytes("no licence for this host");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                server.BeginGetContext(Refuse, server);
            }
            catch (Exception)
            {
            }
        }
    }
}
