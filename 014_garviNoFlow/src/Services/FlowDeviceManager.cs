/*
 * Talks to a device manager (DM) process on the local machine by sending XML request strings
 * through a TcpWebClient and parsing the XML replies, then turns the results into router messages
 * for the rest of the application. A connection thread retries a handshake every 25 seconds until
 * it succeeds: a version request, then end-class, then subscribe with a capabilities read. The
 * handshake sets isConnected, which gates four background polling threads (joins, votes,
 * capabilities and broadcast info) that a successful session start launches. Questions and tests
 * go out as start-voting documents, and the ids they carry are recorded in _internalIDs,
 * questionIds and TestModels so that RequestVotes can map each incoming vote back to a question.
 * When voting ends, a placeholder question or a self-registration prompt is started again. Every
 * DM call goes through SendDmMessage, which runs one request at a time under a lock and retries
 * failed calls.
 */
namespace garviNo.Flow.Services
{
    using garviNo.Cornerstone.Configuration;
    using garviNo.Cornerstone.DeviceManagerClient;
    using garviNo.Cornerstone.Domain.Entities;
    using garviNo.Cornerstone.Messaging;
    using garviNo.Cornerstone.Utility;
    using garviNo.Flow.Messages;
    using FlowDomain;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Resources;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Timers;
    using System.Xml;
    using Timer = System.Timers.Timer;

    public class FlowDeviceManager : DeviceManagerClient, ISrsManager
    {
        #region Attributes
        /// <summary>
        /// Shared logger for all instances. It is requested for the DeviceManagerClient type, so
        /// entries appear under the base class's logger name.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DeviceManagerClient));
        /// <summary>
        /// Poll intervals in milliseconds. During voting, votes are requested every 2000 ms and
        /// every 3000 ms otherwise. Capabilities and broadcast polling slow from 10 s and 7 s to 40
        /// s during voting (see setInVotingTimers and setDefaultTimers).
        /// </summary>
        private const int REQUEST_VOTES_DEFAULT_TIME = 2000;
        private const int REQUEST_VOTES_IDLE_TIME = 3000;
        private const int MOBI_PRESENT_DEFAULT_TIME = 10000;
        private const int MOBI_PRESENT_IN_VOTING_TIME = 40000;
        private const int BROADCAST_DEFAULT_TIME = 7000;
        private const int BROADCAST_IN_VOTING_TIME = 40000;
        /// <summary>
        /// Number of trailing characters of a serial that TrimSerial keeps, so "0078D94C" becomes
        /// "78D94C".
        /// </summary>
        private const int DEVICE_SERIAL_LENGTH = 6;
        /// <summary>
        /// Current sleep intervals, which the polling threads read again on every pass. A change
        /// made by setInVotingTimers or setDefaultTimers therefore takes effect after the sleep
        /// already under way. Neither method touches requestJoinsTimer, so it stays at 2000 ms.
        /// </summary>
        private int broadcastSessionTimer = BROADCAST_DEFAULT_TIME;
        private int requestJoinsTimer = REQUEST_VOTES_DEFAULT_TIME;
        private int requestVotesTimer = REQUEST_VOTES_DEFAULT_TIME;
        private int mobiPresentTimer = MOBI_PRESENT_DEFAULT_TIME;

        /// <summary>
        /// Versions of the running test in the order getTestXmlDocument sent them. RequestVotes
        /// uses their count to decide how a vote's qNum is mapped. StartQuestion empties the list,
        /// so votes on a single question map qNum directly.
        /// </summary>
        private List<FlowTestModel> TestModels = new List<FlowTestModel>();

        /// <summary>
        /// Polling threads. Each start method returns early while its previous thread has not
        /// stopped, so at most one poller of each kind is started from here.
        /// </summary>
        private Thread dmRequestVotesThread;
        private Thread dmRequestJoinsThread;
        private Thread dmBroadcastSessionThread;
        private Thread dmMobiPresentThread;
        private Thread dmConnectionThread;
        private Thread dmEndSessionThread;
        private string RegisterDevices = string.Empty;
        private Timer StartSessionTimer;
        private Timer StartDummyQuestionTimer;
        /// <summary>
        /// Guids of the questions started since the last start-class, in start order. A question's
        /// 1-based position here is the questionNumber sent in feedback and clear-question-data
        /// messages. Router handlers read and change the list from other threads, so those accesses
        /// lock on the list itself.
        /// </summary>
        private List<Guid> questionIds = new System.Collections.Generic.List<Guid>();
        /// <summary>
        /// True while a missing-DM notice may still be shown. SendDmMessage clears it after showing
        /// one and sets it again on the next reply, so each outage is reported once.
        /// </summary>
        private bool ShowNotification = true;
        /// <summary>
        /// Exit condition checked by every loop in the connection and polling threads.
        /// </summary>
        private bool shutDownRequested = false;
        /// <summary>
        /// Held around every webClient call, so only one DM request is in flight at a time across
        /// the polling threads and other callers.
        /// </summary>
        private readonly object webClientLock = new object();
        /// <summary>
        /// Keeps the connection thread looping. ConnectThreadActions clears it once the handshake
        /// succeeds.
        /// </summary>
        private bool isDmConnecting = false;
        private bool isEndingSession = false;
        
		public bool loadsesion = false;
        public bool isHomeworkLoad = false;
        /// <summary>
        /// Gate for DM work. While it is false, the polling threads skip their requests, and
        /// StartQuestion, EndVoting and StartTest return early. ConnectThreadActions sets it and
        /// EndSession clears it.
        /// </summary>
        public bool isConnected { get; set; }
        private bool _isMobiViewPresent = false;
        /// <summary>
        /// Set by BroadcastSessionInfo when a channel name contains "flow" (any case) and cleared
        /// by SendStartSessionToDm. While it is set, StartTest and EndTest restart the DM class
        /// around the test.
        /// </summary>
        private bool prsReceiverPresent = false;
        /// <summary>
        /// Pairs of channel name and device description, rebuilt from each broadcast reply and
        /// cleared at each start-class.
        /// </summary>
        private List<KeyValuePair<String, String>> ChannelsAndDevices;
        /// <summary>
        /// Once set, SendStartSessionToDm sends an empty roster. Nothing in this class clears it
        /// again.
        /// </summary>
        private bool multipleReceiversDetected = false;

        /// <summary>
        /// Created by the first SendDmMessage call and reused after that.
        /// </summary>
        private TcpWebClient webClient = null;
        /// <summary>
        /// Taken from the subscribe reply's isShortAnswerSupported. When false, checkQuestionType
        /// sends every type except true/false as multiple choice, and StartSelfRegister uses the
        /// lettered multiple-choice prompt instead of short answer.
        /// </summary>
        private bool isTextSupported = false;
        /// <summary>
        /// Internal question ids of what is being voted on, in the order the DM refers to them: one
        /// id for a single question, or the caller's list for a test. RequestVotes turns a vote's
        /// qNum into an index into this list.
        /// </summary>
        private List<string> _internalIDs = new List<string>();
        private System.Resources.ResourceManager rm = new ResourceManager("garviNo.Flow.Locale.lstrings", System.Reflection.Assembly.Load("FlowBase"));
        /// <summary>
        /// Used both to publish events and to subscribe or remove the feedback handlers in
        /// isMobiViewPresent.
        /// </summary>
        private IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        /// <summary>
        /// Invoked after every successful start-class. EndSessionWithCallback sets it and nothing
        /// in this class clears it, so each later successful start runs it again.
        /// </summary>
        private Action _endSessionCallback = null;
        /// <summary>
        /// True while the self-registration prompt is the running question. It changes the behavior
        /// of StartQuestion, checkAlphaNumeric and RequestVotes.
        /// </summary>
        private bool selfRegisterInProgress = false;

        #endregion


        /// <summary>
        /// Whether the DM reports graphicCaps as available. The setter acts only when the value
        /// changes.
        /// </summary>
        public bool isMobiViewPresent
        {
            get
            {
                return this._isMobiViewPresent;
            }

            set
            {
                HWDeviceEventMessage m = new HWDeviceEventMessage();
                FlowDevice device = new FlowDevice();
                device.DeviceType = FlowDeviceType.Other.ToString();

                // On a change from false to true, the four feedback handlers are subscribed and a
                // Connected event for a device of type Other is published. Setting the same value
                // again does nothing but store it, so this setter never subscribes the handlers
                // twice.
                if (!this._isMobiViewPresent && value)
                {
                    messageRouter.AddHandler<FlowResponseUpdatedMessage>(this.HandleFlowResponseUpdatedMessage);
                    messageRouter.AddHandler<UpdateInfoAndCorrectQuestions>(this.HandleUpdateInfoAndCorrectQuestions);
                    messageRouter.AddHandler<DeleteResultsMessage>(this.HandleDeleteResultsMessage);
                    messageRouter.AddHandler<DeletedQuestionMessage>(this.HandleDeletedQuestionMessage);

                    device.ConnectionStatus = garviNo.Cornerstone.Domain.Entities.ConnectionStatus.Connected;
                    m.updatedDevice = device;
                    messageRouter.HandleAsyncMessage(m);
                }
                else if (this._isMobiViewPresent && !value)
                {
                    // On a change from true to false, the same handlers are removed so feedback
                    // stops being forwarded, and a NotConnected event is published.
                    messageRouter.RemoveHandler<FlowResponseUpdatedMessage>(this.HandleFlowResponseUpdatedMessage);
                    messageRouter.RemoveHandler<UpdateInfoAndCorrectQuestions>(this.HandleUpdateInfoAndCorrectQuestions);
                    messageRouter.RemoveHandler<DeleteResultsMessage>(this.HandleDeleteResultsMessage);
                    messageRouter.RemoveHandler<DeletedQuestionMessage>(this.HandleDeletedQuestionMessage);

                    device.ConnectionStatus = garviNo.Cornerstone.Domain.Entities.ConnectionStatus.NotConnected;
                    m.updatedDevice = device;
                    messageRouter.HandleAsyncMessage(m);
                }

                // Stored last so that the comparisons above see the previous value.
                this._isMobiViewPresent = value;
            }
        }


