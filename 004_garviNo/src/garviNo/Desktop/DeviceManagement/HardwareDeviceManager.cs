namespace garviNo.Desktop.DeviceManagement
{
    using System;
    using System.Threading;
    using garviNo.Cornerstone.Configuration;
    using garviNo.Cornerstone.DeviceManagerClient;
    using garviNo.Cornerstone.Utility;

    /// <summary>
    /// Reaches the clicker receivers through the Device Manager process: on start it connects the
    /// Device Manager client, whose own thread then passes joins and votes on to the session. The
    /// client gives up on a request that finds no Device Manager, so connecting is tried again every
    /// second on its own thread, and the program runs on without hardware devices meanwhile.
    /// </summary>
    public class HardwareDeviceManager : IHardwareDeviceManager
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(HardwareDeviceManager));

        private DeviceManagerClient client;
        private bool isConnected;

        public IntPtr MainWindowHandle { get; set; }

        public bool IsShuttingDown { get; set; }

        public bool IsUsingSoftStudentResponseDevices { get; set; }

        public bool IsConnected
        {
            get { return isConnected; }
        }

        public void Start()
        {
            IsShuttingDown = false;
            Thread connectThread = new Thread(() =>
            {
                for (Connect(); !IsShuttingDown && !isConnected; Connect())
                {
                    Thread.Sleep(1000);
                }
            }) { IsBackground = true, Name = "HardwareDeviceManager Connect" };
            connectThread.Start();
        }

        public void Shutdown()
        {
            IsShuttingDown = true;
            if (client != null && isConnected)
            {
                client.Disconnect();
            }

            isConnected = false;
        }

        /// <summary>
        /// After sleep a lost connection is made again; a second Connect on a live connection
        /// would register the client's handlers twice.
        /// </summary>
        public void ResumeFromSleep()
        {
            if (!IsShuttingDown && !isConnected)
            {
                Connect();
            }
        }

        /// <summary>
        /// A receiver plugged in while not connected gives the Device Manager a reason to answer now.
        /// </summary>
        public void HandleDeviceArrival()
        {
            if (!IsShuttingDown && !isConnected)
            {
                Connect();
            }
        }

        private void Connect()
        {
            if (client == null)
            {
                client = new DeviceManagerClient();
            }

            isConnected = client.Connect();
            log.Info(isConnected ? "Connected to the Device Manager" : "No Device Manager; running without hardware devices");
        }
    }
}
