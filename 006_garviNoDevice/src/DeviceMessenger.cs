/*
 * Runs one TCP link to a peer, plus a shared multicast listener for host advertisements. Every
 * frame has a one-byte message id, then the payload length as four little-endian bytes, then the
 * payload. Id 0xff marks a heartbeat with no body, and id 0 is read but dropped. A connect method
 * or ConnectClient hands the socket to a read thread, which reassembles frames, rebuilds messages
 * from the static catalogue by id and routes them; after a connect method, the
 * ConnectedDeviceMessage reply sets IsConnected. Sends and heartbeats share one lock so their
 * bytes never interleave, and Disconnect closes the socket to stop the read thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Device.DeviceMessages;

namespace garviNo.Device {
    public class DeviceMessenger : IDeviceTransceiver {
        /// <summary>
        /// Serves both as the socket receive buffer size and as the largest chunk ReadPayload asks
        /// ReadExactly for in one call.
        /// </summary>
        private const int receiveBufferSize = 1024 * 1024 * 3/4; // 768 KB
        /// <summary>
        /// Sets the heartbeat send interval and also the receive timeout, so each silent receive
        /// lasts about this long and counts as one missed heartbeat.
        /// </summary>
        private const int SendHeartbeatPeriodMillis = 5000;
        /// <summary>
        /// ReadExactly receives into this array and grows it to the largest request seen.
        /// ReadPayload copies chunks out of it afterwards, so it must still hold the last read's
        /// bytes.
        /// </summary>
        private byte[] exactReceiveScratchBuffer = new byte[1024]; // 1KB

        private int inboundBufferTotalSize;
        /// <summary>
        /// Only ever grows (see GrowInboundBufferTotalSize); StartReadThread sizes it to 1.5 MB.
        /// </summary>
        private byte[] inboundBufferTotal;

        /// <summary>
        /// Holds one prototype instance per message id. The static constructor fills it once and
        /// every messenger shares it; ProcessPendingInput creates a fresh instance of the
        /// prototype's type for each frame.
        /// </summary>
        private static Dictionary<byte, IDeviceMessage> messages = new Dictionary<byte, IDeviceMessage>();
        private Thread readThread;

        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DeviceMessenger));

        private static Socket advertisementsSocket;
        private Socket socket;
        private IPEndPoint hostEndpoint;
        private string hostname;

        /// <summary>
        /// Cleared by StopReadThread or by a read error to end the read loop; it is volatile so the
        /// read thread sees the change.
        /// </summary>
        private volatile bool isReading;
        /// <summary>
        /// Set by HandleConnectedMessage from the host's reply, or directly by ConnectClient;
        /// SendMessage won't send while it is false.
        /// </summary>
        private bool isConnected;
        /// <summary>
        /// Only ConnectClient assigns this, and it is stamped on every message this messenger
        /// receives, so it stays zero on a messenger that connected out to a host.
        /// </summary>
        private uint deviceId;
        /// <summary>
        /// True only while Disconnect runs, so errors caused by its own close don't raise
        /// OnCommunicationError.
        /// </summary>
        private bool isDisconnecting;
        /// <summary>
        /// Payload buffer reused across frames, grown by ReadPayload and never shrunk. It can be
        /// longer than the current payload and hold bytes left over from larger earlier frames.
        /// </summary>
        private byte[] inboundPayload = new byte[1024];

        public delegate void CommunicationErrorHandler(DeviceMessenger messenger, string errorMessage);
        public delegate void IncompatibleVersionHandler();
        public delegate void TeacherAlreadyConnectedHandler();

        public static event Action<string, IList<string>> OnHostDiscovered;
        public event CommunicationErrorHandler OnCommunicationError;
        public event IncompatibleVersionHandler OnIncompatibleDeviceVersionReceived;
        public event TeacherAlreadyConnectedHandler OnTeacherAlreadyConnectedReceived;
        public static Action<IMessage> ReceivedMessageHandler;

        public const string multicastIgmpGroupAddress = "239.255.107.13";
        public const byte BroadcastVersion = 1;

        /// <summary>
        /// Five 0xff bytes: the peer's read loop sees message id 0xff, treats the frame as a header
        /// only and ignores the length bytes.
        /// </summary>
        private static byte[] heartbeatPayload = new byte[] { 255, 255, 255, 255, 255 };

        /// <summary>
        /// Starts at zero, so the first ReadExactly pass normally sends a heartbeat at once.
        /// </summary>
        private int previousHeartbeatSendTicks;

        public DeviceMessenger() {
            // Three silent receive timeouts of 5 s each, about 15 s in all, end a connection;
            // ConnectClient raises this to 24.
            AllowedMissedHeartbeats = 3;
        }

        static DeviceMessenger() {
            ShouldHandleAdvertisements = true;

            // The catalogue of messages a peer may send, by message id.
            Type[] types;
            try {
                types = typeof(DeviceMessenger).Assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex) {
                // Some types failed to load; the ones that did load are kept, so every loadable
                // message still enters the catalogue.
                types = ex.Types.Where(t => t != null).ToArray();
            }
            // Only concrete message types with a parameterless constructor qualify, because each
            // one is created once here and again for every received frame. A later type with the
            // same id replaces an earlier one.
            foreach (var type in types.Where(t => typeof(IDeviceMessage).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)) {
                try {
                    var message = (IDeviceMessage)Activator.CreateInstance(type);
                    // The prototype's own MessageId is the key: a ButtonClickDeviceMessage lands
                    // under the byte value of DeviceMessageId.ButtonClick.
                    messages[(byte)message.MessageId] = message;
                }
                catch (Exception ex) {
                    log.Warn("Device message " + type + " left out of the catalogue", ex);
                }
            }

            // Report items travel as their data contracts, whose members carry no order: tags come from the names.
            ProtoBuf.Meta.RuntimeTypeModel.Default.InferTagFromNameDefault = true;
            MobileEntityContracts.Register(ProtoBuf.Meta.RuntimeTypeModel.Default);
            // These are only defaults. A client may replace either delegate later, and BuildPacket
            // and ProcessPendingInput always call through them.
            SerializeMessage = WriteMessage;
            DeserializeMessage = ReadMessage;
        }

        /// <summary>
        /// Default serialization: protobuf for messages marked IProtoBufSerialization, the message's
        /// own WritePacket for the others.
        /// </summary>
        private static byte[] WriteMessage(IDeviceMessage message) {
            using (var ms = new MemoryStream()) {
                if (message is IProtoBufSerialization) {
                    ProtoBuf.Serializer.NonGeneric.Serialize(ms, message);
                }
                else {
                    // This branch returns from inside the writer's using block, taking the bytes
                    // before the writer is disposed; the protobuf branch falls through to the
                    // final ToArray.
                    using (var writer = new BinaryWriter(ms)) {
                        message.WritePacket(writer);
                        writer.Flush();
                        return ms.ToArray();
                    }
                }
                return ms.ToArray();
            }
        }

        private static IDeviceMessage ReadMessage(MemoryStream ms, Type type, int length) {
            // Reads exactly length bytes from the stream's current position, so stale bytes after
            // the payload in the reused buffer are not consumed.
            return (IDeviceMessage)ProtoBuf.Meta.RuntimeTypeModel.Default.Deserialize(ms, null, type, length);
        }

        /// <summary>
        /// Number of consecutive empty receives ReadExactly tolerates. Zero or a negative value
        /// never equals the counter, so with those values silence never ends the link.
        /// </summary>
        public int AllowedMissedHeartbeats {
            get; set;
        }

        /// <summary>
        /// Touching this runs the static constructor, so the catalogue and the serializer delegates
        /// exist before the first connection.
        /// </summary>
        public static void Initialize() {
            // Just to force static constructor
            log.Debug("Static Initializer called.");
        }

        /// <summary>
        /// Only the advertisement thread reads this, polling every 2 s while it is false. A receive
        /// that is already blocking still completes, so one more datagram is handled after the flag
        /// is cleared.
        /// </summary>
        public static bool ShouldHandleAdvertisements {
            get;
            set;
        }

        public static void HandleAdvertisements() {
            // Each call starts a new background listener that binds UDP port 31009 on all
            // interfaces and joins the multicast group; the thread never exits on its own.
            var thread = new Thread(() => {
                #region Advertisement handler thread function goes here
                using (advertisementsSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)) {
                    var endpoint = new IPEndPoint(IPAddress.Any, 31009);

                    advertisementsSocket.Bind(endpoint);
                    // Include igmp messages in our multicast messages
                    var multAddr = IPAddress.Parse(multicastIgmpGroupAddress);

                    // Join the multicast group
                    advertisementsSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(multAddr, IPAddress.Any));

                    // Allow our packets to propogate ...
                    advertisementsSocket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 2);
                    log.Debug("Listening on multicast group 239.255.107.13 for ad replies");

                    while (true) {
                        // Sleep until we are told to handle incoming ads
                        while (!ShouldHandleAdvertisements) {
                            Thread.Sleep(2000);
                        }

                        try {
                            List<string> names = null;
                            string macAddress = null;
                            var buffer = new byte[1024];
                            // Blocks until a datagram arrives.
                            var recSize = advertisementsSocket.Receive(buffer);

                            // Datagrams of 31 bytes or fewer are ignored; for longer ones, two
                            // leading bytes are skipped before the advertisement body is parsed.
                            if (recSize > 31) {
                                SteamPunkAdvertisementDeviceMessage message = null;
                                using (var ms = new MemoryStream(buffer)) {
                                    using (var reader = new BinaryReader(ms)) {
                                        reader.ReadByte();
                                        reader.ReadByte();
                                        
                                        message = new SteamPunkAdvertisementDeviceMessage();

                                        message.ReadPacket(reader);
                                    }
                                }
                                // Only valid advertisements with MessageVersion "3" are shared.
                                // HostName packs several names separated by '|' with empty parts
                                // dropped, so "a|b||c" gives a, b and c. Name is passed on as the
                                // MAC address.
                                if (message.IsValid && message.MessageVersion == "3") {
                                    var hostnames = message.HostName.Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
                                    names = new List<string>(hostnames);
                                    macAddress = message.Name;

                                    // Share via event
                                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(message);
                                    // The event fires only with a non-null Name and at least one
                                    // host name, and only after the router has already seen the
                                    // message.
                                    if (OnHostDiscovered != null && macAddress != null && names.Count > 0) {
                                        OnHostDiscovered(macAddress, names);
                                    }
                                }
                            }
                        }
                        catch (Exception ex) {
                            // A bad datagram or receive error is logged, and the loop goes on to
                            // the next datagram.
                            log.Warn("Error handling advertisements: " + ex);
                        }
                    }
                }
                #endregion
            }) {
                IsBackground = true,
                Name = "Handle Advertisements"
            };

            thread.Start();
        }

        /// <summary>
        /// Lazily walks every interface each time it is enumerated, yielding non-loopback,
        /// DNS-eligible IPv4 addresses as dotted strings.
        /// </summary>
        public static IEnumerable<string> LocalIps {
            get {
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

                foreach (var adapter in adapters) {
                    IPInterfaceProperties adapterProperties = adapter.GetIPProperties();

                    foreach (var uniAddress in adapterProperties.UnicastAddresses) {
                        if (!IPAddress.IsLoopback(uniAddress.Address) &&
                            uniAddress.Address.AddressFamily != AddressFamily.InterNetworkV6 &&
                            uniAddress.IsDnsEligible) {

                            yield return uniAddress.Address.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves this machine's address through a fallback chain: the host name, then the host
        /// name plus .local, then a host entry for that .local name, then localhost, and finally
        /// the loopback address.
        /// </summary>
        public static IPAddress LocalAddress {
            get {
                IPAddress[] addresses = null;

                try {
                    addresses = Dns.GetHostAddresses(Dns.GetHostName());
                }
                catch (SocketException ex) {
                }

                // Reached only when the plain host-name lookup threw; if the .local lookup
                // succeeds, the code continues to the IPv4 filter below.
                if (addresses == null) {
                    try {
                        string bonjourHostname = Dns.GetHostName() + ".local";
                        addresses = Dns.GetHostAddresses(bonjourHostname);
                    }
                    catch (SocketException ex) {
                        var name = Dns.GetHostName() + ".local";
                        IPHostEntry iphe = null;

                        try {
                            iphe = Dns.GetHostEntry(name);
                        }
                        catch (Exception e) {
                        }

                        if (iphe == null) {
                            name = "localhost";

                            try {
                                iphe = Dns.GetHostEntry(name);
                            }
                            catch (Exception e) {
                            }

                            if (iphe != null) {
                                // These fallback branches return the first listed address as it
                                // is, which may be IPv6 or loopback, unlike the filtered path
                                // below.
                                return iphe.AddressList[0];
                            }
                            else {
                                return IPAddress.Loopback;
                            }
                        }
                        else {
                            return iphe.AddressList[0];
                        }
                    }
                }

                foreach (var address in addresses) {
                    if (address.AddressFamily == AddressFamily.InterNetwork &&
                        !IPAddress.IsLoopback(address)) {
                        // Return the first IPv4 address that is not the loopback
                        return address;
                    }
                }

                return IPAddress.Loopback; // Default to this
            }
        }

        public bool CanShowPrompts {
            get { return true; }
        }

        public uint DeviceId {
            get { return deviceId; }
        }

        public string Hostname {
            get { return hostname;  }
            // The value must be an IP literal, since IPAddress.Parse throws on a DNS name. The
            // endpoint always uses port 65007, and setting HostEndpoint directly leaves this
            // hostname unchanged.
            set { 
                hostname = value;
                this.hostEndpoint = new IPEndPoint(IPAddress.Parse(hostname), 65007);
            }
        }

        public IPEndPoint HostEndpoint {
            get { return hostEndpoint; }
            set { hostEndpoint = value; }
        }

        public bool SRSReceiverDetected {
            get;
            private set;
        }

        public bool MinSystemRequirementsMet {
            get;
            private set;
        }

        public bool SessionActive {
            get;
            private set;
        }



        /// <summary>
        /// Opens a teacher connection: sends a fixed 256-byte login packet, starts the read thread
        /// and waits up to 10 s for HandleConnectedMessage to set IsConnected. It returns normally
        /// even if that wait runs out, so callers must check IsConnected. Connect and send failures
        /// are rethrown.
        /// </summary>
        public void ConnectTeacherToHost(string password, byte clientVersionMajor, byte clientVersionMinor) {
            // The 249-byte cap leaves room in 256 bytes for 4 marker bytes and 2 version bytes,
            // with at least one zero byte after the password.
            if (string.IsNullOrEmpty(password) || Encoding.UTF8.GetByteCount(password) > 249) {
                throw new ArgumentException("Password cannot be blank, null, or longer than 249 bytes when UTF-8 encoded");
            }

            // Any earlier socket and read thread are torn down first. Disconnect also removes the
            // reply handler that the next line adds again, so the handler is registered only once.
            Disconnect();

            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<ConnectedDeviceMessage>(HandleConnectedMessage);

            var packet = new List<byte>(256);

            packet.Add((byte)'L');
            packet.Add((byte)'W');
            packet.Add((byte)'V');
            packet.Add((byte)'T');
            packet.Add(clientVersionMajor);
            packet.Add(clientVersionMinor);
            // Example: a 3-byte password makes 9 bytes, padded with 247 zeros to 256.
            packet.AddRange(Encoding.UTF8.GetBytes(password));

            while (packet.Count < 256) {
                packet.Add(0);
            }

            var packetData = packet.ToArray();

            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
            socket.SendTimeout = 10000; // 10 seconds - temporary to help allow connection result timeout to get hit
            socket.ReceiveBufferSize = receiveBufferSize;
            socket.NoDelay = true;
            bool failed = false;

            Thread connectWaitThread = null;
            
            try {
                var connected = false;

                // Watchdog: if Connect hasn't finished within 9 s, closing the socket makes the
                // blocked Connect throw, which lands in the catch below.
                connectWaitThread = new Thread(() => {
                    var s = Environment.TickCount;

                    while (!connected && !failed) {
                        Thread.Sleep(10);  //keep from thrashing the CPU when the socket fails to connect.

                        if (Environment.TickCount - s > 9000) {
                            try {
                                socket.Close();
                            }
                            catch (Exception) {
                                // ignore
                            }

                            break;
                        }
                    }
                }) {
                    Name = "Connect Wait"
                };

                connectWaitThread.Start();

                socket.Connect(hostEndpoint);

                connected = true;
            }
            catch (Exception) {
                // Stops the watchdog loop; the join waits at most 1 s for it before the exception
                // is rethrown.
                failed = true;

                if (connectWaitThread != null) {
                    connectWaitThread.Join(1000);
                }

                socket = null;

                throw;
            }

            try {
                // From here on, each receive waits at most one heartbeat period, and ReadExactly
                // counts such a wait as a missed heartbeat.
                socket.ReceiveTimeout = SendHeartbeatPeriodMillis;
                socket.Send(packetData, SocketFlags.None);

                StartReadThread();

                var x = Environment.TickCount;

                // isConnected is set on the read thread by HandleConnectedMessage; this polls
                // every 100 ms for up to 10 s.
                while (!isConnected && Environment.TickCount < x + 10000) {
                    Thread.Sleep(100);
                }
            }
            catch (Exception) {
                try {
                    socket.Close();
                }
                catch (Exception) {
                    // intentionally ignored
                }

                socket = null;
                throw;
            }
        }

        /// <summary>
        /// Works like ConnectTeacherToHost but sends the caller's initial packet as it is and uses
        /// a 3 s connect watchdog. Errors from connecting or sending are not rethrown; the outcome
        /// goes to fnConnectResult instead.
        /// </summary>
        public void ConnectStudentToHost(byte[] initPacket, Action<bool, string> fnConnectResult) {
            Disconnect();

            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<ConnectedDeviceMessage>(HandleConnectedMessage);

            socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
            socket.SendTimeout = SendHeartbeatPeriodMillis;
            socket.ReceiveBufferSize = receiveBufferSize;
            socket.NoDelay = true;
            bool failed = false;
            
            Thread connectWaitThread = null;

            bool connected = false;
            string failReason = string.Empty;

            try {
                try {
                    connectWaitThread = new Thread(() => {
                        var s = Environment.TickCount;

                        while (!connected && !failed) {
                            Thread.Sleep(10);  //keep from thrashing the CPU when the socket fails to connect.

                            if (Environment.TickCount - s > 3000) {
                                try {
                                    socket.Close();
                                }
                                catch (Exception) {
                                    // ignore
                                }

                                break;
                            }
                        }
                    }) {
                        Name = "Connect Wait"
                    };

                    connectWaitThread.Start();

                    socket.Connect(hostEndpoint);

                    connected = true;
                }
                catch (Exception) {
                    failed = true;

                    if (connectWaitThread != null) {
                        connectWaitThread.Join(1000);
                    }

                    socket = null;

                    throw;
                }

                try {
                    socket.ReceiveTimeout = SendHeartbeatPeriodMillis;
                    socket.Send(initPacket, SocketFlags.None);

                    StartReadThread();

                    var x = Environment.TickCount;

                    while (!isConnected && Environment.TickCount < x + 10000) {
                        Thread.Sleep(100);
                    }
                }
                catch (Exception) {
                    try {
                        socket.Close();
                    }
                    catch (Exception) {
                        // intentionally ignored
                    }

                    socket = null;

                    throw;
                }
            }
            catch (Exception ex) {
                failReason = "Desktop not available." + ex.Message;
                log.Warn("Desktop not available." + ex.Message); 
            }
            finally {
                // Runs whether or not an error occurred. The flag reports only whether the TCP
                // connect succeeded, so it can be true together with a failure reason if the
                // initial send failed.
                fnConnectResult(connected, failReason);
            }

        }

        /// <summary>
        /// Adopts a socket that was already accepted, so there is no handshake and IsConnected is
        /// true at once. SendTimeout 0 lets sends block with no limit, and 24 allowed misses give
        /// the peer about 120 s of silence.
        /// </summary>
        public void ConnectClient(uint deviceId, Socket clientSocket) {
            this.deviceId = deviceId;
            log.Debug("Device ID: " + this.deviceId);
            socket = clientSocket;
            socket.SendTimeout = 0;
            socket.ReceiveTimeout = SendHeartbeatPeriodMillis;

            StartReadThread();

            AllowedMissedHeartbeats = 24;
            isConnected = true;
        }

        /// <summary>
        /// Shared by SendMessage and SendHeartbeat so a heartbeat's five bytes can't land inside a
        /// message's bytes.
        /// </summary>
        private object socketLock = new object();

        /// <summary>
        /// Frames the message outside the lock, then sends it whole. Returns false when not
        /// connected or on a send error; an error raises OnCommunicationError but doesn't
        /// disconnect.
        /// </summary>
        public virtual bool SendMessage(IDeviceMessage message) {
            var ret = false;

            if (socket != null && isConnected) {
                var packet = BuildPacket(message);

                lock (socketLock) {
                    try {
                        var c = this.socket.Send(packet);

                        // A send of zero bytes is treated as a broken link and handled like any
                        // other send error.
                        if (c == 0) {
                            throw new ApplicationException("Failed to send data over socket - disconnecting");
                        }

                        ret = true;
                    }
                    catch (Exception ex) {
                        log.Warn("Error sending message", ex);
                        HandleCommunicationError(ex);
                    }
                }
            }
            else {
                log.Warn("Attempt to send message without being connected! isConnected ["+ isConnected + "]");
            }

            return ret;
        }

        // Intent: A function for the library client to plug-in serialization
        public static Func<IDeviceMessage, byte[]> SerializeMessage { get; set; }

        // Intent: A function for the library client to plug-in deserialization
        public static Func<MemoryStream, Type, int, IDeviceMessage> DeserializeMessage { get; set; }

        /// <summary>
        /// Frame layout: the id byte, then the payload length as four little-endian bytes, then the
        /// payload. Example: a 300-byte payload gives the length bytes 0x2C, 0x01, 0x00, 0x00.
        /// </summary>
        public static byte[] BuildPacket(IDeviceMessage message) {
            byte[] packet = null;

            byte[] messageBytes = SerializeMessage(message);

            packet = new byte[messageBytes.Length + 5];
            Array.Copy(messageBytes, 0, packet, 5, messageBytes.Length);
            
            packet[0] = (byte) message.MessageId;
            packet[1] = (byte) (messageBytes.Length & 0xff);
            packet[2] = (byte) ((messageBytes.Length & 0xff00) >> 8);
            packet[3] = (byte)((messageBytes.Length & 0xff0000) >> 16);
            packet[4] = (byte)((messageBytes.Length & 0xff000000) >> 24);

            return packet;
        }

        public bool IsConnected {
            get { return isConnected; }
        }

        /// <summary>
        /// Can be called with no socket. It removes the reply handler, closes the socket so a
        /// blocked receive on the read thread fails, then stops that thread. Exceptions are
        /// swallowed, and both flags are always cleared.
        /// </summary>
        public void Disconnect() {
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<ConnectedDeviceMessage>(HandleConnectedMessage);

            // Set before closing so that errors the close provokes while Disconnect runs are not
            // reported.
            isDisconnecting = true;

            try {
                if (socket != null) {
                    log.Debug("Socket ID Called in DeviceMessenger.Disconnect: " + socket.Handle);
                    socket.Close();
                    StopReadThread();
                }
            }
            catch (Exception) {
                // Intentionally ignored
            }
            finally {
                isDisconnecting = false;
                isConnected = false;
            }
        }

        /// <summary>
        /// Only grows: a request at or below the current size does nothing. Growing copies the old
        /// contents into the new array, so existing bytes keep their positions.
        /// </summary>
        private void GrowInboundBufferTotalSize(int neededSize) {
            if (neededSize > inboundBufferTotalSize) {
                if (inboundBufferTotal == null) {
                    inboundBufferTotal = new byte[neededSize];
                    inboundBufferTotalSize = neededSize;
                }
                else {
                    byte[] scratch = new byte[inboundBufferTotalSize];
                    Array.Copy(inboundBufferTotal, scratch, inboundBufferTotalSize);

                    inboundBufferTotal = new byte[neededSize];
                    Array.Copy(scratch, inboundBufferTotal, inboundBufferTotalSize);

                    inboundBufferTotalSize = neededSize;
                }
            }
        }

        /// <summary>
        /// Reports the innermost exception's message, so for a wrapped socket error the event gets
        /// the socket failure rather than the wrapper's text.
        /// </summary>
        private void HandleCommunicationError(Exception ex) {
            if (!isDisconnecting && OnCommunicationError != null) {
                if (ex.GetBaseException() != null) {
                    OnCommunicationError(this, ex.GetBaseException().Message);
                }
                else {
                    OnCommunicationError(this, ex.Message);
                }
            }
        }

        /// <summary>
        /// Asks the loop to stop and waits 100 ms. If the thread is still blocked in a receive, it
        /// closes the socket to break it out and waits up to 1 s more. readThread is cleared either
        /// way, even if the thread is still running.
        /// </summary>
        private void StopReadThread() {
            isReading = false;

            if (readThread != null) {
                var stopped = readThread.Join(100);

                if (!stopped && socket != null) {
                    try {
                        socket.Close(); // Who cares if it has already been closed
                        socket = null;
                    }
                    catch (Exception) {
                        // Intentionally ignored - it should be closed - not our problem
                    }

                    try {
                        readThread.Join(1000);
                    }
                    catch (Exception) {
                        // Intentionally left blank to ignore
                    }
                }

                readThread = null;
            }
        }

        /// <summary>
        /// Each messenger runs only one read thread, so an existing one is stopped first. The
        /// thread runs until isReading is cleared or a read fails; any failure stops reading and
        /// raises OnCommunicationError.
        /// </summary>
        private void StartReadThread() {
            if (readThread != null) {
                StopReadThread();
            }

            isReading = true;
            GrowInboundBufferTotalSize(1024 * 1024 * 3/2); // 1.5 MB

            readThread = new Thread(() => {
                try {
                    byte[] readHeader = new byte[5];

                    while (isReading) {
                        try {
                            ReadExactly(readHeader, readHeader.Length);
                            var messageId = readHeader[0];

                            // Id 0xff is a heartbeat: its four length bytes are ignored and no
                            // payload follows.
                            if (messageId < 0xff) {
                                // Little-endian length, mirroring BuildPacket. If the top byte is
                                // 0x80 or more, the int sum is negative and the cast gives a value
                                // above int.MaxValue, which the next check rejects.
                                UInt32 payloadLen = (UInt32)(readHeader[1] + (readHeader[2] << 8) + (readHeader[3] << 16) + (readHeader[4] << 24));

                                if (payloadLen > int.MaxValue) {
                                    throw new InvalidDataException("Payload length " + payloadLen + " exceeds the supported size");
                                }

                                // The payload lands in inboundPayload from offset 0.
                                // ProcessPendingInput gets the whole buffer, but only the first
                                // payloadLen bytes belong to this frame.
                                ReadPayload((int)payloadLen);

                                ProcessPendingInput(messageId, payloadLen, inboundPayload);
                            }
                        }
                        catch (Exception ex) {
                            // Any read or processing error ends this loop for good; only a new
                            // connect starts another thread.
                            isReading = false;

                            log.Warn("Reading stopped because of error: " + ex);
                            HandleCommunicationError(ex);
                        }
                    }

                    log.Debug("ReadThread has stopped");
                }
                catch (Exception ex) {
                    log.Warn("ReadThread Error", ex);
                    HandleCommunicationError(ex);
                }
            }) {
                IsBackground = true,
                Name = "DeviceMessenger Read Thread"
            };

            readThread.Start();
        }

        /// <summary>
        /// Reads length bytes into inboundPayload in chunks of at most receiveBufferSize. The
        /// buffer grows to at least double its size but never past length. Example: a
        /// 2,000,000-byte payload with a 1 KB buffer grows it to 786,432, then 1,572,864, then
        /// 2,000,000 across three chunks.
        /// </summary>
        private void ReadPayload(int length) {
            var offset = 0;

            while (offset < length) {
                var chunk = Math.Min(length - offset, receiveBufferSize);

                if (inboundPayload.Length < offset + chunk) {
                    var grown = new byte[(int)Math.Min(length, Math.Max((long)offset + chunk, (long)inboundPayload.Length * 2))];
                    Array.Copy(inboundPayload, grown, offset);
                    inboundPayload = grown;
                }

                // ReadExactly leaves the received bytes in exactReceiveScratchBuffer, growing it
                // to chunk if needed, which is why the copy reads from that field whichever buffer
                // was passed in.
                ReadExactly(this.exactReceiveScratchBuffer.Length >= chunk ? this.exactReceiveScratchBuffer : new byte[chunk], chunk);
                Array.Copy(this.exactReceiveScratchBuffer, 0, inboundPayload, offset, chunk);
                offset += chunk;
            }
        }

        private void ProcessPendingInput(byte messageId, UInt32 payloadLength, Byte[] payload) {
            using(MemoryStream ms = new MemoryStream(payload)) {
                using(BinaryReader reader = new BinaryReader(ms)) {
                    // Frames with id 0 are consumed by the read loop but produce no message.
                    if (messageId != 0) {
                        // A protobuf message whose members all hold their defaults (a report without rows) is empty.
                        if (payloadLength == 0 && !(messages.ContainsKey(messageId) && messages[messageId] is IProtoBufSerialization)) {
                            log.Error("Zero length payload received!");
                        }

                        IDeviceMessage receivedMessage = null;
                        if (messages.ContainsKey(messageId)) {
                            // A fresh instance for every frame, so routed messages never share the
                            // catalogue prototype.
                            receivedMessage = (IDeviceMessage)Activator.CreateInstance(messages[messageId].GetType());
                        }
                        else {
                            log.Warn("messageId [" + messageId + "] not found.  If this is in a Mobile app, the message type probably needs to be initialized in static constructor of DeviceMessenger");
                        }

                        if (receivedMessage != null) {
                            if (typeof(IProtoBufSerialization).IsAssignableFrom(receivedMessage.GetType())) {
                                try {
                                    // If deserialization fails, the fresh instance with no data
                                    // read into it stays in receivedMessage and is still stamped
                                    // and routed.
                                    receivedMessage = DeserializeMessage(ms, receivedMessage.GetType(), (int) payloadLength);
                                }
                                catch (Exception ex) {
                                    log.Error("Failed to deserialize", ex);
                                }
                            }
                            else {
                                // ReadPacket reads its own field layout from offset 0;
                                // payloadLength is not passed to it.
                                receivedMessage.ReadPacket(reader);
                            }

                            receivedMessage.DeviceId = deviceId;

                            try {
                                // When the static ReceivedMessageHandler is set, it takes every
                                // message instead of the router, including the
                                // ConnectedDeviceMessage that HandleConnectedMessage listens for
                                // on the router.
                                if (ReceivedMessageHandler != null) {
                                    ReceivedMessageHandler(receivedMessage);
                                }
                                else {
                                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(receivedMessage);
                                }
                            }
                            catch (Exception ex) {
                                // Routing errors are logged, so one failing handler doesn't stop
                                // the read loop.
                                log.Warn("Unable to route message", ex);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Sends the five-byte heartbeat under the send lock. Anything short of 5 bytes sent
        /// throws, which ends ReadExactly and so the read loop.
        /// </summary>
        private void SendHeartbeat(Socket socket) {
            int sentBytes = 0;

            lock (socketLock) {
                sentBytes = socket.Send(heartbeatPayload);
            }

            if (sentBytes != 5) {
                throw new ApplicationException("Failed to send heartbeat - disconnecting");
            }
            
            this.previousHeartbeatSendTicks = Environment.TickCount;
        }

        /// <summary>
        /// Fills buffer with exactly numBytes bytes and sends heartbeats while waiting. A receive
        /// timeout or a zero-byte receive counts as a missed heartbeat, and reaching
        /// AllowedMissedHeartbeats in a row throws. Example: with 3 allowed and a 5 s timeout,
        /// about 15 s of silence ends the link, and a closed peer whose receives return 0 at once
        /// fails after three quick rounds.
        /// </summary>
        public void ReadExactly(byte[] buffer, int numBytes) {
            if (this.exactReceiveScratchBuffer == null || this.exactReceiveScratchBuffer.Length < numBytes) {
                this.exactReceiveScratchBuffer = new byte[numBytes];
            }

            var bytesRead = 0;
            var bytesRemaining = numBytes;
            var missedHeartbeats = 0;

            while (bytesRemaining > 0) {
                var x = 0;

                while (x == 0) {
                    try {
                        x = this.socket.Receive(this.exactReceiveScratchBuffer, bytesRead, bytesRemaining, SocketFlags.None);
                    }
                    catch (SocketException ex) {
                        // Only these two codes count as receiving nothing; any other socket error
                        // ends the read.
                        if (ex.ErrorCode != 10060 && ex.ErrorCode != 10035) { // Didn't receive any data in 
                            throw;
                        }
                    }

                    // Checked after every receive attempt, so the read thread sends a heartbeat
                    // whenever 5 s have passed since the last one, even while data is flowing.
                    if (Math.Abs(Environment.TickCount - this.previousHeartbeatSendTicks) > SendHeartbeatPeriodMillis) {
                        SendHeartbeat(this.socket);
                    }

                    if (x == 0) {
                        if (++missedHeartbeats == AllowedMissedHeartbeats) {
                            throw new ApplicationException("Can't hear peer - disconnecting");
                        }
                    }
                    else {
                        missedHeartbeats = 0;
                    }
                }

                bytesRemaining -= x;
                bytesRead += x;
            }

            Array.Copy(this.exactReceiveScratchBuffer, 0, buffer, 0, numBytes);
        }

        /// <summary>
        /// A standalone blocking read with no heartbeats and no timeout of its own. A zero-byte
        /// receive throws at once, and each call allocates a new scratch array.
        /// </summary>
        public static void ReadFromSocket(Socket socket, byte[] buffer, int numBytes) {
            byte[] scratch = new byte[numBytes];
            var read = 0;
            var remaining = numBytes;

            while (remaining > 0) {
                var x = 0;

                x = socket.Receive(scratch, read, remaining, SocketFlags.None);

                if (x == 0) {
                    throw new ApplicationException("Failed to read from socket (0 length)");
                }

                remaining -= x;
                read += x;
            }

            Array.Copy(scratch, 0, buffer, 0, numBytes);
        }

        public bool HandleMessage(IDeviceTransceiver source, IDeviceMessage message) {
            // Nothing returned here as messages are sent to the app – and each app has its own handler for DeviceMessengers
            return (true);
        }

        /// <summary>
        /// Runs on the read thread via the router. Version incompatibility is checked before the
        /// teacher-already-connected case; either one closes the socket, so the read thread's next
        /// receive fails and raises OnCommunicationError. Otherwise the host's reply sets
        /// IsConnected, which ends the connect methods' wait loops.
        /// </summary>
        private void HandleConnectedMessage(ConnectedDeviceMessage connectedMsg) {
            log.Debug("Got ConnectedDeviceMessage");

            if (!connectedMsg.IsCompatibleVersion) {
                log.Warn("Received incompatible device version notification");
                if (OnIncompatibleDeviceVersionReceived != null) {
                    OnIncompatibleDeviceVersionReceived();
                }
                try {
                    socket.Close();
                    isConnected = false;
                }
                catch (Exception) {
                    // intentionally ignored
                }
            }
            else if (connectedMsg.TeacherAlreadyConnected) {
                log.Warn("Received notification that a Teacher app is already connected.");
                if (OnTeacherAlreadyConnectedReceived != null) {
                    OnTeacherAlreadyConnectedReceived();
                }
                try {
                    socket.Close();
                    isConnected = false;
                }
                catch (Exception) {
                    // intentionally ignored
                }
            }
            else {
                // The reply's own flag decides; a false value leaves the connect methods waiting
                // until their 10 s limit.
                isConnected = connectedMsg.IsConnected;

                SRSReceiverDetected = connectedMsg.SRSReceiverFound;
                MinSystemRequirementsMet = connectedMsg.MinSystemRequirementsMet;
                SessionActive = connectedMsg.SessionActive;
            }
        }
    }
}