        #region SessionUtils
        /// <summary>
        /// Starts the background connection attempt at once. The constructor returns before any
        /// contact with the DM.
        /// </summary>
        public FlowDeviceManager()
        {
            this.Connect();
        }
        

        /// <summary>
        /// Starts a new background thread on every call. The thread runs ConnectThreadActions and
        /// then sleeps 25 s, repeating until a successful handshake clears isDmConnecting or
        /// shutdown is requested. EndSession relies on this to reconnect.
        /// </summary>
        public void Connect()
        {
            this.isDmConnecting = true;

            // If ConnectThreadActions throws, the catch below logs the error and the loop retries
            // at once, without the 25 s sleep.
            this.dmConnectionThread = new Thread(delegate()
            {
                while (this.isDmConnecting && !this.shutDownRequested)
                {
                    try
                    {
                        this.ConnectThreadActions();
                        Thread.Sleep(25000);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error while connecting to DM", ex);
                    }
                }
            })
            {
                IsBackground = true,
                Name = "DeviceManager connection"
            };
            // Both culture settings of the new thread come from the calling thread's
            // CurrentCulture. The other thread-start methods in this class do the same.
            this.dmConnectionThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.dmConnectionThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.dmConnectionThread.Start();
        }

        /// <summary>
        /// Voting pace: votes are polled every 2 s, while capability and broadcast polling slow to
        /// every 40 s.
        /// </summary>
        private void setInVotingTimers()
        {
            requestVotesTimer = REQUEST_VOTES_DEFAULT_TIME;
            mobiPresentTimer = MOBI_PRESENT_IN_VOTING_TIME;
            broadcastSessionTimer = BROADCAST_IN_VOTING_TIME;
        }

