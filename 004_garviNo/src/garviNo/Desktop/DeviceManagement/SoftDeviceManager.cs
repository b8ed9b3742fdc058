/*
 * Accepts student tablets over TCP and keeps the list of those connected. Init wires the message
 * handlers, opens the listener and starts a background thread. That thread takes each new socket
 * and hands it to the thread pool, where JoinTablet reads the join packet, asks the student data
 * model to accept the student and answers the tablet. Accepted tablets are kept in devices, which
 * every access locks; a communication error removes a tablet and raises OnDeviceDisconnected.
 * Incoming tablet messages reach HandleReceivedMessage, which fills in the voter before routing.
 */
namespace garviNo.Desktop.DeviceManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using garviNo.Cornerstone.Configuration;
    using garviNo.Cornerstone.Messaging;
    using garviNo.Cornerstone.Utility;
    using garviNo.Desktop.StudentApplication;
    using garviNo.Device;
    using garviNo.Device.DeviceMessages;
    using PufferFish.Core.DataModel.Entities;
    using SteamPunkMessaging;

    /// <summary>
    /// The server student tablets join (the SoftMobiLearner port). A tablet connects and sends its
    /// fixed-size join packet; the student data model validates the student, the connection becomes
    /// the student's client and the tablet is told it is connected. Messages from a tablet go to the
    /// message router, votes marked with the student the connection belongs to; identity and rejoin
    /// confirmations go to the student data model.
    /// </summary>
    public class SoftDeviceManager : ISoftDeviceManager
    {
        /// <summary>
        /// Resolved when the class is first used, so the container must already hold ILogManager by
        /// then.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SoftDeviceManager));

        /// <summary>
        /// Connected tablets. Every read and write locks on this list, since joins, errors and vote
        /// lookups run on different threads.
        /// </summary>
        private readonly List<IDeviceTransceiver> devices = new List<IDeviceTransceiver>();
        private TcpListener listener;
        /// <summary>
        /// Last tablet ID handed out. It changes only through Interlocked.Increment, so concurrent
        /// joins get distinct IDs 1, 2, 3 and so on.
        /// </summary>
        private int lastDeviceId;

        public event Action<IDeviceTransceiver> OnDeviceDisconnected;

        public SoftDeviceManager()
        {
            // Connections are allowed from the start; when this is false, JoinTablet refuses every
            // tablet.
            AllowConnections = true;
        }

        public bool AllowConnections { get; set; }

        public string BroadcastName { get; set; }

        public bool SoftDevicesConnected
        {
            get { lock (devices) { return devices.Count > 0; } }
        }

        public void Init()
        {
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            // The handlers and the message hook are set up before the listener starts, so the
            // first tablet's messages already have somewhere to go.
            router.AddHandler<StudentConfirmedIdentityMessage>(m => StudentDataModel.StudentConfirmedIdentity(m.StudentDatabaseID));
            router.AddHandler<TeacherConfirmedStudentRejoinMessage>(m => StudentDataModel.TeacherConfirmedStudentRejoin(m.StudentDatabaseID));
            DeviceMessenger.ReceivedMessageHandler = HandleReceivedMessage;

            listener = new TcpListener(IPAddress.Any, (int)StarfishWellKnownPorts.SoftMobiLearnerServer);
            listener.Start();
            // A background thread, so it does not keep the process alive; it blocks in
            // AcceptSocket.
            new Thread(AcceptTablets) { IsBackground = true, Name = "SoftDeviceManager Accept" }.Start();
        }

        public void RegisterDevice(IDeviceTransceiver device)
        {
            lock (devices)
            {
                // There is no duplicate check, so adding the same device twice lists it twice.
                devices.Add(device);
            }
        }

        public void UnregisterDevice(IDeviceTransceiver device)
        {
            bool removed;
            lock (devices)
            {
                // The event is raised outside the lock and only when an entry was removed, so
                // repeated errors on a tablet listed once report its disconnection once.
                removed = devices.Remove(device);
            }
            if (removed && OnDeviceDisconnected != null)
            {
                OnDeviceDisconnected(device);
            }
        }

        private static IDesktopStudentDataModel StudentDataModel
        {
            // Resolved on every use, not cached.
            get { return ApplicationContainer.Instance.ResolveConcrete<IDesktopStudentDataModel>(); }
        }

        private void AcceptTablets()
        {
            try
            {
                while (true)
                {
                    // Each socket is joined on the thread pool, so a tablet that is slow to send
                    // its packet does not hold up the next accept. The loop ends only when
                    // AcceptSocket throws, for example once the listener is stopped, and from then
                    // on no tablet is accepted.
                    Socket socket = listener.AcceptSocket();
                    ThreadPool.QueueUserWorkItem(_ => JoinTablet(socket));
                }
            }
            catch (Exception ex)
            {
                log.Warn("Student tablets are no longer accepted", ex);
            }
        }

        private void JoinTablet(Socket socket)
        {
            try
            {
                // The join packet has the fixed size KMaxPacketSize and is read into a buffer of
                // exactly that length before it is parsed.
                byte[] packet = new byte[StudentEntity.KMaxPacketSize];
                DeviceMessenger.ReadFromSocket(socket, packet, packet.Length);
                StudentEntity student = StudentEntity.CreateInstanceFromPacket(packet);

                // A refusal, whether from AllowConnections or from the data model, shows up as a
                // Guid.Empty ID.
                Guid studentDatabaseID = AllowConnections ? StudentDataModel.ValidateStudent(student) : Guid.Empty;
                // Even a refused tablet gets a client and an ID, so it can be told IsConnected
                // false before it is disconnected; each refusal still uses up an ID.
                MobileStudentDataModelClient client = new MobileStudentDataModelClient(student);
                client.ConnectClient((uint)Interlocked.Increment(ref lastDeviceId), socket);
                client.SendMessage(new ConnectedDeviceMessage { IsConnected = studentDatabaseID != Guid.Empty });
                if (studentDatabaseID == Guid.Empty)
                {
                    log.Info("Student tablet refused: " + student.StudentId + student.StudentName);
                    client.Disconnect();
                    return;
                }

                // The accepted student gets its database ID before the data model completes the
                // connection; firstName and lastName come back through the ref arguments for the
                // log line.
                student.StudentDatabaseID = studentDatabaseID;
                string firstName = null;
                string lastName = null;
                StudentDataModel.FinalizeStudentConnectionWithDesktop(client, ref firstName, ref lastName);
                // The tablet is registered only after the error handler is attached, and the
                // connect-complete message is routed last, once the tablet is in devices.
                client.OnCommunicationError += (messenger, error) => UnregisterDevice(messenger);
                RegisterDevice(client);
                log.Info("Student tablet joined: " + firstName + " " + lastName);
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new SoftMobiLearnerDeviceConnectCompleteMessage { StudentDatabaseID = studentDatabaseID });
            }
            catch (Exception ex)
            {
                log.Warn("Student tablet join failed", ex);
                // Any failure while joining closes the socket, and the tablet is never registered.
                socket.Close();
            }
        }

        /// <summary>
        /// A tablet votes as itself: its vote carries no student, so the student of the connection
        /// it came in on is set before the vote is routed.
        /// </summary>
        private void HandleReceivedMessage(IMessage message)
        {
            SoftVoteMessage vote = message as SoftVoteMessage;
            // Votes that already carry a student pass through unchanged.
            if (vote != null && vote.StudentDatabaseID == Guid.Empty)
            {
                MobileStudentDataModelClient client;
                lock (devices)
                {
                    // The connection is found by the vote's DeviceId, which is the ID handed out
                    // in JoinTablet. With no match, for example for a tablet already unregistered,
                    // the vote is routed with an empty student.
                    client = devices.OfType<MobileStudentDataModelClient>().FirstOrDefault(d => d.DeviceId == vote.DeviceId);
                }
                if (client != null)
                {
                    vote.StudentDatabaseID = client.StudentData.StudentDatabaseID.Value;
                }
            }
            // Every message is routed, vote or not.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(message);
        }
    }
}
