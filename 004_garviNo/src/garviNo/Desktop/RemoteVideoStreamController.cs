/*
 * Serves the desktop video feed to registered peripheral devices, with per-device flow control.
 * RegisterDevice adds devices. A device's control message registers SendFrameData with the video
 * feed. Each captured bitmap is scaled to 1024x768 if needed, then encoded against that device's
 * view box, LZF-compressed and sent. Acknowledgement messages update each device's last acked
 * frame, and that value decides whether the device gets the next frame. The difference threshold,
 * the quality level, the outbound bitmap, the payload buffer and the frame message are shared by
 * all devices and reused across frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;

using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;

using garviNo.Video;
using garviNo.Device;
using garviNo.Device.DeviceMessages;

using SteamPunkMessaging;
using System.Threading;
using System.Drawing.Drawing2D;

namespace garviNo.Desktop
{
    /// <summary>
    /// Logic to control serving out a video stream to peripheral devices
    /// </summary>
    public class RemoteVideoStreamController : IRemoteVideoStreamController
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(RemoteVideoStreamController));

        /// <summary>
        /// Per-device streaming state, created in RegisterDevice and dropped in RemoveDevice; ack
        /// handling, view box messages and SendFrameData all reach it through the device key.
        /// </summary>
        class DeviceVideoState
        {
            /// <summary>
            /// Frame number from the device's latest ack; it starts at 0, so a fresh device counts
            /// as ready before any ack arrives.
            /// </summary>
            internal long lastAckedFrame = 0;
            internal IVideoTranscoder transcoder;
            /// <summary>
            /// Region in 1024x768 outbound coordinates, set by HandleViewBoxMessage; it stays
            /// Rectangle.Empty until the device sends one.
            /// </summary>
            internal Rectangle ViewBox;
            /// <summary>
            /// Number of the last frame sent; SendFrameData increments it before sending, so the
            /// first frame a device receives is number 2.
            /// </summary>
            internal long frameNumber = 1;

            /// <summary>
            /// Whether the device's last control message opened the feed; the shared frame handler
            /// stays registered while any device views it.
            /// </summary>
            internal bool viewsFeed = false;

            // We start at a medium quality
            internal RemoteVideoQualityLevel remoteVideoQualityLevel = RemoteVideoQualityLevel.Medium;

            /// <summary>
            /// Resolves a transcoder from the container when the state is created; SendFrameData
            /// encodes this device's frames through it.
            /// </summary>
            internal DeviceVideoState()
            {
                transcoder = ApplicationContainer.Instance.ResolveConcrete<IVideoTranscoder>();
            }

            /// <summary>
            /// Trace: a fresh state gives 0 &gt; -1, so it is ready; after frame 2 is sent, 0 &gt;
            /// 0 blocks until ack 2 arrives; after frame 3 goes out with ack 2, 2 &gt; 1 still
            /// allows frame 4; then 2 &gt; 2 blocks until ack 3, so at most two frames stay
            /// unacknowledged once acks flow.
            /// </summary>
            internal bool IsReadyForFrame()
            {
                return lastAckedFrame > (frameNumber - 2); 
            }
        }

        /// <summary>
        /// Whether or not the presenter is actively using the mouse
        /// </summary>
        public bool IsPresenterUsingMouse
        {
            // True only within 2 seconds of the last mouse activity time; lastPointerInputTime
            // starts at DateTime.MinValue, so this reads false until a MouseActivityMessage
            // arrives.
            get
            {
                return (DateTime.Now.Subtract(lastPointerInputTime).TotalSeconds <= 2);
            }
        }
        private DateTime lastPointerInputTime = DateTime.MinValue;

        /// <summary>
        /// Registered devices; SendFrameData iterates a copy of this list, so RemoveDevice can run
        /// during its loop.
        /// </summary>
        IList<IDeviceTransceiver> devices = new List<IDeviceTransceiver>();

        /// <summary>
        /// One message object reused for every device and every frame; its Buffer points at
        /// compressedPayload, and RemoveDevice nulls it when the last device leaves.
        /// </summary>
        private VideoFrameDeviceMessage frameMessage = new VideoFrameDeviceMessage();

        /// <summary>
        /// Difference threshold shared by all devices; SendFrameData writes it into QuadtreeBlock's
        /// static before each encode, halves it when an encode yields no data, and resets it to the
        /// default when one does.
        /// </summary>
        int threshold = QuadtreeBlock.defaultPixelComponentDifferenceThreshold;

        private Dictionary<IDeviceTransceiver, DeviceVideoState> deviceVideoState = new Dictionary<IDeviceTransceiver, DeviceVideoState>();

        #region Constructors

        /// <summary>
        /// Routes the mouse activity and the three device video messages to this instance's
        /// handlers, then loads the standard palette and palette map resource files into the color
        /// quantizer.
        /// </summary>
        public RemoteVideoStreamController()
        {
            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

            messageRouter.AddHandler<MouseActivityMessage>(HandleMouseActivityMessage);
            messageRouter.AddHandler<ControlVideoFeedDeviceMessage>(HandleControlMessage);
            messageRouter.AddHandler<VideoFrameAckDeviceMessage>(HandleAckMessage);
            messageRouter.AddHandler<VideoFeedChangeViewBoxDeviceMessage>(HandleViewBoxMessage);

            colorQuantizer = ApplicationContainer.Instance.ResolveConcrete<IColorQuantizer>();
            colorQuantizer.LoadPalette(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetResourceFilename("StandardPalette.palette"));
            colorQuantizer.LoadMap(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetResourceFilename("StandardPaletteMap.map"));
        }

        #endregion
        #region Helper Methods

        /// <summary>
        /// Quality level shared by all devices; it starts at Automatic, and only RegisterDevice
        /// changes it, based on the process command line.
        /// </summary>
        private RemoteVideoQualityLevel remoteVideoQuality = RemoteVideoQualityLevel.Automatic;

        /// <summary>
        /// Registers the device.  If this is the first device to be registered the this class will request that the IVideoFeed start serving frames and queue them for sending to
        /// registered devices.
        /// </summary>
        /// <param name="device"></param>
        public void RegisterDevice(IDeviceTransceiver device)
        {
            log.Debug("Registering Device [" + device.DeviceId + "]");
            // A duplicate registration only logs; state and event subscriptions are made once per
            // distinct device.
            if (!devices.Contains(device))
            {
                // Plain substring match on the whole command line, so the flag must appear with
                // exactly one space before the level; if neither flag is present, the previous
                // value is kept.
                if (Environment.CommandLine.Contains("-VideoQuality Low"))
                {
                    remoteVideoQuality = RemoteVideoQualityLevel.Low;
                }
                else if (Environment.CommandLine.Contains("-VideoQuality High"))
                {
                    remoteVideoQuality = RemoteVideoQualityLevel.High;
                }

                log.Debug("Using remote video quality level " + remoteVideoQuality);
                devices.Add(device);
                deviceVideoState[device] = new DeviceVideoState();
                // A communication error on this device removes it through RemoveDevice, which does
                // nothing for a device that is already gone.
                device.OnCommunicationError += delegate(DeviceMessenger messenger, string message)
                {
                    log.Debug("Removing device that had a comm error");
                    RemoveDevice(device);
                };

                // Each new registration adds RemoveDevice to the soft device manager's disconnect
                // event; each removal takes it off once.
                ApplicationContainer.Instance.ResolveConcrete<ISoftDeviceManager>().OnDeviceDisconnected += RemoveDevice;
            }
            else
            {
                log.Debug("device already exists [" + device.DeviceId + "]");
            }
        }

        /// <summary>
        /// Removes the device from this client.  If this is the last device then the video feed stops sending frames here.
        /// </summary>
        /// <param name="device"></param>
        public void RemoveDevice(IDeviceTransceiver device)
        {
            // Devices not in the list are ignored, so a removal that arrives from the error event,
            // the disconnect event and a failed send in turn acts only once.
            if (devices.Contains(device))
            {
                log.Debug("Removing device [" + device.DeviceId + "]");
                devices.Remove(device);
                deviceVideoState.Remove(device);
                ApplicationContainer.Instance.ResolveConcrete<ISoftDeviceManager>().OnDeviceDisconnected -= RemoveDevice;

                // When the list empties, the frame handler is unregistered and the shared message
                // drops its reference to the payload buffer.
                if (devices.Count == 0)
                {
                    // This was the last device, shut the video feed down
                    ApplicationContainer.Instance.ResolveConcrete<IVideoFeed>().UnregisterFrameHandler(SendFrameData);
                    frameMessage.Buffer = null;
                }
            }
        }

        /// <summary>
        /// Sends the frame to all registered devices
        /// </summary>
        /// <param name="bitmap"></param>
        private void SendFrameData(Bitmap bitmap)
        {
            // Becomes true if at least one device with state is ready; when none is, the frame is
            // neither scaled nor encoded.
            bool shouldSend = false;

            // The copy is needed because RemoveDevice may be called inside the send loop below,
            // which would otherwise change the list being enumerated.
            IList<IDeviceTransceiver> devicesCopy = new List<IDeviceTransceiver>(devices);

            foreach (IDeviceTransceiver device in devicesCopy)
            {
                if (deviceVideoState.ContainsKey(device) && deviceVideoState[device].IsReadyForFrame())
                {
                    shouldSend = true;
                    break;
                }
            }

            if (shouldSend)
            {
                Bitmap destBitmap = null;
                // A frame of any size other than 1024x768 is drawn into a reused 24bpp 1024x768
                // bitmap; for example, a 1920x1080 capture is stretched to 1024x768 without
                // keeping its aspect ratio.
                if ((bitmap.Width != 1024) ||
                    (bitmap.Height != 768))
                {
                    // The bitmap and its Graphics are created once; the Low-quality fast drawing
                    // settings are applied only at that moment, from the quality level in effect
                    // then.
                    if (outboundBitmap == null)
                    {
                        outboundBitmap = new Bitmap(1024, 768, PixelFormat.Format24bppRgb);
                        outboundGraphics = Graphics.FromImage(outboundBitmap);
                        // SourceCopy writes source pixels over the destination instead of blending
                        // them.
                        outboundGraphics.CompositingMode = CompositingMode.SourceCopy;
                        if (remoteVideoQuality == RemoteVideoQualityLevel.Low)
                        {
                            outboundGraphics.CompositingQuality = CompositingQuality.HighSpeed;
                            outboundGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                            outboundGraphics.PixelOffsetMode = PixelOffsetMode.HighSpeed;
                        }
                    }

                    // need to redimension the image
                    outboundGraphics.DrawImage(bitmap, new Rectangle(0, 0, outboundBitmap.Width, outboundBitmap.Height), new Rectangle(0, 0, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
                    destBitmap = outboundBitmap;
                }
                else
                {
                    destBitmap = bitmap;
                }

                foreach (IDeviceTransceiver device in devicesCopy)
                {
                    try
                    {
                        bool hasFrame = false;

                        // Sets the static threshold before each device's encode, so a halving
                        // after one device's empty encode already applies to the devices after it
                        // in the same frame.
                        QuadtreeBlock.pixelComponentDifferenceThreshold = threshold;

                        // Devices that are not ready are skipped here; the readiness check
                        // above only decides whether any device gets a frame.
                        DeviceVideoState state = deviceVideoState[device];
                        if (!state.IsReadyForFrame())
                        {
                            continue;
                        }


                        // A device's state starts at Medium while the shared level starts at
                        // Automatic, so with default settings the first ready frame also sends a
                        // VideoQualityDeviceMessage carrying the enum value as a byte; after that,
                        // the message is sent only when the shared level differs again.
                        if (state.remoteVideoQualityLevel != remoteVideoQuality)
                        {
                            // send the quality level to the peripheral
                            device.SendMessage(new VideoQualityDeviceMessage() { QualityLevel = (byte)remoteVideoQuality });
                            state.remoteVideoQualityLevel = remoteVideoQuality;
                        }

                        // Static switch on the decoder class, set on every pass: color
                        // quantization is on exactly when the shared level is Low.
                        QuadtreeRawDecoder.UseColorQuantizer = (remoteVideoQuality == RemoteVideoQualityLevel.Low);
                        // The last argument is true when the device has no view box or its box has
                        // the full frame width and height, for example a 0,0,1024,768 box.
                        EncodedFrame movieFrame = state.transcoder.EncodeImage(destBitmap, state.ViewBox, state.ViewBox.Equals(Rectangle.Empty) || (state.ViewBox.Width == destBitmap.Width && state.ViewBox.Height == destBitmap.Height));
                        hasFrame = movieFrame.HasData;


                        if (hasFrame)
                        {
                            // Reset the threshold to it's default value
                            threshold = QuadtreeBlock.defaultPixelComponentDifferenceThreshold;

                            // frameNumber advances only when the encode produced data, so empty
                            // encodes do not count against the ack window.
                            Interlocked.Increment(ref state.frameNumber);

                            frameMessage.FrameNumber = (uint)state.frameNumber;

                            // Compress the payload using LZF
                            // need a larger buffer, because LZF can grow the size of the buffer under very rare circumstances
                            if (compressedPayload == null || compressedPayload.Length < movieFrame.BufferLength * 4)
                            {
                                // The buffer is only ever grown: a 30,000-byte encoded frame needs
                                // 120,000 bytes, and a later 10,000-byte frame reuses that same
                                // buffer.
                                compressedPayload = new byte[movieFrame.BufferLength * 4];
                            }

                            int numCompressedBytes = 0;
                            // The returned count, not the buffer length, becomes the message's
                            // BufferLength and is added to the bandwidth total.
                            numCompressedBytes = lzf.Compress(movieFrame.Buffer, movieFrame.BufferLength, compressedPayload, compressedPayload.Length);

                            frameMessage.FrameWidth = (ushort)destBitmap.Width;
                            frameMessage.FrameHeight = (ushort)destBitmap.Height;
                            frameMessage.Buffer = compressedPayload;
                            frameMessage.BufferLength = numCompressedBytes;
                            frameMessage.UncompressedBufferLength = movieFrame.BufferLength;

                            // Changed-region bounds from the encoder, narrowed to ushort for the
                            // message.
                            frameMessage.MinX = (ushort)movieFrame.MinX;
                            frameMessage.MinY = (ushort)movieFrame.MinY;
                            frameMessage.MaxX = (ushort)movieFrame.MaxX;
                            frameMessage.MaxY = (ushort)movieFrame.MaxY;

                            numBytesSentSinceBandwidthMeasured += (uint)numCompressedBytes;

                            // A false return removes the device; a thrown exception is instead
                            // logged by the catch below, and the device stays registered.
                            if (!device.SendMessage(frameMessage))
                            {
                                log.Debug("Removing device due to failure to send");
                                RemoveDevice(device);
                            }
                        }
                        else
                        {
                            // Oops decrease the threshold so the next time more data will be sent in hopes that we can
                            // eventually make a diff frame
                            threshold = threshold/2;

                            // Example: starting from a threshold of 20, successive empty encodes
                            // give 10, then 5, then 2, which is raised to 3; it stays at 3 until
                            // an encode has data.
                            if (threshold <= 3)
                            {
                                threshold = 3;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Warn("Failed to send frame to device", ex);
                    }
                }

                // Counted once per frame that reached the send loop, not once per device.
                numFramesSentSinceBandwidthMeasured++;
            }

            // Runs on every call, even when nothing was sent, and reports once at least 10,000 ms
            // of Environment.TickCount have passed since the last report.
            int ticks = Environment.TickCount - previousBandwidthMeasuredTicks;
            if (ticks >= 10000)
            {
                float seconds = ticks / 1000.0f;
                // Example: 2,500,000 bytes over 10,000 ticks is 10 seconds, giving 250,000 bytes
                // per second; 95 frames in the same window gives 9.5 frames per second.
                int bytesPerSecond = (int)Math.Ceiling(numBytesSentSinceBandwidthMeasured / seconds);
                float framesPerSecond = numFramesSentSinceBandwidthMeasured / seconds;

                log.Debug(String.Format(
                    "Sending video at average of {0:n0} bytes / second and {1:n1} frames / second",
                    bytesPerSecond,
                    framesPerSecond));

                numBytesSentSinceBandwidthMeasured = 0;
                numFramesSentSinceBandwidthMeasured = 0;
                previousBandwidthMeasuredTicks = Environment.TickCount;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Records the time the presenter moved the mouse
        /// </summary>
        /// <param name="activityMsg"></param>
        private void HandleMouseActivityMessage(MouseActivityMessage activityMsg)
        {
            // Stores the message's time as given; IsPresenterUsingMouse compares it against the
            // local clock.
            lastPointerInputTime = activityMsg.ActivityTime;
        }

        /// <summary>
        /// Registers and unregisters the video feed based on the message
        /// </summary>
        /// <param name="controlMsg"></param>
        private void HandleControlMessage(ControlVideoFeedDeviceMessage controlMsg)
        {
            log.Debug("Handling control video feed message");

            // Devices are matched by DeviceId among registered devices; a message from an unknown
            // id is logged and dropped.
            IDeviceTransceiver device = devices.FirstOrDefault(d => d.DeviceId == controlMsg.DeviceId);

            if (device == null)
            {
                log.Warn("Received ControlVideoFeedDeviceMessage from a device that is not registered.  DeviceId ["+controlMsg.DeviceId +"]");
                return;
            }

            // Records this device's choice before deciding; a close message unregisters
            // SendFrameData only when no remaining state still has viewsFeed set, so one viewer
            // closing does not cut off the others.
            deviceVideoState[device].viewsFeed = controlMsg.OpenFeed;

            if (controlMsg.OpenFeed)
            {
                log.Debug("Opening video feed");
                // Called on every open message, including repeated opens from the same device.
                ApplicationContainer.Instance.ResolveConcrete<IVideoFeed>().RegisterFrameHandler(SendFrameData);
            }
            else if (!deviceVideoState.Values.Any(s => s.viewsFeed))
            {
                log.Debug("Closing video feed");
                ApplicationContainer.Instance.ResolveConcrete<IVideoFeed>().UnregisterFrameHandler(SendFrameData);
            }
        }

        /// <summary>
        /// Stores the device's acked frame number, which IsReadyForFrame compares with frameNumber
        /// to release the next frame.
        /// </summary>
        private void HandleAckMessage(VideoFrameAckDeviceMessage ackMsg)
        {
            IDeviceTransceiver device = devices.FirstOrDefault(d => d.DeviceId == ackMsg.DeviceId);

            if(device == null)
            {
                log.Warn("Received VideoFrameAckDeviceMessage from a device that is not registered.  DeviceId [" + ackMsg.DeviceId + "]");
                return;
            }

            // Second guard after the device lookup; RegisterDevice and RemoveDevice change the
            // list and the dictionary together.
            DeviceVideoState state = null;
            deviceVideoState.TryGetValue(device, out state);

            if (state == null)
            {
                log.Warn("Received ack from device that isn't connected");
                return;
            }

            // Stores the value as received, without checking that it is higher than the previous
            // ack.
            state.lastAckedFrame = ackMsg.FrameNumber;
        }

        private void HandleViewBoxMessage(VideoFeedChangeViewBoxDeviceMessage viewBoxMsg)
        {
            foreach (var kvp in deviceVideoState)
            {
                // Only the first matching device is updated. The message values are scaled by 1024
                // and 768 as fractions of the outbound frame: X 0.5, Y 0.25, Width 0.5, Height 0.5
                // give a box at 512,192 sized 512x384, and the casts truncate toward zero.
                if (kvp.Key.DeviceId == viewBoxMsg.DeviceId)
                {
                    // Update the view box for this device
                    kvp.Value.ViewBox = new Rectangle(
                        (int)(viewBoxMsg.X * 1024f),
                        (int)(viewBoxMsg.Y * 768f),
                        (int)(viewBoxMsg.Width * 1024f),
                        (int)(viewBoxMsg.Height * 768f));
                    break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Counters cleared by the periodic report in SendFrameData.
        /// </summary>
        private uint numBytesSentSinceBandwidthMeasured = 0;
        private uint numFramesSentSinceBandwidthMeasured = 0;
        private int previousBandwidthMeasuredTicks = 0;

        /// <summary>
        /// Scaling target and its Graphics, created on the first frame that needs scaling and kept
        /// for the life of the controller.
        /// </summary>
        Bitmap outboundBitmap = null;
        Graphics outboundGraphics = null;
        IColorQuantizer colorQuantizer = null;
        LZF lzf = new LZF();

        /// <summary>
        /// Grow-only LZF output buffer shared by all devices; frameMessage.Buffer references it
        /// directly.
        /// </summary>
        byte[] compressedPayload = null;
    }
}
