/*
 * Advertises this machine on the local network as a UPnP root device of type "flow-vpad-endpoint".
 * The device carries a display name, the endpoint string as its model number, and an icon picked
 * by index. Announce builds the device description, stops any server already running, and then
 * starts a new Server for that root. StopAnnouncement stops the current server on its own. Both
 * methods return early when HttpListener is unsupported. One device identifier is kept per
 * controller, so repeated announcements from the same instance present the same device. A shared
 * instance is available through getInstance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using Mono.Upnp;
using Microsoft.Win32;
using garviNo.Flow.Messages;
using garviNo.Cornerstone.Messaging;
using FlowDomain;
using garviNo.FlowUtils;
using Microsoft.CSharp;
using System.Management;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Flow.Services
{
    public class UPnPController
    {
        private readonly static ILog Log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(UPnPController));
        /// <summary>
        /// Holds the server from the latest Announce call. StopAnnouncement stops this server, and
        /// Announce stops it before replacing it.
        /// </summary>
        private Server upnpServer;
        /// <summary>
        /// Created on the first Announce call and reused afterwards. Every later announcement from
        /// this instance keeps the same "uuid:"-prefixed device identifier.
        /// </summary>
        private string udn;
        private static UPnPController instance;

        public UPnPController()
        {
        }

        /// <summary>
        /// Lazily creates the shared instance on first use and returns that same object on every
        /// later call.
        /// </summary>
        public static UPnPController getInstance()
        {
            if (instance == null)
            {
                instance = new UPnPController();
            }
            return instance;
        }

        /// <summary>
        /// Converts the image into a byte array with ImageConverter, for use as the UPnP icon data.
        /// </summary>
        public static byte[] ImageToByte(Image img)
        {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(img, typeof(byte[]));
        }

        /// <summary>
        /// Only stops a server that exists and reports Started. Errors during the stop are logged
        /// and not rethrown.
        /// </summary>
        public void StopAnnouncement()
        {
            // If HTTP Listener is not supported, we could not provide WS List service, just return.
            if (!HttpListener.IsSupported)
            {
                return;
            }

            try
            {
                if (upnpServer != null && upnpServer.Started)
                {
                   upnpServer.Stop();
                }
            }
            catch (Exception ex)
            {
               Log.Error("StopAnnouncement error:", ex);
            }

        }

        /// <summary>
        /// Indexes 0 and 1 both give icon0. Indexes 2 to 10 give the icon numbered one lower; for
        /// example, 4 gives vpad_icon3_sm. Any other index, including negative ones, falls through
        /// to vpad_icon5_sm.
        /// </summary>
        private Image getVpadIconFromIndex(int index)
        {
            switch (index)
            {
                case 0:
                case 1:
                    return Properties.Resources.vpad_icon0_sm;
                case 2:
                    return Properties.Resources.vpad_icon1_sm;
                case 3:
                    return Properties.Resources.vpad_icon2_sm;
                case 4:
                    return Properties.Resources.vpad_icon3_sm;
                case 5:
                    return Properties.Resources.vpad_icon4_sm;
                case 6:
                    return Properties.Resources.vpad_icon5_sm;
                case 7:
                    return Properties.Resources.vpad_icon6_sm;
                case 8:
                    return Properties.Resources.vpad_icon7_sm;
                case 9:
                    return Properties.Resources.vpad_icon8_sm;
                case 10:
                    return Properties.Resources.vpad_icon9_sm;
            }

            return Properties.Resources.vpad_icon5_sm;
        }

        /// <summary>
        /// Returns without announcing when HttpListener is unsupported. Failures while starting the
        /// server are logged and not thrown, so the caller gets no signal that announcing failed.
        /// </summary>
        public void Announce(string name, string endpoint, int imageIndex)
        {
            // If HTTP Listener is not supported, we could not provide WS List service, just return.
            if (!HttpListener.IsSupported)
            {
                Log.Error("UPnPController: HttpListener is NOT supported");
                return;
            }

            // A null or empty name is replaced by the machine name. Only if that is also empty
            // does it become "Flow 2.0 - " followed by the endpoint; for example, endpoint "5000"
            // gives "Flow 2.0 - 5000".
            if (name == null || name.Length == 0)
            {
                if (Environment.MachineName != null && Environment.MachineName.Length > 0)
                {
                    name = Environment.MachineName;
                }
                else
                {
                    name = "Flow 2.0 - " + endpoint;
                }
            }

            Version version = new Version("1.0");

            // Construct a new device type.
            DeviceType deviceType = new DeviceType("schemas-upnp-org", "flow-vpad-endpoint", version);
            // The icon bytes come from the image chosen by imageIndex, labelled with the MIME type
            // "image/png".
            Mono.Upnp.Icon icon = new Mono.Upnp.Icon(32, 32, 32, "image/png", ImageToByte(getVpadIconFromIndex(imageIndex)));
            Mono.Upnp.Icon[] icons = { icon };
            
            DeviceOptions deviceOptions = new DeviceOptions();
            deviceOptions.Icons = icons;
            // The endpoint travels in the device description as its model number.
            deviceOptions.ModelNumber = endpoint;

            if (udn == null)
            {
                udn = "uuid:" + Guid.NewGuid().ToString();
            }

            // we create a new Upnp root
            Root root = new Root(deviceType, udn, name, "Flow", "Flow 2.0", deviceOptions);

            // The previous server is stopped before the new one is created, so only the newest
            // announcement stays active.
            StopAnnouncement();

            // start the server
            try
            {
                // The field is assigned before Start, so if Start throws, the field still holds
                // the server that failed to start.
                this.upnpServer = new Server(root);
                this.upnpServer.Start();
            }
            catch (Exception e)
            {
                Log.Error("Announce error:", e);
            }
        }
    }

}