        /// <summary>
        /// Idle pace, applied when voting ends: votes every 3 s, capabilities every 10 s, broadcast
        /// every 7 s.
        /// </summary>
        private void setDefaultTimers()
        {
            requestVotesTimer = REQUEST_VOTES_IDLE_TIME;
            mobiPresentTimer = MOBI_PRESENT_DEFAULT_TIME;
            broadcastSessionTimer = BROADCAST_DEFAULT_TIME;
        }
        /// <summary>
        /// Runs one handshake. The handshake succeeds when the version reply has a VersionInfo node
        /// and the end-class and subscribe steps throw no exception; a reply without
        /// SuccessfulRequest or SrsCapabilities still counts as success. On success it sets
        /// isConnected, stops the connection loop and publishes FlowDeviceManagerConnectedMessage
        /// synchronously.
        /// </summary>
        private void ConnectThreadActions()
        {
            var success = false;
            // Turns on request and reply logging for the handshake only. The last line of the
            // method resets it to false whether or not the handshake worked.
            this.LogDmTraffic = true;
            log.Debug("Connecting to DM...");
            try
            {
                // If SendDmMessage returns null, SelectSingleNode throws here, and the outer catch
                // logs the attempt as a failed connection.
                var xml = SendRequestVersionMessage();
                if (xml.SelectSingleNode("/srs/VersionInfo") != null)
                {
                    success = true;
                    log.Debug("Connected to DM!");
                }
                else
                {
                    log.Debug("Cant connect to DM!!");
                }
              
                if (success)
                {
                    try
                    {
                        // Only an exception clears success here, for example from a null reply. A
                        // reply without SuccessfulRequest leaves success true.
                        xml = this.SendEndClassMessage();
                        if (xml.SelectSingleNode("/srs/SuccessfulRequest") != null)
                        {
                            log.Debug("End class successful");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Xml retrun did not contain SuccessfulRequest, indicating Error from DM
                        success = false;
                        log.Warn("Unrecognized response from DM [" + xml + "]", ex);
                    }
                }
                
                if (success)
                {
                    try
                    {
                        xml = this.SendSubscribeMessage();
                        if (xml.SelectSingleNode("/srs/SrsCapabilities ") != null)
                        {
                            try
                            {
                                // A missing node or attribute throws and is only logged.
                                // isMobiViewPresent and isTextSupported then keep their previous
                                // values, and success stays true. supportsNumeric and supportsSma
                                // are only written to the log.
                                var graphicCaps = xml.SelectSingleNode("/srs/SrsCapabilities/graphicCaps").Attributes["isAvailable"].Value == "true";
                                var supportsNumeric = xml.SelectSingleNode("/srs/SrsCapabilities/receiverCaps/isNumericSupported").InnerText == "true";
                                var supportsSma = xml.SelectSingleNode("/srs/SrsCapabilities/receiverCaps/isSmaSupported").InnerText == "true";
                                var supportsShortAnswer = xml.SelectSingleNode("/srs/SrsCapabilities/receiverCaps/isShortAnswerSupported").InnerText == "true";
                                // Assigning the property subscribes or removes the feedback
                                // handlers when the value changes.
                                isMobiViewPresent = graphicCaps;
                                isTextSupported = supportsShortAnswer;
                                log.Debug("Subscribe succesful, ready for starting a class (mobiViewPresent=" + graphicCaps
                                   + ", supportsNumeric=" + supportsNumeric + ", supportsSma=" + supportsSma + ", supportsShortAnswer=" + supportsShortAnswer + ")");
                            }
                            catch (Exception ex)
                            {
                                log.Error("Error parsing capabilities", ex);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Xml retrun did not contain SuccessfulRequest, indicating Error from DM
                        success = false;
                        log.Warn("Unrecognized response from DM [" + xml + "]", ex);
                    }
                }
            }
            catch (System.Exception e)
            {
                success = false;
                log.Warn("Failed to connect to DM: " + e.Message);
            }
            if (success)
            {
                // Clearing isDmConnecting ends the Connect loop once its current 25 s sleep is
                // over.
                this.isConnected = true;
                this.isDmConnecting = false;
                this.messageRouter.HandleMessage(new FlowDeviceManagerConnectedMessage());
            }
            this.LogDmTraffic = default(Boolean);
        }


        /// <summary>
        /// Each of these helpers sends a fixed message to service 0 and returns the parsed reply,
        /// or null when SendDmMessage gets no answer.
        /// </summary>
        private XmlDocument SendRequestVersionMessage()
        {
            return this.SendDmMessage("<request-device-manager-version class=\"garvino.dm.deviceapi.xml.messages.RequestDeviceManagerVersionMessage\" serviceid=\"0\"/>");
        }

        private XmlDocument SendEndClassMessage()
        {
            return this.SendDmMessage("<end-class class=\"garvino.dm.deviceapi.xml.messages.EndClassMessage\" serviceid=\"0\"/>");
        }

        private XmlDocument SendEnableMobiReportsMessage()
        {
            return this.SendDmMessage("<enable-mobi-reports class=\"garvino.dm.deviceapi.xml.messages.EnableDeviceManagerMobiReportsMessage\" serviceid=\"0\"/>");
        }

        private XmlDocument SendRequestServiceListMessage()
        {
            return this.SendDmMessage("<request-servicelist class=\"garvino.dm.deviceapi.xml.messages.RequestServiceListMessage\" serviceid=\"0\"/>");
        }

        private XmlDocument SendSubscribeMessage()
        {
            return this.SendDmMessage("<subscribe class=\"garvino.dm.deviceapi.xml.messages.SubscribeMessage\" serviceid=\"0\"/>");
        }

        private XmlDocument SendPauseVotingMessage()
        {
            return this.SendDmMessage("<pause-voting class=\"garvino.dm.deviceapi.xml.messages.PauseVotingMessage\" serviceid=\"0\"/>");
        }

        private XmlDocument SendEndVotingMessage()
        {
            return this.SendDmMessage("<end-voting class=\"garvino.dm.deviceapi.xml.messages.EndVotingMessage\" serviceid=\"0\"/>");
        }

        private XmlDocument SendResumeVotingMessage()
        {
            return this.SendDmMessage("<resume-voting class=\"garvino.dm.deviceapi.xml.messages.ResumeVotingMessage\" serviceid=\"0\"/>");
        }

        private XmlDocument StartSessionWhitStudents(string par)
        {
            return this.SendDmMessage("<start-class class=\"garvino.dm.deviceapi.xml.messages.StartClassWithSessionConfigMessage\" serviceid=\"0\"><roster class=\"garvino.dm.deviceapi.xml.Roster\" type=\"K12\">" + par + "</roster><config class=\"garvino.dm.deviceapi.xml.SessionConfiguration\" closedSession=\"false\" selfPaced=\"false\" broadcast=\"Flow\" classId=\"Flow\" ping=\"true\"/></start-class>");
        }
        #endregion


        #region Threads

        /// <summary>
        /// Thread used to receive devices' joins and forward them to the
        /// controller.
        /// </summary>
        private void startDmRequestJoinsThread()
        {
            // Returns while the previous joins thread is still running, so repeated session starts
            // with restart=true do not add more pollers.
            if (this.dmRequestJoinsThread != null && this.dmRequestJoinsThread.ThreadState != ThreadState.Stopped)
            {
                return;
            }
            this.dmRequestJoinsThread = new Thread(delegate()
            {
                while (!this.shutDownRequested)
                {
                    // Sleeps before each request, so the first joins poll runs requestJoinsTimer
                    // ms after the thread starts. Failures, including a null reply, are logged
                    // inside RequestJoins or here, and the loop goes on.
                    Thread.Sleep(this.requestJoinsTimer);
                    try
                    {
                        if (this.isConnected)
                        {
                            RequestJoins();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error handling DeviceManager input", ex);
                    }
                }
            })
            {
                IsBackground = true,
                Name = "DeviceManager joins"

            };
            this.dmRequestJoinsThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.dmRequestJoinsThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.dmRequestJoinsThread.Start();

            
        }

        /// <summary>
        /// Thread used to receive devices' votes and forward them to the
        /// controller.
        /// </summary>
        private void startDmRequestVotesThread()
        {
            if (this.dmRequestVotesThread != null && this.dmRequestVotesThread.ThreadState != ThreadState.Stopped)
            {
                return;
            }
            this.dmRequestVotesThread = new Thread(delegate()
            {
                while (!this.shutDownRequested)
                {
                    // requestVotesTimer is read again on each pass, so setInVotingTimers and
                    // setDefaultTimers change the pace from the next cycle on.
                    Thread.Sleep(this.requestVotesTimer);
                    try
                    {
                        if (this.isConnected)
                        {
                            RequestVotes();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error handling DeviceManager input", ex);
                    }
                }
            })
            {
                IsBackground = true,
                Name = "DeviceManager votes"

            };
            this.dmRequestVotesThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.dmRequestVotesThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.dmRequestVotesThread.Start();
        }


        /// <summary>
        /// Thread used to check which devices are connected to the PC and forward
        /// the information to the controller.
        /// </summary>
        private void startDmBroadcastSessionThread()
        {
            if (this.dmBroadcastSessionThread != null && this.dmBroadcastSessionThread.ThreadState != ThreadState.Stopped)
            {
                return;
            }
            this.dmBroadcastSessionThread = new Thread(delegate()
            {
                while (!this.shutDownRequested)
                {
                    // Unlike the other pollers, this one requests first and sleeps afterwards, so
                    // channel info is fetched as soon as the thread starts, provided isConnected
                    // is already true.
                    try
                    {
                        if (this.isConnected)
                        {
                            this.BroadcastSessionInfo();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error handling DeviceManager input", ex);
                    }
                    Thread.Sleep(this.broadcastSessionTimer);
                }
            })
            {
                IsBackground = true,
                Name = "DeviceManager broadcast"
            };
            this.dmBroadcastSessionThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.dmBroadcastSessionThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.dmBroadcastSessionThread.Start();
        }

        /// <summary>
        /// Thread used to check wether the Device Manager instance has a PRS slide present.
        /// </summary>
        private void startDmMobiPresentThread()
        {
            if (this.dmMobiPresentThread != null && this.dmMobiPresentThread.ThreadState != ThreadState.Stopped)
            {
                return;
            }
            this.dmMobiPresentThread = new Thread(delegate()
            {
                while (!this.shutDownRequested)
                {
                    // Polls capabilities so that isMobiViewPresent follows the DM while connected:
                    // every 10 s when idle and every 40 s during voting.
                    Thread.Sleep(this.mobiPresentTimer);
                    try
                    {
                        if (this.isConnected)
                        {
                            this.RequestMobiPresent();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error handling DeviceManager input", ex);
                    }
                }
            })
            {
                IsBackground = true,
                Name = "DeviceManager mobi present"
            };
            this.dmMobiPresentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.dmMobiPresentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            this.dmMobiPresentThread.Start();
        }
        #endregion


        #region IDeviceManager methods
        /// <summary>
        /// This method will send a Start class message to the Device manager.  If the restart flag is true, this will
        /// cause it to create new dmRequestVotesThread, dmRequestJoinsThread, and dmBroadcastSessionThread
        /// </summary>
        /// <param name="session"></param>
        /// <param name="restart"></param>
        public void StartSession(FlowSession session, bool restart)
        {
            // Without a connection, this only publishes a not-found DmSessionInfoMessage. Nothing
            // is queued for later.
            if (this.isConnected)
            {
                // Mobi reports are enabled and given 500 ms before the class is started. The reply
                // is not checked.
                this.SendEnableMobiReportsMessage();
                Thread.Sleep(500);

                var found = false;
                var retries = 0;
                // Up to three attempts, retried only when SendStartSessionToDm throws. A null or
                // unsuccessful reply does not throw, so it ends the loop after one try.
                while (!found && retries < 3)
                {
                    try
                    {
                        this.SendStartSessionToDm(session, restart);
                        found = true;
                    }
                    catch (Exception e)
                    {
                        log.Error(@"Error starting session", e);
                        retries++;
                    }
                }
            }
            else
            {
                this.messageRouter.HandleMessage(new DmSessionInfoMessage()
                {
                    Channel = "No DM found",
                    Name = "DeviceManager not found",
                    DeviceManagerFound = false
                });
            }
        }

        //Sends a start class message to devaice manager
        private void SendStartSessionToDm(FlowSession session, bool restart, bool isSelfPaced = false)
        {
            // Builds and sends start-class. It first resets per-session state: the channel list,
            // the flow-receiver flag and the question numbering. Question numbers in feedback
            // therefore restart at 1.
            var doc = new XmlDocument();
            this.ChannelsAndDevices = new List<KeyValuePair<String, String>>();
            this.prsReceiverPresent = false;
            questionIds = new System.Collections.Generic.List<Guid>();

            var startClass = doc.CreateElement("start-class");
            startClass.SetAttribute("class", "garvino.dm.deviceapi.xml.messages.StartClassWithSessionConfigMessage");
            startClass.SetAttribute("serviceid", "0");

            var roster = doc.CreateElement("roster");
            roster.SetAttribute("class", "garvino.dm.deviceapi.xml.Roster");
            roster.SetAttribute("type", "HE");
            // After BroadcastSessionInfo has seen more than one channel in a reply, the roster is
            // sent with no responders.
            if (!this.multipleReceiversDetected)
            {
                var responderId = 1;
                foreach (FlowStudent student in session.RosterStudents)
                {
                    var iResponder = doc.CreateElement("IResponder");
                    iResponder.SetAttribute("class", "Responder");
                    iResponder.SetAttribute("fname", "FirstName");
                    iResponder.SetAttribute("lname", "LastName");
                    // Only device ids made entirely of hex digits are sent, trimmed to their last
                    // 6 characters: "0078D94C" becomes "78D94C", while "0x0078D94C" fails the hex
                    // test and gives an empty clickerId. Responder ids count from 1 in roster
                    // order, and the names are fixed placeholder text.
                    iResponder.SetAttribute("clickerId", this.OnlyHexInString(student.DeviceId) ? this.TrimSerial(student.DeviceId) : string.Empty);
                    iResponder.SetAttribute("cornerstoneId", string.Empty);
                    iResponder.SetAttribute("id", responderId.ToString());
                    responderId++;
                    roster.AppendChild(iResponder);
                }
            }
            startClass.AppendChild(roster);

            var config = doc.CreateElement("config");
            config.SetAttribute("class", "garvino.dm.deviceapi.xml.SessionConfiguration");
            config.SetAttribute("closedSession", "false");
            // isSelfPaced is true only when StartTest restarts the class.
            config.SetAttribute("selfPaced", isSelfPaced ? "true" : "false");
            config.SetAttribute("broadcast", "Flow");
            config.SetAttribute("classId", "Flow");
            config.SetAttribute("responderJoinsAbsentFromRoster", "true");
            config.SetAttribute("ping", "true");
            startClass.AppendChild(config);


            doc.AppendChild(startClass);

            // A null reply is ignored here. SendDmMessage has already handled that case and may
            // have published a not-found notice.
            var dm_answer = this.SendDmMessage(doc);
            if (dm_answer != null)
            {
                if (dm_answer.SelectSingleNode("/srs/SuccessfulRequest") != null)
                {
                    // StartTest and EndTest pass restart=false, so their class restarts keep using
                    // the pollers that are already running.
                    if (restart)
                    {
                        this.startDmRequestJoinsThread();
                        this.startDmRequestVotesThread();
                        this.startDmMobiPresentThread();
                        this.startDmBroadcastSessionThread();
                    }

                    // StartQuestion(null) starts the placeholder question or the self-registration
                    // prompt. It also clears _internalIDs, which is why StartTest stores its ids
                    // only after restarting the class.
                    this.StartQuestion(null);
                    if (this._endSessionCallback != null)
                    {
                        this._endSessionCallback();
                    }

                    // Runs after the callback. SessionController is resolved from the container on
                    // every call.
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().doLoadSessionOperations();
                }
                else
                {
                    // A reply without SuccessfulRequest is reported in the same way as a missing
                    // DM.
                    this.messageRouter.HandleMessage(new DmSessionInfoMessage()
                    {
                        Channel = "No DM!",
                        Name = "DeviceManager not found",
                        DeviceManagerFound = false
                    });
                }
            }
        }


        /// <summary>
        /// this method allows for waiting to send a callback to the control
        /// </summary>
        /// <param name="callback"></param>
        public void EndSessionWithCallback(Action callback)
        {
            // The callback does not run when this method returns. It runs after the next
            // successful start-class, because EndSession itself only starts reconnecting.
            this._endSessionCallback = callback;
            this.EndSession();
        }
        
        public void EndSession()
        {
            log.Debug("Ending session...");
            // Clearing isConnected makes the pollers and the question methods go idle. The new
            // connection thread's handshake then sends end-class and sets isConnected again; no
            // end-class is sent here directly.
            this.isConnected = false;
            this.Connect();
            this.isEndingSession = false;
            this.dmEndSessionThread = null;
        }

        public void BlockSession()
        {
            // Sends pause-voting. Errors, including a null reply that makes SelectSingleNode
            // throw, are only logged. Nothing is published.
            var xml = new XmlDocument();
            try
            {
                xml = SendPauseVotingMessage();

                if (xml.SelectSingleNode("/srs/SuccessfulRequest") != null)
                {
                    log.Debug("Block session successful");
                }
            }
            catch (Exception ex)
            {
                // Xml retrun did not contain SuccessfulRequest, indicating Error from DM
                log.Warn("Unrecognized response from DM [" + xml + "]", ex);
            }
        }

        private void RequestMobiPresent()
        {
            // Asks for capabilities again and updates isMobiViewPresent from graphicCaps. When
            // parsing fails, the previous value stays.
            XmlDocument xml = null;
            try
            {
                xml = this.SendDmMessage("<request-capabilities class=\"garvino.dm.deviceapi.xml.messages.RequestCapabilitiesMessage\" serviceid=\"0\"/>");
                if (xml.SelectSingleNode("/srs/SrsCapabilities ") != null)
                {
                    var graphicCaps = false;
                    try
                    {
                        graphicCaps = xml.SelectSingleNode("/srs/SrsCapabilities/graphicCaps").Attributes["isAvailable"].Value == "true";
                        this.isMobiViewPresent = graphicCaps;
                        log.Debug("request-capabilities succesful (mobiViewPresent=" + graphicCaps + ")");
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error parsing capabilities", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Xml retrun did not contain SuccessfulRequest, indicating Error from DM
                log.Warn("Unrecognized response from DM [" + xml + "]", ex);
            }
        }

        public void ResumeSession()
        {
            // Counterpart of BlockSession that sends resume-voting. Failures are only logged.
            var xml = new XmlDocument();
            try
            {
                xml = SendResumeVotingMessage();

                if (xml.SelectSingleNode("/srs/SuccessfulRequest") != null)
                {
                    log.Debug("Resume session successful");
                }
            }
            catch (Exception ex)
            {
                // Xml retrun did not contain SuccessfulRequest, indicating Error from DM
                log.Warn("Unrecognized response from DM [" + xml + "]", ex);
            }
        }

        /// <summary>
        /// Joins answer texts with ":;". For a multiple-select question every answer is listed; for
        /// other types only correct ones. With A (correct), B and C (correct), a multiple-choice
        /// question gives "A:;C" and a multiple-select one gives "A:;B:;C". With no correct answer
        /// the result is empty.
        /// </summary>
        private string checkCorrectAnswer(FlowQuestionDefinition question)
        {
            var ans = string.Empty;
            foreach (FlowAnswer a in question.Answers)
            {
                if (a.IsCorrect || question.QuestionType == QuestionType.MultipleSelect)
                {
                    if (ans.Length > 0) ans += ":;";
                    ans += a.Answer;
                }
            }
            return ans;
        }

        private string checkQuestionType(FlowQuestionDefinition question, bool test)
        {
            var qType = question.QuestionType;
            // Without short-answer support, every type except true/false collapses to multiple
            // choice. Numeric with isTextSupported false therefore gives "MULTIPLE_CHOICE", and
            // short answer with support gives "ESSAY" for a single question or "SHORT_ANSWER" in a
            // test. A type not listed in the switch gives an empty string.
            if (!this.isTextSupported && qType != QuestionType.TrueFalse && qType != QuestionType.MultipleChoice)
            {
                qType = QuestionType.MultipleChoice;
            }

            var result = string.Empty;

            switch (qType)
            {
                case QuestionType.TrueFalse:
                    result = "TRUE_FALSE";
                    break;
                case QuestionType.MultipleChoice:
                    result = "MULTIPLE_CHOICE";
                    break;
                case QuestionType.MultipleSelect:
                    result = "MULTIPLE_CHOICE";
                    break;
                case QuestionType.ShortAnswer:
                    result = test ? "SHORT_ANSWER" : "ESSAY";
                    break;
                case QuestionType.Numeric:
                    result = "NUMERIC";
                    break;
                case QuestionType.Unsupported:
                    result = test ? "SHORT_ANSWER" : "ESSAY";
                    break;
                case QuestionType.ConstructedResponse:
                    result = test ? "SHORT_ANSWER" : "ESSAY";
                    break;
            }


            return result;
        }

        private string checkNumChoices(FlowQuestionDefinition question)
        {
            // Answer count as text, so "0" for a question with no answers.
            return (question.Answers.Count.ToString());
        }

        private string checkAlphaNumeric(FlowQuestionDefinition question)
        {
            // Numeric format is forced only while self-registration runs without text support.
            // Otherwise UseLetters picks "ALPHA" or "NUMERIC".
            if (!this.isTextSupported && this.selfRegisterInProgress)
            {
                return "NUMERIC";
            }
            return (question.UseLetters ? "ALPHA" : "NUMERIC");
        }

        /// <summary>
        /// Builds one feedback-event holding every response for a question, numbered as
        /// getQuestionNumber numbers it. The foreach casts each element to FlowResponse, so the
        /// array must hold only FlowResponse objects.
        /// </summary>
        private XmlDocument getQuestionFeedbackXML(int questionNumber, ITeachingSessionResponse[] responses)
        {
            var xml = new XmlDocument();

            var questionFeedback = xml.CreateElement("feedback-event");
            questionFeedback.SetAttribute("class", "garvino.dm.deviceapi.xml.messages.FeedbackEventMessage");
            questionFeedback.SetAttribute("serviceid", "0");
            questionFeedback.SetAttribute("questionNumber", questionNumber.ToString());

            foreach (FlowResponse r in responses)
            {
                var responseFeedback = xml.CreateElement("responseEventFeedback");
                responseFeedback.SetAttribute("clickerId", r.TeachingSessionStudent.DeviceId);
                responseFeedback.SetAttribute("studentId", r.TeachingSessionStudent.Student.StudentId);
                responseFeedback.SetAttribute("fname", r.TeachingSessionStudent.Student.FirstName);
                responseFeedback.SetAttribute("lname", r.TeachingSessionStudent.Student.LastName);
                responseFeedback.SetAttribute("isCorrect", r.IsCorrectResponse ? "true" : "false");
                responseFeedback.SetAttribute("vote", r.Response);
                questionFeedback.AppendChild(responseFeedback);
            }

            xml.AppendChild(questionFeedback);
            return (xml);
        }

        /// <summary>
        /// Same fields as the per-question feedback, for a single changed response wrapped in
        /// response-feedback.
        /// </summary>
        private XmlDocument getResponseFeedbackXML(FlowResponse response)
        {
            var xml = new XmlDocument();

            var responseFeedback = xml.CreateElement("response-feedback");
            responseFeedback.SetAttribute("class", "garvino.dm.deviceapi.xml.messages.ResponseEventFeedbackMessage");
            responseFeedback.SetAttribute("serviceid", "0");

            var feedback = xml.CreateElement("feedback");
            feedback.SetAttribute("clickerId", response.TeachingSessionStudent.DeviceId);
            feedback.SetAttribute("studentId", response.TeachingSessionStudent.Student.StudentId);
            feedback.SetAttribute("fname", response.TeachingSessionStudent.Student.FirstName);
            feedback.SetAttribute("lname", response.TeachingSessionStudent.Student.LastName);
            feedback.SetAttribute("isCorrect", response.IsCorrectResponse ? "true" : "false");
            feedback.SetAttribute("vote", response.Response);
            responseFeedback.AppendChild(feedback);

            xml.AppendChild(responseFeedback);
            return (xml);
        }

        private XmlDocument getTestXmlDocument(FlowTestDefinition test)
        {
            var xml = new XmlDocument();
            // Resets TestModels so that only this test's versions are used to map votes.
            TestModels = new List<FlowTestModel>();
            var startTest = xml.CreateElement("start-voting");
            startTest.SetAttribute("class", "garvino.dm.deviceapi.xml.messages.StartVotingMessage");
            startTest.SetAttribute("serviceid", "0");
            startTest.SetAttribute("cache", "false");

            var tests = xml.CreateElement("tests");
            tests.SetAttribute("class", "java.util.ArrayList");
            // A test without versions gets one named "1" with the order 0..n-1. The version is
            // added to the caller's definition, so a later call finds it there.
            if (test.TestModels.Count == 0)
            {
                var i = 0;
                var model = new FlowTestModel { TestName = "1" };
                foreach (FlowQuestionDefinition question in test.QuestionDefinitions)
                {
                    model.QuestionOrder.Add(i++);
                }
                test.TestModels.Add(model);
            }
            if (test.ShuffleQuestions)
            {
                // Every version is recorded in TestModels in send order, so a vote carrying
                // version v is looked up in TestModels[v-1] by RequestVotes.
                foreach (FlowTestModel model in test.TestModels)
                {
                    TestModels.Add(model);
                    var current_test = xml.CreateElement("ITest");
                    current_test.SetAttribute("class", "garvino.dm.deviceapi.xml.Test");

                    // tests.AppendChild below moves this same node, so in the sent document each
                    // ITest sits only under tests.
                    startTest.AppendChild(current_test);

                    //Set question order
                    foreach (int index in model.QuestionOrder)
                    {
                        // Each order entry is an index into the caller's internal id list. With
                        // order [2,0,1] and ids ["a","b","c"], questions c, a and b are sent with
                        // ids "2", "0" and "1".
                        var internalQuestionID = this._internalIDs[index];
                        //Find question
                        foreach (FlowQuestionDefinition question in test.QuestionDefinitions)
                        {
                            if (question.InternalId != internalQuestionID) continue;
                            var q = question.Clone();
                            var questionXml = this.getTestQuestionXmlElement(q, xml, index.ToString());
                            current_test.AppendChild(questionXml);
                        }
                    }
                    tests.AppendChild(current_test);
                }
            }
            else
            {
                // Without shuffling, one ITest holds the questions in definition order, with their
                // internal ids as ids. TestModels stays empty, so RequestVotes maps qNum - 1
                // straight into _internalIDs.
                var current_test = xml.CreateElement("ITest");
                current_test.SetAttribute("class", "garvino.dm.deviceapi.xml.Test");
                startTest.AppendChild(current_test);

                foreach (FlowQuestionDefinition currentQuestionDefinition in test.QuestionDefinitions)
                {
                    var questionXml = this.getTestQuestionXmlElement(currentQuestionDefinition, xml, currentQuestionDefinition.InternalId);
                    current_test.AppendChild(questionXml);
                }
                tests.AppendChild(current_test);
            }

            startTest.AppendChild(tests);

            xml.AppendChild(startTest);

            return (xml);
        }

        private XmlElement getTestQuestionXmlElement(FlowQuestionDefinition currentQuestionDefinition, XmlDocument doc, string questionId)
        {
            var questionDefinition = doc.CreateElement("IQuestion");
            questionDefinition.SetAttribute("class", "Question");
            // Test questions always pass test=true here, so short-answer-like types are sent as
            // SHORT_ANSWER.
            questionDefinition.SetAttribute("choices", this.checkNumChoices(currentQuestionDefinition));
            questionDefinition.SetAttribute("fmt", this.checkAlphaNumeric(currentQuestionDefinition));
            questionDefinition.SetAttribute("type", this.checkQuestionType(currentQuestionDefinition, true));
            questionDefinition.SetAttribute("ans", this.checkCorrectAnswer(currentQuestionDefinition));
            questionDefinition.SetAttribute("qstem", "stem");
            questionDefinition.SetAttribute("id", questionId);
            questionDefinition.SetAttribute("timeAllowed", "-1");
            questionDefinition.SetAttribute("allRequiredForCorrect", "false");
            questionDefinition.SetAttribute("isTemporary", "true");
            // The choice list is left out when the question has no answers.
            if (currentQuestionDefinition.Answers.Count != 0)
            {
                var qChoices = doc.CreateElement("qchoices");
                qChoices.SetAttribute("class", "java.util.ArrayList");
                var j = 0;
                foreach (FlowAnswer answer in currentQuestionDefinition.Answers)
                {
                    var questionChoice = doc.CreateElement("IQuestionChoice");
                    questionChoice.SetAttribute("class", "Choice");
                    // credit is the answer's PercentValue, and order is its 0-based position in
                    // the answer list.
                    questionChoice.SetAttribute("credit", answer.PercentValue.ToString());
                    questionChoice.SetAttribute("order", j.ToString());
                    questionChoice.SetAttribute("stem", answer.Answer);
                    qChoices.AppendChild(questionChoice);
                    j++;
                }
                questionDefinition.AppendChild(qChoices);
            }

            return questionDefinition;
        }


        private XmlDocument getQuestionXmlDocument(FlowQuestion question)
        {
            // Single-question form: an empty tests list, followed by one question element directly
            // under start-voting.
            var xml = new XmlDocument();
            var startVoting = xml.CreateElement("start-voting");
            startVoting.SetAttribute("class", "garvino.dm.deviceapi.xml.messages.StartVotingMessage");
            startVoting.SetAttribute("serviceid", "0");
            startVoting.SetAttribute("cache", "false");
            var tests = xml.CreateElement("tests");
            tests.SetAttribute("class", "java.util.ArrayList");
            startVoting.AppendChild(tests);
            var questionXml = this.getQuestionXmlElement(question, xml);
            startVoting.AppendChild(questionXml);
            xml.AppendChild(startVoting);

            return (xml);
        }

        private XmlElement getQuestionXmlElement(FlowQuestion question, XmlDocument doc)
        {
            // question.Question is cast to FlowQuestionDefinition, so it must be one. The type
            // goes out with test=false, so short-answer-like types become ESSAY.
            var q = (FlowQuestionDefinition)question.Question;
            var questionDefinition = doc.CreateElement("question");
            questionDefinition.SetAttribute("class", "Question");
            questionDefinition.SetAttribute("choices", this.checkNumChoices(q));
            questionDefinition.SetAttribute("fmt", this.checkAlphaNumeric(q));
            questionDefinition.SetAttribute("type", this.checkQuestionType(q, false));
            questionDefinition.SetAttribute("ans", this.checkCorrectAnswer(q));
            questionDefinition.SetAttribute("qstem", "stem");
            // StartQuestion adds this id to _internalIDs just before the call, so the id sent is
            // "1". An id not in the list would give IndexOf -1, so "0".
            var questionId = question.getQuestionDefinition().InternalId;
            // Receivers report a vote's qNum as the id sent here, and RequestVotes maps it back
            // through _internalIDs[qNum - 1], so the id is the question's position there.
            questionDefinition.SetAttribute("id", (this._internalIDs.IndexOf(questionId) + 1).ToString());
            questionDefinition.SetAttribute("timeAllowed", "-1");
            questionDefinition.SetAttribute("allRequiredForCorrect", "false");
            questionDefinition.SetAttribute("isTemporary", "true");
            var qChoices = doc.CreateElement("qchoices");
            qChoices.SetAttribute("class", "java.util.ArrayList");
            // Choices are listed only for these five types. For other types an empty qchoices
            // element is still sent.
            if (q.QuestionType == QuestionType.TrueFalse || q.QuestionType == QuestionType.MultipleChoice
                || q.QuestionType == QuestionType.MultipleSelect || q.QuestionType == QuestionType.ShortAnswer
                || q.QuestionType == QuestionType.Numeric)
            {
                var j = 0;
                foreach (FlowAnswer answer in q.Answers)
                {
                    var questionChoice = doc.CreateElement("IQuestionChoice");
                    questionChoice.SetAttribute("class", "Choice");
                    questionChoice.SetAttribute("credit", answer.PercentValue.ToString());
                    questionChoice.SetAttribute("order", j.ToString());
                    questionChoice.SetAttribute("stem", answer.Answer);
                    qChoices.AppendChild(questionChoice);
                    j++;
                }
            }

            questionDefinition.AppendChild(qChoices);

            return (questionDefinition);
        }

        #endregion
        #region DeviceManagerListeners
        public void HandleDeleteResultsMessage(DeleteResultsMessage msg)
        {
            // Subscribed only while isMobiViewPresent is true. Asks the DM to drop all session
            // data and ignores the reply.
            this.SendDmMessage("<clear-session-data class=\"garvino.dm.deviceapi.xml.messages.ClearSessionDataMessage\" serviceid=\"0\"/>");
        }

        public void HandleDeletedQuestionMessage(DeletedQuestionMessage msg)
        {
            // Question numbers follow questionIds, so a removal shifts later questions down. With
            // [g1, g2, g3], deleting g2 sends questionNumber 2, and g3 is numbered 2 from then on.
            // A question that is not in the list gives 0, and nothing is sent.
            var questionNumber = this.getQuestionNumber(msg.DeletedQuestion.Id);
            if (questionNumber == 0) return;
            lock (this.questionIds)
            {
                this.questionIds.RemoveAt(questionNumber - 1);
            }
            this.SendDmMessage("<clear-question-data class=\"garvino.dm.deviceapi.xml.messages.ClearQuestionDataMessage\" questionNumber=\"" + questionNumber + "\" serviceid=\"0\"/> ");
        }

        public void HandleUpdateInfoAndCorrectQuestions(UpdateInfoAndCorrectQuestions msg)
        {
            // Skipped while disconnected or without a graphical display, and when the message
            // carries no question.
            if (!this.isConnected || !this.isMobiViewPresent || msg.updatedQuestion == null)
            {
                return;
            }

            ITeachingSessionResponse[] responses;
            // The responses are copied into an array under a lock on the collection, so the send
            // thread works on a snapshot rather than the live collection.
            lock (msg.updatedQuestion.StudentResponses)
            {
                responses = new ITeachingSessionResponse[msg.updatedQuestion.StudentResponses.Count];
                msg.updatedQuestion.StudentResponses.CopyTo(responses, 0);
            }
            if (responses == null)
            {
                return;
            }

            // The DM call runs on its own background thread, so the router's caller does not wait
            // for it. A question missing from questionIds is sent as question number 0.
            var th = new Thread(delegate()
                {
                    var questionNumber = this.getQuestionNumber(msg.updatedQuestion.Id);
                    this.SendDmMessage(this.getQuestionFeedbackXML(questionNumber, responses));
                })
            {
                IsBackground = true,
                Name = "DeviceManager send stats thread"
            };
            th.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            th.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            th.Start();
        }


        /// <summary>
        /// Linear search that returns the 1-based position of the question in questionIds, or 0
        /// when it is absent.
        /// </summary>
        private int getQuestionNumber(Guid questionId)
        {
            lock (this.questionIds)
            {
                for (var i = 0; i < this.questionIds.Count; i++)
                {
                    if (this.questionIds[i] == questionId)
                    {
                        return i + 1;
                    }
                }
            }
            return (0);
        }

        public void HandleFlowResponseUpdatedMessage(FlowResponseUpdatedMessage msg)
        {
            // Unlike the per-question handler, this sends synchronously on the thread that
            // delivers the message.
            if (!this.isConnected || !this.isMobiViewPresent)
            {
                return;
            }
            this.SendDmMessage(this.getResponseFeedbackXML(msg.updatedResponse));
        }
        #endregion

        #region Question Interact
        public void StartQuestion(FlowQuestion question = null)
        {
            // Does nothing while disconnected, so no question is sent and no state changes.
            if (!this.isConnected)
            {
                return;
            }

            // Cleared on every start. For a real question it ends up holding only that question's
            // id.
            this._internalIDs = new List<string>();
            if (question == null)
            {
                // With no question given, the self-registration prompt is sent again if it is
                // active; otherwise the placeholder below is sent.
                if (selfRegisterInProgress)
                {
                    StartSelfRegister();
                }
                else
                {
                    // Placeholder vote: a ten-choice lettered multiple-choice question, A to J,
                    // with id 1. Votes on it still arrive through RequestVotes.
                    this.SendDmMessage("<start-voting class=\"garvino.dm.deviceapi.xml.messages.StartVotingMessage\" serviceid=\"0\" cache=\"false\"><tests class=\"java.util.ArrayList\" /><question class=\"Question\" choices=\"10\" fmt=\"ALPHA\" type=\"MULTIPLE_CHOICE\" ans=\"\" qstem=\"N0T_@_QU3$T!0N_T0_R3P0RT\" id=\"1\" timeAllowed=\"-1\" allRequiredForCorrect=\"false\" isTemporary=\"true\"><qchoices class=\"java.util.ArrayList\"><IQuestionChoice class=\"Choice\" credit=\"0\" order=\"0\" stem=\"A\" /><IQuestionChoice class=\"Choice\" credit=\"0\" order=\"1\" stem=\"B\" /><IQuestionChoice class=\"Choice\" credit=\"0\" order=\"2\" stem=\"C\" /><IQuestionChoice class=\"Choice\" credit=\"0\" order=\"3\" stem=\"D\" /><IQuestionChoice class=\"Choice\" credit=\"0\" order=\"4\" stem=\"E\" /><IQuestionChoice class=\"Choice\" credit=\"0\" order=\"5\" stem=\"F\" /><IQuestionChoice class=\"Choice\" credit=\"0\" order=\"6\" stem=\"G\" /><IQuestionChoice class=\"Choice\" credit=\"0\" order=\"7\" stem=\"H\" /><IQuestionChoice class=\"Choice\" credit=\"0\" order=\"8\" stem=\"I\" /><IQuestionChoice class=\"Choice\" credit=\"0\" order=\"9\" stem=\"J\" /></qchoices></question></start-voting>");
                }
            }
            else
            {
                if (selfRegisterInProgress)
                {
                    // Self-registration is left without its own placeholder, because the real
                    // question replaces it.
                    EndSelfRegister(false);
                }
                this._internalIDs.Add(question.getQuestionDefinition().InternalId);
                this.TestModels = new List<FlowTestModel>();
                lock (this.questionIds)
                {
                    // questionIds is not reset here. A question's number is therefore its position
                    // among the questions started since the last start-class.
                    this.questionIds.Add(question.Id);
                }
                var message = this.getQuestionXmlDocument(question);
                this.SendDmMessage(message);
                // The vote poll switches to the 2 s voting pace, and capability and broadcast
                // polling slow to 40 s.
                this.setInVotingTimers();
            }
        }

        public void EndQuestion(FlowQuestion question)
        {
            this.EndVoting();
        }

        private void EndVoting()
        {
            if (!this.isConnected) return;
            try
            {
                // Timers return to idle pace before the DM call, so they are reset even when
                // end-voting fails.
                this.setDefaultTimers();
                var xml = this.SendEndVotingMessage();

                // Follow-up work runs only on a SuccessfulRequest reply. A null reply throws and
                // is logged as a warning.
                if (xml.SelectSingleNode("/srs/SuccessfulRequest") != null)
                {
                    log.Debug("End voting successful");
                    this._internalIDs = new List<string>();
                    // With self-registration enabled in configuration, the self-registration
                    // prompt is restarted; otherwise the placeholder question is sent.
                    if (FlowBaseConfig.EnableSelfRegister)
                    {
                        EndSelfRegister(false);
                        StartSelfRegister();
                    }
                    else
                    {
                        StartQuestion(null);
                    }
                }
            }
            catch (Exception)
            {
                log.Warn("Problem trying to end voting");
            }
        }

        /// <summary>
        /// This method starts a test
        /// </summary>
        /// <param name="test"></param>
        public void StartTest(FlowTestDefinition test, List<string> internalIDs)
        {
            // Does nothing while disconnected.
            if (!this.isConnected) return;

            // When a receiver with a "flow" channel was seen, the class is ended and restarted as
            // self-paced, 500 ms apart, before the test is sent. The existing pollers are reused.
            if (prsReceiverPresent)
            {
                SendEndClassMessage();
                Thread.Sleep(500);
                FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
                SendStartSessionToDm(session, false, true);
            }

            // Save internal ID order for student response lookup
            this._internalIDs = internalIDs;
            // The ids are stored only after the restart above, because the restart's
            // StartQuestion(null) clears _internalIDs. The caller's list is kept by reference, and
            // getTestXmlDocument reads it for shuffled tests.
            var message = this.getTestXmlDocument(test);
            this.SendDmMessage(message);
            this.setInVotingTimers();
        }

        /// <summary>
        /// This method ends a test
        /// </summary>
        public void EndTest()
        {
            // The restart in StartTest cleared prsReceiverPresent, so this branch runs only if a
            // broadcast since then saw a flow channel. In that case the class is restarted as not
            // self-paced before voting ends.
            if (prsReceiverPresent)
            {
                SendEndClassMessage();
                Thread.Sleep(500);
                FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
                SendStartSessionToDm(session, false);
            }

            EndVoting();
        }
        #endregion

        #region SendMessagesToRS
        private FlowDeviceType getDeviceType(string dmDeviceType)
        {
            // Matching ignores case. "cps" and "cps ir" both give Cpsir, and "response_card" gives
            // CPS. Any other value gives (FlowDeviceType)(-1).
            switch (dmDeviceType.ToLower())
            {
                case "prs":
                    return FlowDeviceType.Prs;
                case "cps":
                    return FlowDeviceType.Cpsir;
                case "cps ir":
                    return FlowDeviceType.Cpsir;
                case "response_card":
                    return FlowDeviceType.CPS;
                case "cpsrf":
                    return FlowDeviceType.Cpsrf;
                default:
                    return (FlowDeviceType)(-1);
            }
        }

        /// <summary>
        /// This method is called peridically by the dmRequestJoinsTimer.
        /// It sends a request-joins message in the form of an XML document
        /// to the Device Manager every requestJoinsTimer MS.  It then receives
        /// an XML document containing an array of participants and their device
        /// information.
        /// </summary>
        public void RequestJoins()
        {
            // The session is fetched once for the PING check, but the participant check below
            // resolves the controller again.
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            var xml = new XmlDocument();
            var request_joins = xml.CreateElement("request-joins");
            request_joins.SetAttribute("class", "garvino.dm.deviceapi.xml.messages.RequestJoinsMessage");
            request_joins.SetAttribute("serviceid", "0");
            xml.AppendChild(request_joins);
            // A null reply makes the srs check throw, and an unparsable reply comes back as an
            // empty document without an srs element. Both cases end as a logged warning.
            XmlDocument doc = this.SendDmMessage(xml);

            try
            {
                if (doc.SelectSingleNode("/srs") == null)
                {
                    throw new InvalidDataException();
                }                

                // Each Join must carry serial, type, studentId and joinType attributes, plus padID
                // when studentId is empty. A missing one throws and ends processing of the rest of
                // this reply.
                foreach (XmlNode currentNode in doc.SelectNodes("/srs/Join"))
                {
                    var device = new FlowDevice();
                    var student = new FlowStudent();
                    var shouldAdd = false;

                    // get device ID; log says the following: Mobi1=0x0078D94C
                    device.DeviceId = TrimSerial(currentNode.Attributes["serial"].Value);
                    device.DeviceInfo.Type = getDeviceType(currentNode.Attributes["type"].Value);

                    // Student id order of preference: studentId in upper case, then padID as
                    // given, then the trimmed serial. An empty studentId and padID with serial
                    // "0078D94C" gives "78D94C".
                    if (currentNode.Attributes["studentId"].Value != string.Empty)
                    {
                        student.StudentId = currentNode.Attributes["studentId"].Value.ToUpper();
                    }
                    else if (currentNode.Attributes["padID"].Value != string.Empty)
                    {
                        student.StudentId = currentNode.Attributes["padID"].Value;
                    }
                    else
                    {
                        student.StudentId = device.DeviceId;
                    }

                    // A PING counts only when IsParticipantInSessionByDeviceId returns 0 for the
                    // device. A CONFIRMATION always counts.
                    if (currentNode.Attributes["joinType"].Value == "PING" && session.IsParticipantInSessionByDeviceId(device.DeviceId) == 0)
                    {
                        shouldAdd = true;
                    }
                    if (currentNode.Attributes["joinType"].Value == "CONFIRMATION")
                    {
                        shouldAdd = true;
                    }

                    // In either case, a device that already has a participant is not announced
                    // again. Joins are published synchronously through the router.
                    if (shouldAdd && ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetParticipantByDeviceId(device.DeviceId) == null)
                    {
                        var participant = new FlowParticipant
                                          {
                                              FlowDevice = device,
                                              Student = student,
                                              DefaultId = student.StudentId,
                                              IsMatched = null
                                          };
                        participant.ChangeParticipantStatusToConnected();
                        this.messageRouter.HandleMessage(new ParticipantJoinsMessage() { participant = participant });
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Requestjoins thread exception [" + doc + "]", ex);
            }
        }
        /// <summary>
        /// Used to trim a clicker serial number or 4 bytes.  This is used because DM uses a
        /// 6 byte number to represent the serial number, while the actual serial number is only 4 bytes.
        /// This results in a 8 character string representing the serial number, where only the last 6 
        /// characters are significant.
        /// </summary>
        /// <param name="deviceSerial"></param>
        private string TrimSerial(string deviceSerial)
        {
            // Null stays null, and a serial shorter than 6 characters comes back unchanged.
            if (deviceSerial == null)
            {
                return null;
            }
            if (deviceSerial.Length < DEVICE_SERIAL_LENGTH)
            { // Should not happen
                return deviceSerial;
            }
            // Count() counts characters just as Length does. The 10-character "0x0078D94C" is cut
            // from index 4, giving "78D94C".
            return deviceSerial.Substring(deviceSerial.Count() - DEVICE_SERIAL_LENGTH);
        }

        /// <summary>
        /// This method is the DeviceManagerClient's implementation of the BroadCastSessionInfo function.
        /// It handles communication between MobiView and the Device Manager.  This function asks the
        /// Device Manager for the active devices on the coputer and communicates them to MobiView
        /// </summary>
        public void BroadcastSessionInfo()
        {
            var xml = new XmlDocument();
            var broadcastSessionInfo = xml.CreateElement("request-broadcast");
            broadcastSessionInfo.SetAttribute("class", "garvino.dm.deviceapi.xml.messages.RequestBroadcastMessage");
            broadcastSessionInfo.SetAttribute("serviceid", "0");
            xml.AppendChild(broadcastSessionInfo);
            // No reply ends the call quietly. SendDmMessage has already reported the missing DM.
            var doc = this.SendDmMessage(xml);
            if (doc == null)
            {
                return;
            }
            try
            {
                // All three lists collect one attribute from every BroadcastInfo node. They line
                // up by index only when each node carries Primary, Secondary and Name. Secondary
                // is indexed with the same j.
                var primary_devices = doc.SelectNodes("/srs/BroadcastInfo/@Primary");
                var secondary_devices = doc.SelectNodes("/srs/BroadcastInfo/@Secondary");
                var channels = doc.SelectNodes("/srs/BroadcastInfo/@Name");
                var uiString = string.Empty;
                var found = false;
                // Nothing is updated when the name and primary counts differ, or when the lists
                // are empty.
                if (primary_devices != null && (channels != null && (channels.Count == primary_devices.Count)))
                {
                    this.ChannelsAndDevices = new List<KeyValuePair<String, String>>();
                    for (var j = 0; j < primary_devices.Count; j++)
                    {
                        var deviceName = primary_devices[j].Value;
                        // A non-blank secondary is appended, so primary "P1" with secondary "S1"
                        // gives "P1, S1".
                        if (secondary_devices[j].Value.Trim() != string.Empty)
                        {
                            deviceName = deviceName + ", " + secondary_devices[j].Value;
                        }
                        // ChannelsAndDevices is rebuilt on every broadcast, so it holds only the
                        // channels of this reply. Once it has more than one entry,
                        // multipleReceiversDetected is set.
                        this.ChannelsAndDevices.Add(new KeyValuePair<string, string>(channels[j].Value, deviceName));
                        // Entries are prepended, so the text lists channels in reverse reply
                        // order. For X with "P1" then Y with no device, the text grows "X: P1, "
                        // then "Y, X: P1, ", and is trimmed below to "Y, X: P1".
                        if (string.IsNullOrEmpty(deviceName))
                        {
                            uiString = channels[j].Value + ", " + uiString;
                        }
                        else
                        {
                            uiString = channels[j].Value + ": " + deviceName + ", " + uiString;
                        }
                        
                        // Only this line sets prsReceiverPresent. It stays set until the next
                        // start-class clears it.
                        if (channels[j].Value.ToLower().Contains("flow"))
                        {
                            this.prsReceiverPresent = true;
                        }
                        found = true;
                    }
                    
                    if (found)
                    {
                        // Removes the trailing ", ". found is true only when the loop ran at least
                        // once, so the separator is always there to remove.
                        uiString = uiString.Remove(uiString.Length - 2);
                        this.messageRouter.HandleMessage(new DmSessionInfoMessage()
                            {
                                Channel = uiString,
                                DeviceManagerFound = true,
                                ChannelsAndDevices = ChannelsAndDevices
                            });
                    }

                    if (this.ChannelsAndDevices != null && this.ChannelsAndDevices.Count > 1 )
                    {
                        this.multipleReceiversDetected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the reply and leaves the previous channel state
                // partly or fully in place.
                log.Warn("BroadcastSessioninfo exception [" + doc.ToString() + "]", ex);
            }
        }

        /// <summary>
        /// This is the thread-like method used to collect the device's vote. It uses the 
        /// Device Manager's Request-Responses function.
        /// </summary>
        public void RequestVotes()
        {
            // start long poll
            var xml = new XmlDocument();
            var request_responses = xml.CreateElement("request-responses");
            request_responses.SetAttribute("class", "garvino.dm.deviceapi.xml.messages.RequestResponsesMessage");
            request_responses.SetAttribute("serviceid", "0");
            xml.AppendChild(request_responses);
            // The reply lists every pending response. A null reply or one without an srs root
            // throws inside the try and is only logged. A missing attribute or an unparsable
            // number also throws, which skips the rest of that reply.
            var doc = this.SendDmMessage(xml);
            
            try
            {
                if (doc.SelectSingleNode("/srs") == null)
                {
                    throw new InvalidDataException();
                }

                foreach (XmlNode currentNode in doc.SelectNodes("/srs/Response"))
                {
                    var devId = TrimSerial(currentNode.Attributes["serial"].Value);
                    var vote = currentNode.Attributes["vote"].Value;

                    // Unknown devices are announced as new connected participants before their
                    // vote is handled.
                    FlowParticipant participant = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetParticipantByDeviceId(devId);
                    if (participant == null)
                    {
                        // if no name show device id
                        participant = new FlowParticipant();
                        var fd = new FlowDevice();
                        fd.DeviceInfo.Type = getDeviceType(currentNode.Attributes["type"].Value);

                        fd.DeviceId = devId;

                        participant.FlowDevice = fd;
                        participant.ChangeParticipantStatusToConnected();

                        // A vote longer than one character is treated as an id and used as the
                        // student id.
                        if (vote.Length > 1)
                        {
                            participant.Student.StudentId = vote;
                        }
                        else
                        {
                            var clickerId = string.Empty;
                            var defaultID = string.Empty;
                            // For a single-character vote, studentId supplies both ids when
                            // present.
                            if (currentNode.Attributes["studentId"].Value != string.Empty)
                            {
                                clickerId = currentNode.Attributes["studentId"].Value;
                                defaultID = currentNode.Attributes["studentId"].Value;

                            }
                            // With self-registration enabled, padID and then a non-empty vote
                            // override the clicker id. For vote "3", studentId "" and padID "P7",
                            // the clicker id ends as "3" and the default id as "".
                            if (FlowBaseConfig.EnableSelfRegister)
                            {
                                //Could be a group response
                                if (currentNode.Attributes["padID"].Value != string.Empty)
                                {
                                    clickerId = currentNode.Attributes["padID"].Value;
                                    defaultID = currentNode.Attributes["studentId"].Value;
                                }
                                //Could be in homework slide
                                if (currentNode.Attributes["vote"].Value != string.Empty)
                                {
                                    clickerId = currentNode.Attributes["vote"].Value;
                                    defaultID = currentNode.Attributes["studentId"].Value;
                                }
                            }
                            
                            participant.Student.StudentId = clickerId;
                            participant.DefaultId = defaultID;
                        }

                        this.messageRouter.HandleMessage(new ParticipantJoinsMessage() { participant = participant });

                    }
                    else if (!participant.IsVisible)
                    {
                        // A known participant that is not visible is passed back for clicker
                        // matching. Its vote is still processed below.
                        ApplicationContainer.Instance.ResolveConcrete<SessionController>().CheckClickerMatching(participant);
                    }

                    var sessionStatus = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status;

                    // During assisted registration, votes are not forwarded as responses. An
                    // unmatched participant only triggers a registration message.
                    if (sessionStatus == FlowSessionStatus.AssistedRegistration)
                    {
                        if (participant.IsMatched == null)
                        {
                            this.messageRouter.HandleMessage(new ParticipantRegistrationMessage() { DeviceId = devId });
                        }
                    }
                    else
                    {
                        if (this.selfRegisterInProgress)
                        {
                            // While self-registration runs, each vote also goes out as a
                            // SelfRegistryMessage. The response below is still published.
                            this.messageRouter.HandleMessage(new SelfRegistryMessage() { Msg = vote, DeviceId = devId });
                        }

                        var internalId = "0";
                        if (sessionStatus == FlowSessionStatus.End || sessionStatus == FlowSessionStatus.End)
                        {
                            // Ended session: qNum 3 maps to index 2, and qNum 0 to index 0. An
                            // index beyond the list leaves internalId at "0".
                            var qNumber = int.Parse(currentNode.Attributes["qNum"].Value);
                            // Indexes in internalIDs list start at 0, so reduce 1 when calculating index
                            var qIndex = qNumber == 0 ? qNumber : qNumber - 1;
                            if (qIndex < this._internalIDs.Count)
                            {
                                internalId = this._internalIDs[qIndex];
                            }
                        }else if(sessionStatus == FlowSessionStatus.Voting || sessionStatus == FlowSessionStatus.TestVoting || sessionStatus == FlowSessionStatus.TestQuestionVoting){
			                // Several versions: version v picks TestModels[v-1], and qNum picks a
			                // position in that version's order. With version 2, qNum 1 and order
			                // [2,0,1], the id is _internalIDs[2].
			                if( this.TestModels.Count > 1 )
			                {
				                var version = int.Parse(currentNode.Attributes["version"].Value);
				                var model = this.TestModels[version-1];
				                internalId = this._internalIDs[model.QuestionOrder.ElementAt(int.Parse(currentNode.Attributes["qNum"].Value)-1)];
			    	        }else{
				                // Indexes in internalIDs list start at 0, so reduce 1 when calculating index
				                var qIndex = int.Parse(currentNode.Attributes["qNum"].Value)-1;
				                // One version maps qNum through its order. With no versions, as
				                // for a single question or an unshuffled test, qNum 1 maps to
				                // _internalIDs[0].
				                internalId = this._internalIDs[this.TestModels.Count == 1 ? this.TestModels[0].QuestionOrder.ElementAt(qIndex) : qIndex];
			                }
                        }
                        // Statuses other than those handled above send internalId "0".
                        this.messageRouter.HandleMessage(new ResponseReceivedMessage()
                                                         {
                                                             DeviceId = devId,
                                                             Response = vote,
                                                             InternalId = internalId
                                                         });
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("RequestVotes thread exception [" + doc + "]", ex);
                // if command has failed, error is only sent to logger
            }
        }

        public void LoadSession()
        {
            // Reuses EndSession: the connection is dropped and the handshake runs again.
            this.EndSession();
           
        }

        public void DetectDevices()
        {
            // Same effect as LoadSession: it reconnects and, with it, runs the handshake again.
            this.EndSession();
        }

        public void StartSelfRegister()
        {
            // The flag is set before the prompt is sent, so later StartQuestion(null) calls resend
            // this prompt rather than the placeholder.
            selfRegisterInProgress = true;
            if (isTextSupported)
            {
                // With text support, the prompt is a one-choice short-answer question. Otherwise
                // it is a numeric-format multiple-choice question with choices A to J. Both use id
                // 1 and timeAllowed 9999.
                SendDmMessage(
                    @"<start-voting class=""garvino.dm.deviceapi.xml.messages.StartVotingMessage"" serviceid=""0"" cache=""false""><tests class=""java.util.ArrayList"" /><question class=""Question"" choices=""1"" fmt=""ALPHA"" type=""SHORT_ANSWER"" ans="""" qstem=""N0T_@_QU3$T!0N_T0_R3P0RT"" id=""1"" timeAllowed=""9999"" allRequiredForCorrect=""false"" isTemporary=""true""><qchoices class=""java.util.ArrayList""><IQuestionChoice class=""Choice"" credit=""0"" order=""0"" stem="""" /></qchoices></question></start-voting>");
            }
            else
            {
                SendDmMessage(
                    @"<start-voting class=""garvino.dm.deviceapi.xml.messages.StartVotingMessage"" serviceid=""0"" cache=""false""><tests class=""java.util.ArrayList"" /><question class=""Question"" choices=""1"" fmt=""NUMERIC"" type=""MULTIPLE_CHOICE"" ans="""" qstem=""N0T_@_QU3$T!0N_T0_R3P0RT"" id=""1"" timeAllowed=""9999"" allRequiredForCorrect=""false"" isTemporary=""true""><qchoices class=""java.util.ArrayList""><IQuestionChoice class=""Choice"" credit=""0"" order=""0"" stem=""A"" /><IQuestionChoice class=""Choice"" credit=""0"" order=""1"" stem=""B"" /><IQuestionChoice class=""Choice"" credit=""0"" order=""2"" stem=""C"" /><IQuestionChoice class=""Choice"" credit=""0"" order=""3"" stem=""D"" /><IQuestionChoice class=""Choice"" credit=""0"" order=""4"" stem=""E"" /><IQuestionChoice class=""Choice"" credit=""0"" order=""5"" stem=""F"" /><IQuestionChoice class=""Choice"" credit=""0"" order=""6"" stem=""G"" /><IQuestionChoice class=""Choice"" credit=""0"" order=""7"" stem=""H"" /><IQuestionChoice class=""Choice"" credit=""0"" order=""8"" stem=""I"" /><IQuestionChoice class=""Choice"" credit=""0"" order=""9"" stem=""J"" /></qchoices></question></start-voting>");
            }
        }

        public void EndSelfRegister(bool startDummy)
        {
            // Only the flag changes here. A prompt already running on the DM stays until the next
            // start-voting or end-voting.
            selfRegisterInProgress = false;
            if (startDummy)
            {
                // With the flag now cleared, StartQuestion(null) sends the lettered placeholder
                // question.
                StartQuestion(null);
            }
        }

        #endregion

        #region Messages


        /// <summary>
        /// Sends an arbitrary xml message
        /// </summary>
        /// <param name="payload">Parameter which contains the messages as a string</param>
        /// <returns>The function returns an XMLDOcument object</returns>
        public override XmlDocument SendDmMessage(string payload)
        {
            // Returns null when no reply arrives. Callers that call SelectSingleNode on the result
            // without a null check throw, and each one catches and logs that.
            XmlDocument doc = null;
            string response = null;

            var maxNumberOfRetries = 2;

            try
            {

                if (this.webClient == null)
                {
                    // Targets the local machine on the configured DM port.
                    this.webClient = new TcpWebClient("127.0.0.1", FlowBaseConfig.CurrentDeviceManagerPort);
                    this.webClient.enableDMConnectionCloseWorkaround = true;
                }

                if (this.LogDmTraffic)
                {
                    log.Debug("Sending DM request [" + payload + "]");
                }

                // The lock covers the whole retry loop, so other callers wait through every retry
                // and pause.
                lock (this.webClientLock)
                {
                    // Each exception uses one of two attempts and adds a 500 ms pause. An
                    // unreachable DM is abandoned after two failed calls.
                    while (response == null && maxNumberOfRetries != 0)
                    {
                        try
                        {
                            var beforeCall = DateTime.Now;
                            response = this.webClient.UploadString("xmlmsg=" + payload);
                            // print a warning if the call took too long!
                            var callDuration = DateTime.Now - beforeCall;

                            // Calls that take 5 s or more are logged at Info with the payload. The
                            // duration is measured again for the message, so the printed value can
                            // be slightly larger.
                            if (callDuration.TotalSeconds >= 5)
                            {
                                log.Info("**** DM call took " + (DateTime.Now - beforeCall).TotalSeconds + " seconds ******" + payload+
                                         "****************************************************");
                            }
                        }
                        catch (Exception)
                        {
                            maxNumberOfRetries--;
                            log.Debug("Web error while communicating with DeviceManager - will try again. " + maxNumberOfRetries + " retries left");
                            Thread.Sleep(500);
                        }
                    }
                }

                if (this.LogDmTraffic)
                {
                    log.Debug("Got DM response [" + response + "]");
                }

                if (response != null)
                {
                    // If the reply is not well-formed XML, Load throws. The catch logs the raw
                    // text and this empty document is returned, so callers find no srs element
                    // rather than a null result.
                    doc = new XmlDocument();
                    doc.Load(new StringReader(response));
                    // A successful reply re-arms the missing-DM notice for the next outage.
                    this.ShowNotification = true;
                }
                else if (this.ShowNotification)
                {
                    // First failure after a success: listeners are told that no DM was found and a
                    // system notification is shown. Later failures stay silent until a reply
                    // arrives.
                    this.messageRouter.HandleMessage(new DmSessionInfoMessage()
                                                     {
                                                         Channel = string.Empty,
                                                         DeviceManagerFound = false,
                                                         ChannelsAndDevices = null
                                                     });

                    var nc = ApplicationContainer.Instance.ResolveConcrete<INotificationCenter>();

                    nc.ShowMessage(
                        "sc_notification_no_dm",
                        10,
                        nc.HARDWARE_ICON,
                        NotificationType.System,
                        (int) DateTime.Now.TimeOfDay.TotalSeconds);
                    
				    log.Debug("Device manager software not found!");
                    ShowNotification = false;
                }
            }
            catch (Exception ex)
            {
                // Only the error and any raw reply are logged here. doc keeps whatever value it
                // had at the moment of the failure.
                log.Error("Error sending message to DM", ex);
                if (response != null)
                {
                    log.Error("From response:" + response.ToString());
                }
            }
            return (doc);
        }


        private bool OnlyHexInString(string test)
        {
            // Null or empty input is not hex.
            if (string.IsNullOrEmpty(test))
            {
                return false;
            }
            // The pattern demands that the whole string be hex digits: "78D94C" passes, and
            // "0x0078D94C" fails on the x.
            return Regex.IsMatch(test, @"\A\b[0-9a-fA-F]+\b\Z");
        }

        /// <summary>
        /// The explicit interface member calls the base class's Connect, not the public Connect
        /// above that starts the polling connection thread.
        /// </summary>
        bool ISrsManager.Connect()
        {
            return base.Connect();
        }


        void ISrsManager.Disconnect()
        {
            // Delegates straight to the base class. The threads and flags of this class are left
            // as they are.
            base.Disconnect();
        }

        #endregion Message
    }
}
