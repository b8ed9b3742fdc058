/*
 * Connects the classroom app to vPad student clients through an AlraNia A2AHost relay session, and
 * serves resized question images from a local HTTP listener. Construction configures the host from
 * the relay URL and calls Connect, which starts the listener thread and opens a local or remote
 * session. Client messages arrive on host events, each is processed on its own thread, and is
 * turned into router messages or SessionController calls. Outgoing traffic is question, test and
 * session XML, HTML report pages and control messages. All of it passes through the Send and
 * Broadcast helpers, which drop anything until a client has spoken. _currentQdef must be set
 * before any question XML is built, because GetQuestionXmlLocal and GetQuestionXmlRemote read it
 * rather than taking a parameter.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using System.Web;
using System.Web.Util;
using System.IO.Compression;
using System.Net.NetworkInformation;
using System.Globalization;
using FlowDomainDTO;
using FlowDomain;
using garviNo.Cornerstone.Utility;
using garviNo.FlowUtils.Services;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow.Messages;
using System.Resources;
using System.Reflection;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Flow.Services
{
    public class VPadManager : ISrsManager
    {
        #region constants
        /// <summary>
        /// Port for the local image listener. GetLocalQuestionImg builds local image URLs with this
        /// same port, so the two always agree as long as both read this constant.
        /// </summary>
        private const int LocalHttpPort = 34101;
        private const bool enableFormerVPadComatibility = false;

        /// <summary>
        /// Base64 PNG data placed inline as a data: URL background for the student's own bars in
        /// the session report built by SendSessionResultsToVpadMessage.
        /// </summary>
        private const string StudentBarImage = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAATCAIAAADeafBOAAAACXBIWXMAAAsTAAALEwEAmpwYAAABNmlDQ1BQaG90b3Nob3AgSUNDIHByb2ZpbGUAAHjarY6xSsNQFEDPi6LiUCsEcXB4kygotupgxqQtRRCs1SHJ1qShSmkSXl7VfoSjWwcXd7/AyVFwUPwC/0Bx6uAQIYODCJ7p3MPlcsGo2HWnYZRhEGvVbjrS9Xw5+8QMUwDQCbPUbrUOAOIkjvjB5ysC4HnTrjsN/sZ8mCoNTIDtbpSFICpA/0KnGsQYMIN+qkHcAaY6addAPAClXu4vQCnI/Q0oKdfzQXwAZs/1fDDmADPIfQUwdXSpAWpJOlJnvVMtq5ZlSbubBJE8HmU6GmRyPw4TlSaqo6MukP8HwGK+2G46cq1qWXvr/DOu58vc3o8QgFh6LFpBOFTn3yqMnd/n4sZ4GQ5vYXpStN0ruNmAheuirVahvAX34y/Axk/96FpPYgAAACBjSFJNAAB6JQAAgIMAAPn/AACA6AAAUggAARVYAAA6lwAAF2/XWh+QAAAAXElEQVR4AQBMALP/AHi7/wL9/v8C/f7/Av3+/wL9/v8C/f7/Av3+AAL8/v8C/f7/Av3+/wL9/v8C/f7/Av3+/wL9/v8C/f7/Av3+/wL9/v8C/f7/Av3+/wEAAP///6g266uDK40AAAAASUVORK5CYII=";
        /// <summary>
        /// Base64 PNG background for the group-average bars in the session report. It is used next
        /// to StudentBarImage so the two series look different.
        /// </summary>
        private const string AverageBarImage = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAATCAIAAADeafBOAAAACXBIWXMAAAsTAAALEwEAmpwYAAABNmlDQ1BQaG90b3Nob3AgSUNDIHByb2ZpbGUAAHjarY6xSsNQFEDPi6LiUCsEcXB4kygotupgxqQtRRCs1SHJ1qShSmkSXl7VfoSjWwcXd7/AyVFwUPwC/0Bx6uAQIYODCJ7p3MPlcsGo2HWnYZRhEGvVbjrS9Xw5+8QMUwDQCbPUbrUOAOIkjvjB5ysC4HnTrjsN/sZ8mCoNTIDtbpSFICpA/0KnGsQYMIN+qkHcAaY6addAPAClXu4vQCnI/Q0oKdfzQXwAZs/1fDDmADPIfQUwdXSpAWpJOlJnvVMtq5ZlSbubBJE8HmU6GmRyPw4TlSaqo6MukP8HwGK+2G46cq1qWXvr/DOu58vc3o8QgFh6LFpBOFTn3yqMnd/n4sZ4GQ5vYXpStN0ruNmAheuirVahvAX34y/Axk/96FpPYgAAACBjSFJNAAB6JQAAgIMAAPn/AACA6AAAUggAARVYAAA6lwAAF2/XWh+QAAAAXElEQVR4AQBMALP/APTakgL//PkCAPz6AgD8+QL//PkCAPz5AgD8+gL//PkCAPz6AgD8+QL//PkCAPz6Av/8+QIA/PoCAPz5Av/8+QIA/PkCAPz6Av/8+QEAAP//mZcsvtZMeq4AAAAASUVORK5CYII=";
        /// <summary>
        /// Base64 PNG background for each question title row in the detailed per-question section
        /// of the session report.
        /// </summary>
        private const string QuestionHeaderImage = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAAWCAIAAACOpGH9AAAACXBIWXMAAAsTAAALEwEAmpwYAAABNmlDQ1BQaG90b3Nob3AgSUNDIHByb2ZpbGUAAHjarY6xSsNQFEDPi6LiUCsEcXB4kygotupgxqQtRRCs1SHJ1qShSmkSXl7VfoSjWwcXd7/AyVFwUPwC/0Bx6uAQIYODCJ7p3MPlcsGo2HWnYZRhEGvVbjrS9Xw5+8QMUwDQCbPUbrUOAOIkjvjB5ysC4HnTrjsN/sZ8mCoNTIDtbpSFICpA/0KnGsQYMIN+qkHcAaY6addAPAClXu4vQCnI/Q0oKdfzQXwAZs/1fDDmADPIfQUwdXSpAWpJOlJnvVMtq5ZlSbubBJE8HmU6GmRyPw4TlSaqo6MukP8HwGK+2G46cq1qWXvr/DOu58vc3o8QgFh6LFpBOFTn3yqMnd/n4sZ4GQ5vYXpStN0ruNmAheuirVahvAX34y/Axk/96FpPYgAAACBjSFJNAAB6JQAAgIMAAPn/AACA6AAAUggAARVYAAA6lwAAF2/XWh+QAAAAHklEQVR42mJ4+/Yt0////5n+/fsHp5HZhGgccoABAD1DQZJtAriEAAAAAElFTkSuQmCC";
        #endregion

        #region Attributes
        /// <summary>
        /// Id shown for the session. Connect sets it to a random number, and replaces it with the
        /// host's local session id when only a local connection succeeds. The remote name is "EPS"
        /// followed by this id.
        /// </summary>
        public string SessionId;
        /// <summary>
        /// True only when the last Connect reached the remote relay. GetQuestionXmlRemote uploads
        /// images only when this is true.
        /// </summary>
        private bool _remoteSession;
        /// <summary>
        /// Question definition that the XML builders read. Callers set it immediately before
        /// calling GetQuestionXmlLocal or GetQuestionXmlRemote, so whichever caller last assigned
        /// it decides which question is serialized.
        /// </summary>
        private FlowQuestionDefinition _currentQdef;
        private AlraNia.A2AHost a2aSession = null;        
        /// <summary>
        /// Stays false until the first client message of a type other than MASTER or PMASTER. Every
        /// Send and Broadcast helper returns silently while it is false, so nothing goes out before
        /// a client has spoken.
        /// </summary>
        public bool areVPadClientsConnected = false;
        /// <summary>
        /// The listener loop checks this only between accepted connections. A thread blocked in
        /// Accept does not see the change until the next client connects.
        /// </summary>
        private bool DoStopHTTPServer;
        private string _tmpImagePath = string.Empty;

        /// <summary>
        /// Localized strings from the FlowBase assembly. GetString without a culture argument uses
        /// the calling thread's CurrentUICulture, which is why the worker threads copy culture
        /// settings before they run.
        /// </summary>
        System.Resources.ResourceManager rm = new System.Resources.ResourceManager("garviNo.Flow.Locale.lstrings", System.Reflection.Assembly.Load("FlowBase"));
        #endregion

        /// <summary>
        /// Last network quality that was reported to the user. It starts at Low, so a first stats
        /// event that reports Low shows no notification.
        /// </summary>
        private AlraNia.A2ANetworkStats.level lastNetworkLevel = AlraNia.A2ANetworkStats.level.Low;

        /// <summary>
        /// Resolved once, when the type is first used, from the application container. The static
        /// EncodeForVpad also depends on it.
        /// </summary>
        private static garviNo.Cornerstone.Utility.ILog log = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SessionController));

        public bool isConnected { get; set; }
        /// <summary>
        /// Resolved when each instance is constructed. The constructor uses it right away to
        /// register the language handler.
        /// </summary>
        private IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

        /// <summary>
        /// The three Console lines print the assembly location, the working directory and the base
        /// directory, for diagnostics only. The handler is registered before the host exists.
        /// Connect runs last, so the relay settings and event handlers are already in place when
        /// the first events can fire.
        /// </summary>
        public VPadManager(string lenguage)
        {
            
            Console.WriteLine(System.Reflection.Assembly.GetExecutingAssembly().Location);
            Console.WriteLine(Directory.GetCurrentDirectory());
            Console.WriteLine(AppDomain.CurrentDomain.BaseDirectory);
            // Later language changes update _currentCulture. Message worker threads read that
            // field when they are created.
            messageRouter.AddHandler<garviNo.FlowUtils.messages.ChangeLanguageMessage>(HandleChangeLanguageMessage);

            _currentCulture = lenguage;

            // The relay URL is split into its parts. For example, a URL whose path is "/a/b/"
            // gives the scheme, host and port separately and a base of "a/b", because Trim removes
            // the slashes at both ends.
            a2aSession = new AlraNia.A2AHost("FREE_TEST", true);
            Uri relay = new Uri(FlowBaseConfig.Vpad_RelayUrl);
            a2aSession.remote._protocol = relay.Scheme;
            a2aSession.remote._server = relay.Host;
            a2aSession.remote._port = relay.Port;
            a2aSession.remote._base = relay.AbsolutePath.Trim('/');
            // The three host events feed the message dispatch, the greeting or password handshake,
            // and the network quality notifications.
            a2aSession.MessageReceived += new AlraNia.A2AHost.messageReceivedEventHandler(EventMessageArrived);
            a2aSession.UserEvent += new AlraNia.A2AHost.userEventEventHandler(EventUserEvent);
            a2aSession.NetworkStatsEvent += new AlraNia.A2AHost.NetworkStatsEventHandler(NetworkStatsEvent);
            isConnected = Connect();         
        }

        /// <summary>
        /// Sets the culture only on the thread that delivers the message. Other threads see the
        /// change only through _currentCulture, which EventMessageArrived and
        /// processResponseMessage read.
        /// </summary>
        private void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            _currentCulture = msg.lenguage;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(_currentCulture);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_currentCulture);      
        }


        /// <summary>
        /// Connects in a fixed order: start the image listener, pick a random session id, and
        /// connect as "master" under "EPS" plus that id. A remote connection takes precedence over
        /// a local one. The outcome is published to the router, and when a local connection exists
        /// the host is asked for the local user list. DetectDevicesProcess calls this again, and
        /// each call starts another listener thread on the same port.
        /// </summary>
        public bool Connect()
        { 
            startHTTPServer(LocalHttpPort);

            // Random().Next(0, 999999) gives a value from 0 to 999998 with no zero padding, so an
            // id can be shorter than six digits, for example "4821".
            SessionId = new Random().Next(0, 999999).ToString();
            AlraNia.A2AUserInfo uinfo = new AlraNia.A2AUserInfo();
            uinfo.userId = SessionId;
            uinfo.userCommonName = "Flow2";
            uinfo.userType = "master";
            isConnected = a2aSession.connect("EPS" + SessionId, uinfo);
            _remoteSession = false;
            var localsession = false;

            // Remote connectivity is checked first. When both are up, the random id stays as
            // SessionId, message polling starts, and localsession stays false.
            if (a2aSession.isRemoteConnected())
            {
                a2aSession.startCheckingMessages();
                isConnected = true;
                _remoteSession = true;
            }
            else if (a2aSession.isLocalConnected())
            {
                // With only a local link, the visible id becomes the host's local session id,
                // replacing the random one.
                SessionId = a2aSession.getLocalSessionId();
                isConnected = true;
                localsession = true;
            }

            // The local session id is stored in config whatever the connection outcome, so other
            // code can read it even when only the remote link is up.
            FlowBaseConfig.Vpad_CurrentLocalSessionId = a2aSession.getLocalSessionId();
            messageRouter.HandleMessage(new VpadSessionInfoMessage { vPadId = SessionId, localSession = localsession, remoteSession = _remoteSession });

            if (a2aSession.isLocalConnected())
            {
                a2aSession.requestLocalUserList();
            }
            
            return isConnected;
            
        }
        /// <summary>
        /// Stores the port in a field first, because the new thread takes no arguments and reads
        /// httpListenPort when it starts. The thread is a background thread, so it does not keep
        /// the process alive. Its UI culture is copied from the caller's CurrentCulture.
        /// </summary>
        private void startHTTPServer(int port)
        {
            httpListenPort = port;
            Thread httpThread;
            httpThread = new Thread(doStartHttpServer);
            httpThread.IsBackground = true;
            httpThread.Priority = ThreadPriority.Normal;
            httpThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            httpThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            httpThread.Start();
        }

        /// <summary>
        /// Returns the first IPv4 address that DNS lists for this machine's host name. It returns
        /// null when no network interface is available or when only non-IPv4 addresses are found.
        /// </summary>
        private IPAddress LocalIPAddress()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return null;
            }

            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());

            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip;
                }
            }

            return null;
        }

        private int httpListenPort;

        /// <summary>
        /// Listens on every interface at httpListenPort with a backlog of 20. Each accepted socket
        /// is handed to an HTTPServer rooted at temp_http_folder, which serves default.html by
        /// default, on its own background thread. The accept loop itself never waits on a
        /// connection to finish. Any exception, including a failed Bind when the port is already
        /// taken, ends this thread with no log entry.
        /// </summary>
        private void doStartHttpServer()
        {
            IPAddress ipAddr = IPAddress.Any;
            IPEndPoint localEndPoint = new IPEndPoint(ipAddr, httpListenPort);

            Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            AlraNia.LogMgr.log(this.GetType().ToString(), "**** ----> HTTP VPAD support server (" + FlowBaseConfig.temp_http_folder + ")listening on port: " + httpListenPort + "<----- *************");

            try
            {
                listener.Bind(localEndPoint);
                listener.Listen(20);
                String rootfolder = FlowBaseConfig.temp_http_folder;

                while (!DoStopHTTPServer)
                {
                    // Blocks until a client connects, so a change to DoStopHTTPServer takes effect
                    // only after one more connection arrives.
                    Socket handler = listener.Accept();
                    HTTPServer server = new HTTPServer(handler, rootfolder, "default.html");

                    Thread httpConThread = new Thread(server.HandleConnection);
                    httpConThread.IsBackground = true;
                    httpConThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                    httpConThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                    httpConThread.Priority = ThreadPriority.BelowNormal;
                    httpConThread.Start();
                }
            }
            catch (Exception)
            {
            }        
        }

        /// <summary>
        /// Greets each user who appears on the host. When a session password is configured and the
        /// device is not yet a participant in the current session, the device gets a PMASTER2
        /// message carrying the password and stops there. Otherwise it gets a MASTER message with
        /// the app configuration. Both go out through postMessage directly, so the
        /// areVPadClientsConnected gate does not apply to them.
        /// </summary>
        private void EventUserEvent(AlraNia.A2AUserInfo uinfo)
        {
            log.Debug("VPAD MANAGER USER EVENT --> " + uinfo.userCommonName + ": " + uinfo.userStatus);

            // The password step is skipped when either the flag is off or the password is empty. A
            // device already known to the session, for example after reconnecting, goes straight
            // to MASTER.
            if (FlowBaseConfig.Vpad_UsePassword && FlowBaseConfig.Vpad_SessionPassword != string.Empty)
            {
                // password
                if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetParticipantByDeviceId(uinfo.userId) == null)
                {

                    a2aSession.postMessage(uinfo.userId, "PMASTER2", "<pass>" + FlowBaseConfig.Vpad_SessionPassword + "</pass><app-id>flow2</app-id>");
                    return;
                }
            }
            a2aSession.postMessage(uinfo.userId, "MASTER", "<scfg><app-id>flow2</app-id><app-version>1.0</app-version><supports-answer-confirmation>true</supports-answer-confirmation></scfg>");
  
        }

        //XVPAD Messages are here        
        private void EventMessageArrived(AlraNia.A2AMessageInfo message)
        {
            // Each incoming message gets its own thread, so the host's event thread never waits
            // for handling. Messages can therefore be processed in a different order than they
            // arrived.
            Thread threadMessageProccess;
            threadMessageProccess = new Thread(() => ProcessEventMessageArrived(message));

            // new CultureInfo throws when _currentCulture is null or not a known culture name. The
            // empty catch then leaves the thread on its default culture, and processing still
            // starts.
            try
            {
                threadMessageProccess.CurrentCulture = new System.Globalization.CultureInfo(_currentCulture);
                threadMessageProccess.CurrentUICulture = new System.Globalization.CultureInfo(_currentCulture);
            }
            catch (Exception)
            {
            }

            threadMessageProccess.Start();
        }

        /// <summary>
        /// Routes a message on its worker thread. MASTER is accepted and ignored. JOIN, JOIN2,
        /// JOINTABLET, DISCONNECT, SHAPE, SHAPES and UNDOSHAPE must match exactly. The COMMENT,
        /// CANS, REFRESH, RAISEHAND and DOWNHAND branches only test whether the type contains that
        /// word, because their types carry ids after colons. The tests run in order, so a type that
        /// contains two of these words goes to the first matching branch.
        /// </summary>
        private void ProcessEventMessageArrived(AlraNia.A2AMessageInfo message)
        {
                        
            // Any message other than MASTER or PMASTER opens the send gate for the whole manager.
            // One client speaking is enough to enable broadcasts to all clients.
            if (!areVPadClientsConnected && message.messageType != "MASTER" && message.messageType != "PMASTER") 
            {
                areVPadClientsConnected = true;                
            }


            if (message.messageType == "MASTER")
            {
            }
            else if (message.messageType == "JOIN")
            {
                // Plain JOIN is answered with a localized warning through JOINERROR and never
                // creates a participant. Only JOIN2 and JOINTABLET add students.
                processJoinError(message);
            }
            else if (message.messageType == "JOIN2")
            {
                processJoinMessage(message);
            }
            else if (message.messageType == "JOINTABLET")
            {
                processJoiTabletMessage(message);
            }
            else if (message.messageType == "DISCONNECT")
            {
                processDisconnectMessage(message);
            }
            else if (message.messageType.Contains("COMMENT"))
            {
                processCommentMessage(message);
            }
            else if (message.messageType.Contains("CANS"))
            {
                processResponseMessage(message);
            }
            else if (message.messageType.Contains("REFRESH"))
            {
                processRefreshMessage(message);
            }
            else if (message.messageType.Contains("RAISEHAND"))
            {
                processRaiseHandMessage(message);
            }
            else if (message.messageType.Contains("DOWNHAND"))
            {
                processDOWNHANDHandMessage(message);
            }
            else if (message.messageType == "SHAPE")
            {
                processShapeMessage(message);
            }
            else if (message.messageType == "SHAPES")
            {
                processShapeMessage(message);
            }
            else if (message.messageType == "UNDOSHAPE")
            {
                processUndoShapeMessage(message);
            }
        }

        /// <summary>
        /// Builds a participant with the sender's device id, the vPad device type and the message
        /// content as student id. The participant is marked connected and published asynchronously
        /// as ParticipantJoinsMessage. processJoiTabletMessage below does exactly the same for
        /// JOINTABLET.
        /// </summary>
        private void processJoinMessage(AlraNia.A2AMessageInfo message)
        {
            FlowParticipant p = new FlowParticipant();
            p.FlowDevice.DeviceId = message.sourceUserId;

            p.FlowDevice.DeviceInfo.Type = FlowDeviceType.vPad;
            p.Student.StudentId = message.messageContent;
            p.ChangeParticipantStatusToConnected();

            
            messageRouter.HandleAsyncMessage(new ParticipantJoinsMessage { participant = p });
        }
        private void processJoiTabletMessage(AlraNia.A2AMessageInfo message)
        {
            FlowParticipant p = new FlowParticipant();
            p.FlowDevice.DeviceId = message.sourceUserId;

            p.FlowDevice.DeviceInfo.Type = FlowDeviceType.vPad;
            p.Student.StudentId = message.messageContent;
            p.ChangeParticipantStatusToConnected();

            messageRouter.HandleAsyncMessage(new ParticipantJoinsMessage { participant = p });
        }

        private void processJoinError(AlraNia.A2AMessageInfo message)
        {
             // The string is looked up with this worker thread's UI culture and passed to
             // sendJoinErrorMessage, which encodes it.
             this.sendJoinErrorMessage(message.sourceUserId, rm.GetString("sc_vpad_std_warning4"));

        }
        /// <summary>
        /// Ignores devices that the current session does not know. A known device's type is read
        /// from its participant, and a leave message is sent only while the session status is not
        /// End.
        /// </summary>
        private void processDisconnectMessage(AlraNia.A2AMessageInfo message)
        {
            var dType = FlowDeviceType.Unknown;
            var deviceId = message.sourceUserId;
            var part = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetParticipantByDeviceId(deviceId);
            if (part == null)
                return;

            dType = part.FlowDevice.DeviceInfo.Type;            

            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status != FlowSessionStatus.End)
            {
                messageRouter.HandleMessage(new ParticipantLeavesMessage { DeviceId = deviceId, DeviceType = dType });
            }
        }
        
        /// <summary>
        /// The message type has the form "COMMENT:&lt;response-id&gt;" or
        /// "COMMENT:&lt;response-id&gt;:&lt;internal-id&gt;", so at least one colon is expected. A
        /// response id of "null" is dropped without a reply. Any other id is acknowledged with
        /// COMMENTSAVE before the comment is routed.
        /// </summary>
        private void processCommentMessage(AlraNia.A2AMessageInfo message)
        {
            string[] sepResponseId = message.messageType.Split(':');
            if (sepResponseId[1] == "null") return;
            

            string response_id = sepResponseId[1];
            SendMessage(message.sourceUserId, "COMMENTSAVE", response_id);
                
            // The internal id is read only when the type has exactly two colons. For example,
            // "COMMENT:17:4" gives "4", while "COMMENT:17" gives "-1".
            var internalId = Enumerable.Count(message.messageType, c => c == ':') == 2 ? message.messageType.Split(':').Last() : "-1";
            messageRouter.HandleMessage(new CommentReceivedMessage { DeviceId = message.sourceUserId, Comment = message.messageContent, InternalId = internalId });
        }
        private void processResponseMessage(AlraNia.A2AMessageInfo message)
        {

            //message.messageType = "CANS:<response-id>:<internal-id>" (solo CANS si no es pregunta adaptativa);
            //Cambio el format 
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(_currentCulture);
            // The culture is set here again because this thread may have kept its default culture
            // if EventMessageArrived failed to apply it, and a language change may have happened
            // since.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_currentCulture);

            // Same layout as comments. For example, "CANS:17:4" sends ACF with "17" back to the
            // device and routes the response with internal id "4". "CANS:17" routes it with "-1",
            // and "CANS:null" is ignored with no acknowledgement.
            string[] sepResponseId = message.messageType.Split(':');
            if (sepResponseId[1] == "null") return;

            string response_id = sepResponseId[1];
            SendMessage(message.sourceUserId, "ACF", response_id);
            var internalId = Enumerable.Count(message.messageType, c => c == ':') == 2 ? message.messageType.Split(':').Last() : "-1";
            messageRouter.HandleMessage(new ResponseReceivedMessage { DeviceId = message.sourceUserId, Response = message.messageContent, InternalId = internalId });
        }

        private void processRefreshMessage(AlraNia.A2AMessageInfo message)
        {
            messageRouter.HandleMessage(new RefreshReceivedMessage { DeviceId = message.sourceUserId, Content = message.messageContent });
        }
        private void processRaiseHandMessage(AlraNia.A2AMessageInfo message)
        {
            // Raise-hand and lower-hand messages go straight to the SessionController instead of
            // through the router, and carry only the device id.
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().RaiseHandReceived(message.sourceUserId);
        }
        private void processDOWNHANDHandMessage(AlraNia.A2AMessageInfo message)
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().DownHandReceived(message.sourceUserId);
        }
        /// <summary>
        /// SHAPE and SHAPES both arrive here. Newlines are removed from the content before it is
        /// routed.
        /// </summary>
        private void processShapeMessage(AlraNia.A2AMessageInfo message)
        {
            message.messageContent = message.messageContent.Replace("\n", string.Empty);
            messageRouter.HandleMessage(new ShapeMessageReceivedMessage { DeviceId = message.sourceUserId, Shape = message.messageContent });
        }
        private void processUndoShapeMessage(AlraNia.A2AMessageInfo message)
        {
            message.messageContent = message.messageContent.Replace("\n", string.Empty);
            messageRouter.HandleMessage(new UndoShapeMessageReceivedMessage { DeviceId = message.sourceUserId });
        }


        #region "Public functions"

        public string getSessionId()
        {
            return SessionId;
        }

        public string getLocalSessionId()
        {
            return a2aSession.getLocalSessionId();
        }

        public string getRemoteSessionId()
        {
            return a2aSession.getRemoteSessionId();
        }

        /// <summary>
        /// Strips the "EPS" prefix that Connect adds, so "EPS482100" becomes "482100". An id that
        /// does not start with "EPS" is returned unchanged.
        /// </summary>
        public string getFriendlyRemoteSessionId()
        {
            string targetSessionId = a2aSession.getRemoteSessionId();
            if (targetSessionId.IndexOf("EPS") == 0)
                return targetSessionId.Substring(3);
            else
                return targetSessionId;
        }

        public bool isLocalSessionConnected()
        {
            return a2aSession.isLocalConnected();
        }

        /// <summary>
        /// Switches polling of remote relay messages on or off without touching the local
        /// connection.
        /// </summary>
        public void enableRemoteVPADs(bool enable)
        { 
            if (enable)
                 a2aSession.startCheckingRemoteMessages();
            else
                a2aSession.stopCheckingRemoteMessages();
        }

        #endregion

        #region "User-oriented methods"
        //<pass>1234</pass><app-id>flow2</app-id>
     

        public void sendJoinErrorMessage(string deviceId, string msg)
        {
            // The same encoded text is passed as both the local and the remote variant.
            SendConditionalMessage(deviceId, "JOINERROR", VPadManager.EncodeForVpad(msg), VPadManager.EncodeForVpad(msg));
        }
       
        /// <summary>
        /// Builds a centered HTML card with the student's name in bold and the localized student-id
        /// label, then sends it as WELCOME to that device. Only the label is HTML-encoded. The name
        /// and id are inserted as they are.
        /// </summary>
        public void sendWelcomeMessage(FlowParticipant participant)
        {
            HttpEncoder.Current = HttpEncoder.Default;
            var student = "<div align='center'><center><p><b>" + participant.Student.FirstName + " " + participant.Student.LastName + "</b></p><small>"+ HttpUtility.HtmlEncode(rm.GetString("vpm_student_id")) +": "+ participant.Student.StudentId + "</small></center></div>";
            this.SendConditionalMessage(participant.FlowDevice.DeviceId, "WELCOME", VPadManager.EncodeForVpad(student), VPadManager.EncodeForVpad(student));
            
        }
        

        /// <summary>
        /// Broadcasts LISTENOPEN with an empty body to every client. The overload that takes a
        /// participant sends the same type to one device only.
        /// </summary>
        public void sendBlockAtencionToTheTeacherMessage()
        {            
            string msg = string.Empty;//it could contain custom notification messages
            BroadcastMessage("LISTENOPEN", msg);
        }

        public void sendUnblockAtencionToTheTeacherMessage()
        {
            string msg = string.Empty;//it could contain custom notification messages
            BroadcastMessage("LISTENCLOSE", msg);
        }


        /// <summary>
        /// The question number travels as the raw message body. SendMessage does not encode it.
        /// </summary>
        public void sendStartAuditMessage(string deviceId, string questionNumber)
        {
            SendMessage(deviceId, "AUDITSTART", questionNumber);
        }

        public void sendEndAuditMessage(string deviceId)
        {
            SendMessage(deviceId, "AUDITEND", string.Empty);
        }       

        public void sendBlockAtencionToTheTeacherMessage(FlowParticipant participant)
        {
            string msg = string.Empty;//it could contain custom notification messages
            SendMessage(participant.FlowDevice.DeviceId, "LISTENOPEN", msg);
        }

        private string _currentCulture;

        /// <summary>
        /// Builds one student's result card for the session's last question and sends it as an
        /// encoded RPT message. The rows are the answer, the correct answer, the score, the
        /// optional student and teacher comments, and the optional group average. It returns early
        /// when the session has no participants. The 200 ms sleep at the end spaces out
        /// back-to-back reports.
        /// </summary>
        public void SendResponsesToVpadMessage(FlowParticipant st, bool cSendAverage, QuestionType type)
        {
            string dest, resp;
            string textout = string.Empty;
            string commentout = string.Empty;
            double cumulative;
            double grade = 0;
            

            FlowSession curSession = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            int size = curSession.Participants.Count;

            if (size == 0)
                return;
            dest = st.FlowDevice.DeviceId;
            grade = 0.0;

            FlowResponse response;
            // Only the session's last question is reported, whatever question the caller has in
            // mind.
            FlowQuestion q = (FlowQuestion)curSession.GetLastQuestion();
            response = q.GetResponseByStudent(st);
            if (response != null)
            {
                // The teacher's value replaces the automatic value when the teacher has marked the
                // response. The answer colour below still follows response.Value.
                grade = response.Value;
                commentout = response.Comment;
                textout = response.TeacherComment;
                if (response.CorrectResponseByTeacher)
                {
                    grade = response.TeacherValue;
                }

            }
            else
            {
                grade = 0.0;
            }
            // This is the sum of grades for the question. It is divided by the participant count
            // only when the average row is requested.
            cumulative = q.GetCumulativeGrade();//calculateCumulative
            resp = string.Empty;
            

            resp += "<div id='questionchart' style='background-color:white'><table style='width:100%;box-shadow: 0px 0px 0px black;border: 20px solid #ffffff;background: #ffffff; font-family: helvetica;' cellspacing='2'>" +

                   "<caption>" + rm.GetString("vpm_sta_title") + "</caption>";


            resp += "<tr>";
            resp += "<td  style='width:20%'>" + rm.GetString("vpm_answer") + "</td>";
            resp += "<td style='width:80%'>";
            resp += "<div> ";

            // A constructed-response answer gets no text in the answer cell. Other types are green
            // when the automatic value is positive and red otherwise, and true/false answers use
            // their friendly label.
            if (response != null)
            {
                if (q.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse)
                {// no es abierta

                    if (response.Value > 0)
                    {
                        if (q.getQuestionDefinition().QuestionType == QuestionType.TrueFalse)
                            resp += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:80% '><b><p style= color:#32CD32; font-weight:bold;>" + response.FriendlyResponseInTrueFalseResponse() + "</p></b></div>";
                        else
                            resp += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:80% '><b><p style= color:#32CD32; font-weight:bold;>" + response.Response + "</p></b></div>";
                    }
                    else
                    {
                        if (q.getQuestionDefinition().QuestionType == QuestionType.TrueFalse)
                            resp += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:80% '><b><p style= color:#FF0000; font-weight:bold;>" + response.FriendlyResponseInTrueFalseResponse() + "</p></b></div>";
                        else
                            resp += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:80% '><b><p style= color:#FF0000; font-weight:bold;>" + response.Response + "</p></b></div>";
                    }
                }

            }
            else
            {
                // With no response, the cell shows the localized "none" label. It is green when
                // the question has no correct-answer label and red when it has one.
                if (string.IsNullOrEmpty(q.getQuestionDefinition().GetCorrectAnserwsLabel()))
                    resp += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:80% '><b><p style= color:#32CD32; font-weight:bold;>" + rm.GetString("vpm_opt_none") + "</p></b></div>";
                else
                    resp += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:80% '><b><p style= color:#FF0000; font-weight:bold;>" + rm.GetString("vpm_opt_none") + "</p></b></div>";
            }
            //RESPUESTA CORRECTA

            resp += "</div>";
            resp += " </td> ";
            resp += " </tr> ";
            resp += "<tr>";
            // Without a correct-answer label, the row shows the localized "none" text instead.
            if (!string.IsNullOrEmpty(q.getQuestionDefinition().GetCorrectAnserwsLabel()))
            {
                resp += "<tr>";
                resp += "<td  style='width:20%'>" + rm.GetString("vpm_right_answer") + "</td>";
                resp += "<td style='width:80%'>";
                resp += "<div> ";
                resp += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:80% '><b>" + q.getQuestionDefinition().GetCorrectAnserwsLabel() + "</b></div>";
                resp += "</div>";
                resp += " </td> ";
                resp += " </tr> ";
               
                resp += "<tr>";
            }
            else
            {
                resp += "<tr>";
                resp += "<td  style='width:20%'>" + rm.GetString("vpm_right_answer") + "</td>";
                resp += "<td style='width:80%'>";
                resp += "<div> ";
                resp += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:80% '><b>" + rm.GetString("vpm_opt_none") + "</b></div>";
                resp += "</div>";
                resp += " </td> ";
                resp += " </tr> ";
                resp += "<tr>";
                
            }
            resp += "<tr>";
            resp += "<td  style='width:20%'>" + rm.GetString("vpm_score") + "</td>";
            resp += "<td style='width:80%'>";
            resp += "<div> ";
            // The grade is put into the HTML with the thread's current culture, so the decimal
            // separator follows the language set on this thread.
            resp += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:80% '><b>" + grade + "</b></div>";
            resp += "</div>";
            resp += " </td> ";
            resp += " </tr> ";
            resp += "<tr>";
            
            if (!string.IsNullOrEmpty(commentout))
            {
                resp += "<tr>";
                resp += "<td  style='width:20%'>" + rm.GetString("vpm_stu_comm") + "</td>";
                resp += "<td style='width:80%'>";
                resp += "<div> ";
                resp += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:80% '><b>" + commentout + "</b></div>";
                resp += "</div>";
                resp += " </td> ";
                resp += " </tr> ";
                resp += "<tr>";
            }
            if (!string.IsNullOrEmpty(textout))
            {
                resp += "<tr>";
                resp += "<td  style='width:20%'>" + rm.GetString("vpm_teach_comm") + "</td>";
                resp += "<td style='width:80%'>";
                resp += "<div> ";
                resp += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:80% '><b>" + textout + "</b></div>";
                resp += "</div>";
                resp += " </td> ";
                resp += " </tr> ";
                resp += "<tr>";
            }
            if (cSendAverage)
            {
                // Example: cumulative 7 with 3 participants gives 2.333…, which is rounded to 2.33
                // here and shown as 2.3 by the second rounding.
                cumulative = cumulative / curSession.Participants.Count;
                cumulative = Math.Round(cumulative, 2);
                resp += "<tr>";
                resp += "<td  style='width:20%'>" + rm.GetString("vpm_group_avg") + "</td>";
                resp += "<td style='width:80%'>";
                resp += "<div> ";
                resp += "<div style='float: left  ; text-indent:10px ; overflow-x:hidden; width:20% '><b>" + Math.Round(cumulative, 1) + "</b></div>";
                resp += "</div>";
                resp += " </td> ";
                resp += " </tr> ";
                resp += "</table> </div>  " ;

            }
            else
            {
                resp += "</table> </div>  " ;
            }

            SendMessage(dest, "RPT", VPadManager.EncodeForVpad(resp));
            
            System.Threading.Thread.Sleep(200);
        }

        /// <summary>
        /// Builds a session report for vPad and vPad2 devices only, and does nothing for other
        /// device types or when the session has no participants. A summary table compares the
        /// student's total with the group's total average. An optional per-question table then
        /// shows bars for each question, with or without the average rows. The result is sent as an
        /// encoded RPT message.
        /// </summary>
        public void SendSessionResultsToVpadMessage(FlowParticipant st, bool cSendAverage, bool cDetailedQuestions)
        {
            FlowSession curSession = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            int size = curSession.Participants.Count;

            if (size == 0)
                return;

            string dest = null;
            string averageResp = null;
            string complete = null;
            double cstudentGrade = 0.0;
            double cstudentGradeAverage = 0;
            double localGrade;
            double localGradeAverage = 0;
            double gradeMax = 0;
            double forGraph = 0;
            // Indexed by question position. The string arrays carry per-question values and titles
            // from the first loop into the HTML loops.
            string[] dataBar = new string[curSession.Questions.Count + 1];
            string[] questionTitles = new string[curSession.Questions.Count + 1];
            string[] dataBarAverage = new string[curSession.Questions.Count + 1];

            FlowDeviceType clientType = st.FlowDevice.DeviceInfo.Type;
            // Compares the enum's name as text, so only members named exactly "vPad" or "vPad2"
            // pass.
            if (clientType.ToString().CompareTo("vPad") == 0 || clientType.ToString().CompareTo("vPad2") == 0)
            {
                dest = st.FlowDevice.DeviceId;
                cstudentGrade = 0;
                cstudentGradeAverage = 0;
                int n = 0;
                foreach (FlowQuestion q in curSession.Questions)
                {


                    FlowResponse response0 = q.GetResponseByDeviceId(st.FlowDevice.DeviceId);
                    if (response0 != null)
                    {
                        if (response0.CorrectResponseByTeacher)
                            localGrade = response0.TeacherValue;
                        else
                            localGrade = response0.Value;
                    }
                    else
                    {
                        localGrade = 0.0;
                    }
                    // The per-question group average divides the cumulative grade by the
                    // participant count. gradeMax tracks the largest student or average value over
                    // all questions and scales the per-question bars.
                    localGradeAverage = q.GetCumulativeGrade() / size;
                    if (localGrade > gradeMax)
                    {
                        gradeMax = localGrade;
                    }
                    if (localGradeAverage > gradeMax)
                    {
                        gradeMax = localGradeAverage;
                    }
                    // The values are stored as current-culture text and later read back with
                    // double.Parse under the same culture.
                    dataBar[n] = localGrade.ToString();
                    dataBarAverage[n] = localGradeAverage.ToString();
                    questionTitles[n] = q.getQuestionDefinition().Stem;
                    n++;


                    cstudentGrade += localGrade;
                    cstudentGradeAverage += localGradeAverage;

                }
                // forGraph becomes the larger of the student total and the average total, so the
                // larger bar fills the 80% budget.
                if (cstudentGrade > forGraph)
                {
                    forGraph = cstudentGrade;
                }
                if (cstudentGradeAverage > forGraph)
                {
                    forGraph = cstudentGradeAverage;
                }
                // Example: a largest per-question value of 2.4 becomes 3. A question score of 2
                // then draws a bar ceil(2*100*0.8/3) = 54% wide.
                gradeMax = Math.Ceiling(gradeMax);
                // Formatted with the invariant culture, always with one decimal and a dot. The
                // visible labels below use Math.Ceiling instead.
                averageResp = cstudentGrade.ToString("0.0", CultureInfo.InvariantCulture);
                complete = string.Empty;

                complete += "<div id='simplechart' style='background-color:white'><table style='width:100%;box-shadow: 2px 2px 2px black;border: 1px solid #666;background: #F7F7F7; font-family: helvetica;' cellspacing='2' ><caption>" + rm.GetString("vpm_session_score") + "</caption>";
                complete += "<tr>";
                complete += "<td  style='width:20%'>" + rm.GetString("vpm_my_score") + "</td>";
                complete += "<td style='width:80%'>";
                complete += "<div> ";
                // Bar width in percent is ceil(total*80/forGraph). Example: a student total of 6
                // and an average total of 4 give 80% and 54%. The number beside each bar sits in a
                // 20% cell, so the longest bar leaves room for it.
                complete += " <div style='background-image: url(data:image/png;base64," + StudentBarImage + "); float:left; width:" + Math.Ceiling(cstudentGrade * 100 * 0.8 / forGraph) + "%'>&nbsp;</div> ";
                complete += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:20% '>" + Math.Ceiling(cstudentGrade) + "</div>";
                complete += "</div>";
                complete += " </td> ";
                complete += " </tr> ";
                if (cSendAverage)
                {
                    complete += "<tr>";
                    complete += "<td  style='width:20%'>" + rm.GetString("vpm_group_avg") + "</td>";
                    complete += "<td style='width:80%'>";
                    complete += "<div> ";
                    complete += " <div style='background-image: url(data:image/png;base64," + AverageBarImage + "); float:left; width:" + Math.Ceiling(cstudentGradeAverage * 100 * 0.8 / forGraph) + "%'>&nbsp;</div> ";
                    complete += "<div style='float: left  ; text-indent:10px ; overflow-x:hidden; width:20% '>" + Math.Ceiling(cstudentGradeAverage) + "</div>";
                    complete += "</div>";
                    complete += " </td> ";
                    complete += " </tr> ";
                }
                complete += "</table> </div>  ";
                complete += "<div>&nbsp</div>";

                // The detailed section has two layouts. With the average, each question has a
                // title row, a student bar and an average bar. Without it, each question has only
                // the title row and the student bar.
                if (cDetailedQuestions)
                {
                    if (cSendAverage)
                    {
                        complete += "<div id='questionchart' style='background-color:white'><table style='width:100%;box-shadow: 2px 2px 2px black;border: 1px solid #666;background: #F7F7F7; font-family: helvetica;' cellspacing='2' ><caption>" + rm.GetString("vpm_score_question") + "</caption>";
                        for (int i = 0; i <= curSession.Questions.Count - 1; i++)
                        {
                            complete += "<tr><td style='background-image: url(data:image/png;base64," + QuestionHeaderImage + ");border: 1px solid #999;  color: #444;  font-weight: bold;  text-shadow: 2px 2px 2px white;' colspan='3' align='center'>" + questionTitles[i] + "</td></tr>";
                            complete += "<tr></tr>";
                            complete += "<tr>";
                            complete += "<td  style='width:20%'>" + rm.GetString("vpm_my_score") + "</td>";
                            complete += "<td style='width:80%'>";
                            complete += "<div> ";
                            complete += " <div  style='background-image: url(data:image/png;base64," + StudentBarImage + "); float:left; width:" + Math.Ceiling(double.Parse(dataBar[i]) * 100 * 0.8 / gradeMax) + "%'>&nbsp;</div> ";
                            complete += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:20% '>" + Math.Ceiling(Convert.ToDouble(dataBar[i])) + "</div>";
                            complete += "</div>";
                            complete += " </td> ";
                            complete += " </tr> ";
                            complete += "<tr>";
                            complete += "<td  style='width:20%'>" + rm.GetString("vpm_group_avg") + "</td>";
                            complete += "<td style='width:80%'>";
                            complete += "<div> ";
                            complete += " <div style='background-image: url(data:image/png;base64," + AverageBarImage + "); float:left; width:" + Math.Ceiling(double.Parse(dataBarAverage[i]) * 100 * 0.8 / gradeMax) + "%'>&nbsp;</div> ";
                            complete += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:20% '>" + Math.Ceiling(Convert.ToDouble(dataBarAverage[i])) + "</div>";
                            complete += "</div>";
                            complete += " </td> ";
                            complete += " </tr> ";
                            complete += " <tr> ";
                            complete += " </tr> ";
                        }
                        complete += "</table> </div>  ";
                    }
                    else
                    {
                        complete += "<div id='questionchart' style='background-color:white'><table style='width:100%;box-shadow: 2px 2px 2px black;border: 1px solid #666;background: #F7F7F7; font-family: helvetica;' cellspacing='2'><caption>" + rm.GetString("vpm_score_question") + "</caption>";
                        for (int i = 0; i <= curSession.Questions.Count - 1; i++)
                        {
                            complete += "<tr><td style='background-image: url(data:image/png;base64," + QuestionHeaderImage + ");border: 1px solid #999;  color: #444;  font-weight: bold;  text-shadow: 2px 2px 2px white;' colspan='3' align='center'>" + questionTitles[i] + "</td></tr>";
                            complete += "<tr>";
                            complete += "<td  style='width:20%'>" + rm.GetString("vpm_my_score") + "</td>";
                            complete += "<td style='width:80%'>";
                            complete += "<div> ";
                            complete += " <div   style='background-image: url(data:image/png;base64," + StudentBarImage + "); float:left; width:" + Math.Ceiling(double.Parse(dataBar[i]) * 100 * 0.8 / gradeMax) + "%'>&nbsp;</div> ";
                            complete += "<div style='float: left ; text-indent:10px ; overflow-x:hidden; width:20% '>" + Math.Ceiling(Convert.ToDouble(dataBar[i])) + "</div>";
                            complete += "</div>";
                            complete += " </td> ";
                            complete += " </tr> ";
                            complete += "<tr>";
                        }
                        complete += "</table> </div>  ";
                    }
                }

                SendMessage(dest, "RPT", VPadManager.EncodeForVpad(complete));
                System.Threading.Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Does nothing when the host is not connected. force skips only the check for client
        /// activity. BroadcastMessage applies its own gate afterwards, so nothing is sent before a
        /// client has spoken, even when forced. The message body is the current time of day in
        /// ticks.
        /// </summary>
        public void sendSessionFinished(bool force = false)
        {
            if (!isConnected || (!areVPadClientsConnected && !force))
            {
                return;
            }


            BroadcastMessage("SFINISHED", DateTime.Now.TimeOfDay.Ticks.ToString());
        }


        #endregion

        #region "Public network methods"

        /// <summary>
        /// Forces SFINISHED to all clients, then sets the relay session state to CLOSED.
        /// </summary>
        public void destroyVPadSession() 
        { 
            sendSessionFinished(true);
            a2aSession.updateRemoteSessionState("CLOSED");
        }
        
        public void LoadSession()
        {
            // solo tiene sentido cuando cargamos una sesion no de como server
            this.sendSessionFinished(true);
        }

        

        /// <summary>
        /// Runs a full reconnect on a separate thread that copies the caller's culture. That thread
        /// is not marked as a background thread.
        /// </summary>
        public void DetectDevices() 
        {
            new Thread(DetectDevicesProcess) { CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentCulture }.Start();
        }

        /// <summary>
        /// The order is fixed: close the current vPad session, open a fresh one (which also starts
        /// another listener thread), refresh the UPnP status, then send the UI back to the question
        /// launch page.
        /// </summary>
        public void DetectDevicesProcess()
        {
            this.destroyVPadSession();
            this.Connect();
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().UpdateUPnPStatus();
            messageRouter.HandleMessage(new BacktoQuestionLaunchPage());
        }

        public void sendMultipleChancesChanged(bool allowed)
        {
            if (!this.isConnected || !areVPadClientsConnected)
                return;
            // Broadcasts whether multiple answer attempts are allowed, as "<amc>true</amc>" or
            // "<amc>false</amc>". BroadcastMessage encodes the body.
            BroadcastMessage("MCCH", "<amc>" + (allowed ? "true" : "false") + "</amc>");
        }
        #endregion


        #region "network methods"

        /// <summary>
        /// Posts to one user without encoding. Callers that need vPad encoding, such as the RPT
        /// reports, encode the text before calling.
        /// </summary>
        public void SendMessage(string userId, string messageType, string message)
        {
            if (!this.isConnected || !areVPadClientsConnected)
                return;
            a2aSession.postMessage(userId, messageType, message);
        }

        /// <summary>
        /// The host receives a local and a remote variant and decides which one the user gets.
        /// Neither is encoded here.
        /// </summary>
        public void SendConditionalMessage(string userId, string messageType, string localMessage, string remoteMessage)
        {
            if (!this.isConnected || !areVPadClientsConnected)
                return;
            a2aSession.postConditionalMessage(userId, messageType, localMessage, remoteMessage);
        }

        /// <summary>
        /// The only send helper that applies EncodeForVpad itself, so its callers pass raw text.
        /// </summary>
        public void BroadcastMessage(string messageType, string message)
        {
            if (!this.isConnected || !areVPadClientsConnected)
                return;

            a2aSession.broadcastMessage(messageType, VPadManager.EncodeForVpad(message));

        }


        public void BroadcastConditionalMessage(string messageType, string localMessage, string remoteMessage)
        {
           
            if (!this.isConnected || !areVPadClientsConnected)
              return;

            
            a2aSession.broadcastConditionalMessage(messageType, localMessage, remoteMessage);
        }

        


        #endregion

        #region "aux methods"

        /// <summary>
        /// Sends the whole session to all clients by delegating with no target participant.
        /// </summary>
        public void SendSessionData(ref FlowSession currentLesson)
        {
            SendSessionData(ref currentLesson, null);
        }

        

         /// <summary>
         /// Builds two copies of the session definition XML: a header with the question count and a
         /// fixed sq of false, followed by one question element per session question. The local
         /// copy uses local image URLs and the remote copy uses relay URLs. The pair is broadcast,
         /// or sent to one device when user is given, as SMAINITEX.
         /// </summary>
         public void SendSessionData(ref FlowSession currentSession, FlowParticipant user)
        {
            
            StringBuilder builderLocal = new StringBuilder();
            StringBuilder builderRemote = new StringBuilder();

            builderLocal.AppendFormat("<tdef><qc>{0}</qc>", currentSession.Questions.Count);
            builderLocal.AppendFormat("<sq>false</sq>");
            builderLocal.AppendFormat("<questions>");

            // Copies the header already written, so both builders start with the same prefix
            // before the question elements diverge.
            builderRemote.Append(builderLocal);
            
            foreach (FlowQuestionDefinition q in currentSession.Questions)
            {
                // _currentQdef is set before each builder call because both XML methods read the
                // field, not a parameter.
                _currentQdef = q;
                builderLocal.Append(GetQuestionXmlLocal(user));             
                builderRemote.Append(GetQuestionXmlRemote(user));
            }

            builderLocal.AppendFormat("</questions></tdef>");
            builderRemote.AppendFormat("</questions></tdef>");

            string msgType = "SMAINITEX";
            if (user == null)
            {

                var localmessage=builderLocal.ToString();
                var remotemessage =builderRemote.ToString();
                this.BroadcastConditionalMessage(  msgType, localmessage, remotemessage);
            }
            else
            {
                SendConditionalMessage(user.FlowDevice.DeviceId, "SMAINITEX", builderLocal.ToString(), builderRemote.ToString());
            }
        }

        /// <summary>
        /// Same layout as SendSessionData, using the test's question definitions. The header holds
        /// qcount and two sq elements. The first reflects ShuffleQuestions and the second is always
        /// false.
        /// </summary>
        public void SendTestData(FlowTestDefinition currentTest, FlowParticipant user)
        {
            StringBuilder builderLocal = new StringBuilder();
            StringBuilder builderRemote = new StringBuilder();

            builderLocal.AppendFormat("<tdef><qcount>{0}</qcount>", currentTest.QuestionDefinitions.Count);
            builderLocal.AppendFormat("<sq>{0}</sq>", currentTest.ShuffleQuestions ? "true" : "false");
            builderLocal.AppendFormat("<sq>false</sq>");
            builderLocal.AppendFormat("<questions>");

            builderRemote.Append(builderLocal);

            foreach (FlowQuestionDefinition q in currentTest.QuestionDefinitions)
            {
                _currentQdef = q;
                builderLocal.Append(GetQuestionXmlLocal(user));
                builderRemote.Append(GetQuestionXmlRemote(user));
            }

            builderLocal.AppendFormat("</questions></tdef>");
            builderRemote.AppendFormat("</questions></tdef>");

            string SMAINITEX = "SMAINITEX";
            if (user == null)
            {
                BroadcastConditionalMessage(SMAINITEX, builderLocal.ToString(), builderRemote.ToString());
            }
            else
            { 
                SendConditionalMessage(user.FlowDevice.DeviceId, SMAINITEX, builderLocal.ToString(), builderRemote.ToString());
            }
            
        }

        /// <summary>
        /// Serializes whatever _currentQdef holds, so StartQuestion assigns it first. With a
        /// participant, that participant's saved answer and comment are added to the XML.
        /// </summary>
        public void SendQuestionData(FlowParticipant user)
        {
            log.Debug("SendQuestionData");
            string xmlLocal = GetQuestionXmlLocal(user);

            string xmlRemote =  GetQuestionXmlRemote(user);

            string QDEF = "QDEF"; 
            if (user != null)
            {
                SendConditionalMessage(user.FlowDevice.DeviceId, QDEF, xmlLocal, xmlRemote);                
            }
            else
            {
                BroadcastConditionalMessage(QDEF, xmlLocal, xmlRemote);
            }
        }

        //"traduccion" del encode de flowscipt a csharp
        public static string EncodeForVpad(string msg)
        {
            log.Debug("EncodeForVpad...");
            HttpEncoder.Current = HttpEncoder.Default;
            string output = string.Empty;
            int chunkLength = 32 * 1000; // 32 KB

            if (string.IsNullOrEmpty(msg))
                msg = string.Empty;

            // Example: a 70,000-character message gives numChunks 2 and three passes: start 0 with
            // 32,000 characters, start 32,000 with 32,000, and start 64,000 with 6,000. A length
            // that is an exact multiple ends with one empty slice.
            int numChunks = msg.Length / chunkLength;
            for (int i = 0, start = 0, length = chunkLength; i <= numChunks; i++, start += chunkLength)
            {

                if (start + length > msg.Length)
                {
                    length = msg.Length - (i * chunkLength);
                }

                // After escaping, any '+' becomes %20 and any apostrophe left unescaped becomes
                // %27.
                output += System.Uri.EscapeDataString(msg.Substring(start, length)).Replace("+", "%20").Replace("'", "%27");
            }
            log.Debug("EncodeForVpad done");
            return output;
        }

        /// <summary>
        /// Gets the relay URL for the question's image without changing the definition. The current
        /// content is saved, CheckQuestionRemoteImage rewrites the field to the uploaded URL, the
        /// URL is read, and the original value is restored.
        /// </summary>
        public string GetRemoteQuestionImg(FlowQuestionDefinition q)
        {
            var t = q.QuestionExtContent;
            var uri = q.QuestionExtContent;

            CheckQuestionRemoteImage(q);
            uri = q.QuestionExtContent;
            q.QuestionExtContent = t;
            
            return uri;
        }

        /// <summary>
        /// Works only on image questions. The method resizes the image into the temp HTTP folder
        /// and names the upload "&lt;session id&gt;-&lt;ticks&gt;.png". The content field is set to
        /// the relay static URL before the upload runs. If the upload throws, the user gets a
        /// warning notification, and the field still holds that URL.
        /// </summary>
        public void CheckQuestionRemoteImage(FlowQuestionDefinition q)
        {
            log.Debug("CheckQuestionRemoteImage");
            FlowQuestionDefinition def = q;

            if (def.QuestionExtContentType != FlowContentType.Image) return;
            // The lock is taken on the content string object itself, so only callers holding the
            // same string instance are serialized.
            Object testobj = def.QuestionExtContent;
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(testobj, ref lockTaken);
                // An empty path returns from inside the try, and the finally block still releases
                // the lock.
                if (def.QuestionExtContent == string.Empty) return;


                string tmpFile = BaseImageUtils.ResizeImageToTempFile(def.QuestionExtContent, FlowDomain.DomainConfig.Vpad_PictureQuality, FlowBaseConfig.temp_http_folder, false, true);

                string fileName = getSessionId() + "-" + DateTime.Now.Ticks + ".png";
                try
                {

                    def.QuestionExtContent = GetA2AServerUrl() + "/vpad_static/" + fileName;
                    AlraNia.A2AUtils.HttpUploadFile(GetA2AServerUrl() + "/vPadSupport/FileUpload", tmpFile, fileName, "uploadFile[0]", "image/png", new System.Collections.Specialized.NameValueCollection());

                    log.Debug("CheckQuestionRemoteImage done");
                }
                catch (Exception)
                {
                    INotificationCenter ncenter = ApplicationContainer.Instance.ResolveConcrete<INotificationCenter>();
                    ncenter.ShowMessage("vpad_manager_vpad_service_is_not_working", 8, ncenter.WARN_ICON, NotificationType.System);
                    log.Debug("CheckQuestionRemoteImage fail");
                }
             
                

            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit(testobj);
            }


        }





        public string GetA2AServerUrl()
        {
            return a2aSession.getA2AServerUrl();
        }

        /// <summary>
        /// Returns an empty string for a null or empty path. Otherwise the image is resized into
        /// the folder served by the local listener. The URL uses the local session id as host and
        /// LocalHttpPort as port, followed by the temp file's name.
        /// </summary>
        public string GetLocalQuestionImg(string fname)
        {
            if (fname == null || fname == string.Empty) return string.Empty;

            log.Debug("GetLocalQuestionImg:" + fname + " quality:" + FlowDomain.DomainConfig.Vpad_PictureQuality + " HQ color:" + FlowBaseConfig.Vpad_HighQualityEncoding);
            string output = BaseImageUtils.ResizeImageToTempFile(fname,
                FlowDomain.DomainConfig.Vpad_PictureQuality,
                FlowBaseConfig.temp_http_folder,
                FlowBaseConfig.Vpad_HighQualityEncoding,
                false);
            
          
            return "http://" + getLocalSessionId() + ":" + LocalHttpPort + "/" + Path.GetFileName(output);
        }

        
        /// <summary>
        /// Tells clients the question has ended with a MSG broadcast. Both variants are a single
        /// space, and the question argument is not read.
        /// </summary>
        private void SendQuestionEnd(FlowQuestion question)
        {
            string msgType = "MSG";
            string localMsg = " ";
            string remoteMsg = " ";

            BroadcastConditionalMessage(msgType, localMsg, remoteMsg);
        }

        #endregion

        #region ISrsManager Members

        public void Disconnect()
        {
        }

         public void DisconnectUser(string deviceId)
        {
            // Sends SFINISHED to one device. The time-of-day ticks are encoded and used for both
            // the local and the remote variant.
            SendConditionalMessage(deviceId, "SFINISHED", VPadManager.EncodeForVpad(DateTime.Now.TimeOfDay.Ticks.ToString()), VPadManager.EncodeForVpad(DateTime.Now.TimeOfDay.Ticks.ToString()));
        }

        /// <summary>
        /// restart is not read. When not connected, the router gets a session info message whose id
        /// reads "Not connected", and no data is sent.
        /// </summary>
        public void StartSession(FlowSession session, bool restart)
        {
            if (isConnected)
            {
                SendSessionData(ref session);
            }
            else
            {
                messageRouter.HandleMessage(new VpadSessionInfoMessage { vPadId = "Not connected" });
            }
        }

        public void EndSession()
        {
            if (isConnected)
            {
                destroyVPadSession();
            }
        }

        public void BlockSession()
        {
        }

        public void ResumeSession()
        {
        }

        /// <summary>
        /// All clients get the question. The overload below sends it only to the given participant
        /// and includes that participant's saved answer.
        /// </summary>
        public void StartQuestion(FlowQuestion question)
        {
            if (!this.isConnected)
                return;

            FlowQuestionDefinition f = question.getQuestionDefinition();
            _currentQdef = f;
            SendQuestionData(null);
        }

        public void StartQuestion(FlowQuestion question, FlowParticipant participant)
        {
            if (!this.isConnected)
                return;

            FlowQuestionDefinition f = question.getQuestionDefinition();
            _currentQdef = f;
            SendQuestionData(participant);
        }

        public void EndQuestion(FlowQuestion question)
        {
            if (isConnected)
            {
                SendQuestionEnd(question);
            }
        }

        public void StartTest(FlowTestDefinition test)
        {
            if (isConnected)
            {
                SendTestData(test, null);
            }
        }

        public void StartTest(FlowTestDefinition test, FlowParticipant participant)
        {
            if (isConnected)
            {
                SendTestData(test, participant);
            }
        }
        /// <summary>
        /// Signals the end of a test with SMAEND, with single-space bodies for both variants.
        /// </summary>
        public void EndTest()
        {
            if (isConnected)
            {
                string msgType = "SMAEND";
                string localMsg = " ";
                string remoteMsg = " ";

                BroadcastConditionalMessage(msgType, localMsg, remoteMsg);
            }
        }

        public void RequestJoins()
        {
        }

        public void RequestVotes()
        {
        }

        #endregion


        #region construction of flash messages

        /// <summary>
        /// Converts _currentQdef to its vPad DTO and produces the XML for local clients. Image
        /// questions get a local listener URL, and the encoded Description and QuestionContent are
        /// stored in the DTO. Non-empty content is wrapped in pre tags. With a user, that user's
        /// saved answer and comment are added.
        /// </summary>
        private string GetQuestionXmlLocal(FlowParticipant user)
        {
            log.Debug("GetQuestionXmlLocal...");
            var question = _currentQdef;

            FlowDomainDTO.vPadQuestionDefinitionTranslator xlator = new FlowDomainDTO.vPadQuestionDefinitionTranslator();
            FlowDomainDTO.vPadQuestionDefinitionDTO dto = xlator.StoreEntity(_currentQdef);
            

            if (question.QuestionExtContentType == FlowDomain.FlowContentType.Image)
            {
                // The encoded local URL is cached on the definition, so the image is resized only
                // once per definition. Later calls reuse the cached, already encoded value.
                if (string.IsNullOrEmpty(question.QuestionExternalContentLocalUrl))
                {
                    dto.QuestionExtContent = VPadManager.EncodeForVpad(GetLocalQuestionImg(question.QuestionExtContent));
                    question.QuestionExternalContentLocalUrl = dto.QuestionExtContent;
                }
                else
                {
                    dto.QuestionExtContent = question.QuestionExternalContentLocalUrl;
                }
            }

            dto.Description = VPadManager.EncodeForVpad(dto.Description);
            dto.QuestionContent = VPadManager.EncodeForVpad(dto.QuestionContent);

            // Empty or null content is left as it is, so pre tags are never added around nothing.
            if (string.IsNullOrEmpty(dto.QuestionContent))
            {
                dto.QuestionContent = dto.QuestionContent;
            }
            else
            {
                dto.QuestionContent = "<pre>" + dto.QuestionContent + "</pre>";
            }

            if (user != null)
            {
                dto = getUserResponses(dto, user);
            }

            string result = dto.ToXML(dto);

            log.Debug("GetQuestionXmlLocal done");
            return result;
        }

        /// <summary>
        /// Remote counterpart of GetQuestionXmlLocal. Images are uploaded to the relay only when
        /// the session is remote. Otherwise the DTO keeps the content exactly as the translator
        /// produced it.
        /// </summary>
        private string GetQuestionXmlRemote(FlowParticipant user)
        {
            log.Debug("GetQuestionXmlRemote...");
            FlowQuestionDefinition question = _currentQdef;

            FlowDomainDTO.vPadQuestionDefinitionTranslator xlator = new FlowDomainDTO.vPadQuestionDefinitionTranslator();
            FlowDomainDTO.vPadQuestionDefinitionDTO dto = xlator.StoreEntity(_currentQdef);
            

            if (question.QuestionExtContentType == FlowDomain.FlowContentType.Image && _remoteSession)
            {
                // The encoded relay URL is cached on the definition, so each image is uploaded
                // once. Later sends reuse the cached value.
                if (string.IsNullOrEmpty(question.QuestionExternalContentRemotelUrl))
                {
                    dto.QuestionExtContent = VPadManager.EncodeForVpad(GetRemoteQuestionImg(question));
                    question.QuestionExternalContentRemotelUrl = dto.QuestionExtContent;
                }
                else
                {
                    dto.QuestionExtContent = question.QuestionExternalContentRemotelUrl;
                }
            }

            dto.Description = VPadManager.EncodeForVpad(dto.Description);
            dto.QuestionContent = VPadManager.EncodeForVpad(dto.QuestionContent);

            if (string.IsNullOrEmpty(dto.QuestionContent))
            {
                dto.QuestionContent = dto.QuestionContent;
            }
            else
            {
                dto.QuestionContent = "<pre>" + dto.QuestionContent + "</pre>";
            }

            if (user != null)
            {
                dto = getUserResponses(dto, user);
            }

            string result = dto.ToXML(dto);

            log.Debug("GetQuestionXmlRemote done");
            return result;
        }




        /// <summary>
        /// Adds the participant's saved comment and answer to the DTO. In Ready or Results status
        /// the answer comes from the current question. In TestVoting it comes from the question
        /// matching the current test id and the DTO's internal id. In any other status, or when no
        /// test question matches, fr remains a new empty FlowResponse whose values are still
        /// copied.
        /// </summary>
        private FlowDomainDTO.vPadQuestionDefinitionDTO getUserResponses(FlowDomainDTO.vPadQuestionDefinitionDTO dto, FlowParticipant user)
        {
            FlowResponse fr = new FlowResponse();
            FlowSessionStatus status = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status;
            
            if (status == FlowSessionStatus.Ready || status == FlowSessionStatus.Results)
            {
                fr = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentQuestion.GetResponseByStudent(user);
            }
            else if (status == FlowSessionStatus.TestVoting)
            {
                string testId = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentTest.TestId;
                FlowQuestion question = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetQuestionByIdTestAndIdQuestion(testId, dto.InternalId);
                if (question != null)
                {
                    fr = question.GetResponseByStudent(user);
                }
            }
            
            // GetResponseByStudent can return null when the student has not answered. In that case
            // the DTO is returned unchanged.
            if (fr != null)
            {
                    dto.Comment = fr.Comment;
                    dto.GivenAnswer = fr.Response;
            }

            return dto;
        }

        #endregion


        #region NetworkStatsEvents
        /// <summary>
        /// Reduces the local and online service levels to one level and notifies the user only when
        /// it differs from the last one reported. The checks run in the order Critical, High,
        /// Medium and each can overwrite the previous result, so the last match wins. For example,
        /// local Critical with online Medium yields Medium.
        /// </summary>
        public void NetworkStatsEvent(AlraNia.A2ANetworkStats stats)
        {
            INotificationCenter nCenter = ApplicationContainer.Instance.ResolveConcrete<INotificationCenter>();            
            AlraNia.A2ANetworkStats.level messagelevel = AlraNia.A2ANetworkStats.level.Low ;

            if (stats.localService == AlraNia.A2ANetworkStats.level.Critical ||
                stats.onlineService == AlraNia.A2ANetworkStats.level.Critical)
            { messagelevel = AlraNia.A2ANetworkStats.level.Critical; }

            if (stats.localService == AlraNia.A2ANetworkStats.level.High ||
                stats.onlineService == AlraNia.A2ANetworkStats.level.High)
            { messagelevel = AlraNia.A2ANetworkStats.level.High; }

            if (stats.localService == AlraNia.A2ANetworkStats.level.Medium ||
                stats.onlineService == AlraNia.A2ANetworkStats.level.Medium)
            { messagelevel = AlraNia.A2ANetworkStats.level.Medium; }


            // Repeated stats at the same level produce no notification, which avoids showing the
            // same warning over and over.
            if (messagelevel == lastNetworkLevel) return;

            lastNetworkLevel = messagelevel;
            switch (messagelevel)
            {
                case AlraNia.A2ANetworkStats.level.Critical:
                    nCenter.ShowMessage("vpad_manager_network_quality_critical", 8, nCenter.WARN_ICON, NotificationType.System);
                    break;
                case AlraNia.A2ANetworkStats.level.High:
                     nCenter.ShowMessage("vpad_manager_network_quality_bad", 8, nCenter.WARN_ICON, NotificationType.System);
                    break;

                case AlraNia.A2ANetworkStats.level.Medium:
                    nCenter.ShowMessage("vpad_manager_network_quality_medium", 8, nCenter.WARN_ICON, NotificationType.System);
                    break;

                case AlraNia.A2ANetworkStats.level.Low:
                    nCenter.ShowMessage("vpad_manager_network_quality_good", 8, nCenter.WARN_ICON, NotificationType.System);
                    break;

                // Reached only if the host reports a level outside these four values. The user is
                // then told the vPad service is not working.
                default:
                    nCenter.ShowMessage("vpad_manager_vpad_service_is_not_working", 8, nCenter.WARN_ICON, NotificationType.System);
                    break;
               
            }
        }
        #endregion
    }
}
