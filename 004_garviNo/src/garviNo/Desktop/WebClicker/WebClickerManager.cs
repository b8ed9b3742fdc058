/*
 * Connects a desktop teaching session to browser-based students, through a SignalR hub and, when
 * one is set, a local self host. Desktop events arrive as router messages: session and question
 * changes, self-paced tests, screenshots and constructed-response images. The handlers turn them
 * into web messages, sent to all students or to one connection. Going the other way, hub callbacks
 * deliver JSON that is decoded and dispatched to the join, unjoin, vote and annotation handlers,
 * which route desktop messages back. Connection maps, vote history, annotation history and the
 * last persistent-state message of each type are kept so that a late or returning student can be
 * brought up to date. The hub connects lazily through EnsureStarted, only after preferences and a
 * session code are available, and every hub call goes through UseHub, which serializes calls and
 * rebuilds a failed connection.
 */
namespace garviNo.Desktop.WebClicker
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using garviNo.Cornerstone.Configuration;
    using garviNo.Cornerstone.Domain;
    using garviNo.Cornerstone.Domain.Entities;
    using garviNo.Cornerstone.Domain.Repositories;
    using garviNo.Cornerstone.DomainLibrary;
    using garviNo.Cornerstone.Messaging;
    using garviNo.Cornerstone.Services.ServiceModel;
    using garviNo.Cornerstone.Utility;
    using garviNo.Desktop.Annotation;
    using garviNo.Desktop.Messages;
    using garviNo.Desktop.SRS;
    using garviNo.Device.DeviceMessages;
    using garviNo.ExamViewContent;
    using QuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType;
    using garviNo.ExamViewHTMLConverter;
    using Lightwave.Core;
    using Microsoft.AspNet.SignalR.Client;
    using Newtonsoft.Json.Linq;
    using PufferFish.Core;
    using ServiceStack.Text;
    using global::SteamPunk.HostSystemUtility;
    using SteamPunkMessaging;
    using Srs.Core;

    /// <summary>
    /// Hub callbacks and router handlers read and change the same maps. Each shared collection is
    /// therefore locked on itself. Where two are nested, recordedVotes is taken before
    /// studentByConnectionId, and persistentStateMessages before sendLock.
    /// </summary>
    public class WebClickerManager : IWebClickerManager
    {
        /// <summary>
        /// Ten seconds bounds each hub Task.Wait. It also bounds the DNS and TCP phases of one
        /// reachability probe together, and the wait for a stopping connection while UseHub
        /// recovers.
        /// </summary>
        private const int hubWaitMillis = 10000;
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(WebClickerManager));
        /// <summary>
        /// Both are null whenever there is no usable connection. EnsureStarted only tests hubProxy,
        /// so any failure path must null hubProxy to force a rebuild.
        /// </summary>
        private HubConnection hubConnection;
        private IHubProxy hubProxy;

        /// <summary>
        /// Null until ISessionControlManager delivers a code. It is sent as the hub query string
        /// and as the AttachTeacher argument, and IsWebAllowed is false while it is null or empty.
        /// </summary>
        private string sessionCode;
        /// <summary>
        /// currentQuestion is the open verbal question, or null between questions and during
        /// self-paced tests. previousQuestion keeps the last one so a resume can reopen it.
        /// currentSmaSession is set only while a self-paced session runs.
        /// </summary>
        private ITeachingSessionQuestion currentQuestion;
        private ITeachingSession currentSmaSession;
        private ITeachingSessionQuestion previousQuestion;

        /// <summary>
        /// The two connection maps mirror each other and are changed together under the lock on
        /// studentByConnectionId. After a successful join, a student is mapped from one connection
        /// only, because JoinWithDesktopSession drops any older connection of the same student.
        /// </summary>
        private Dictionary<ITeachingSessionStudent, string> connectionIdByStudent = new Dictionary<ITeachingSessionStudent, string>();
        private Dictionary<string, ITeachingSessionStudent> studentByConnectionId = new Dictionary<string, ITeachingSessionStudent>();
        /// <summary>
        /// Each student's annotation history, appended by every annotation message and emptied by a
        /// clear-all. It is replayed to the student's connection on join. Unjoin and disconnect
        /// leave it in place, so a rejoin gets the same drawing back.
        /// </summary>
        private Dictionary<ITeachingSessionStudent, List<IAnnotationMetaCommand>> studentAnnotations = new Dictionary<ITeachingSessionStudent, List<IAnnotationMetaCommand>>();
        /// <summary>
        /// Each student's votes, at most one entry per question Order, built from view updates. The
        /// entries are replayed to joining or resumed clients, and their Status feeds the
        /// per-student result messages.
        /// </summary>
        private Dictionary<ITeachingSessionStudent, List<PreviousVoteWebMessage>> recordedVotes = new Dictionary<ITeachingSessionStudent, List<PreviousVoteWebMessage>>();
        /// <summary>
        /// Holds the verbal-question vote history while a self-paced test runs, so the test starts
        /// with an empty history. It is restored and set back to null when the test completes.
        /// </summary>
        private Dictionary<ITeachingSessionStudent, List<PreviousVoteWebMessage>> preSelfPacedRecordedVotes;
        /// <summary>
        /// Keyed by concrete message type, so only the latest message of each persistent type is
        /// kept. A joining student receives these in Order, so the newest state is applied last.
        /// </summary>
        private Dictionary<Type, PersistentStatePayload> persistentStateMessages = new Dictionary<Type, PersistentStatePayload>();
        /// <summary>
        /// The latest downsized screenshot, re-sent to students each time a verbal question starts.
        /// </summary>
        private LessonImageWebMessage currentLessonImageMessage;

        /// <summary>
        /// startLock guards building the connection. sendLock serializes all hub use. Code that
        /// needs both takes sendLock first, matching UseHub, which holds sendLock while
        /// EnsureStarted takes startLock.
        /// </summary>
        private readonly object startLock = new object();
        private readonly object sendLock = new object();
        /// <summary>
        /// Whether students are told correct or incorrect. Verbal questions take it from teacher
        /// preferences, self-paced tests from their start message, and both the end handlers and
        /// vote status updates read it.
        /// </summary>
        private bool sendScores;

        private ISrsSessionController srsSessionController;
        /// <summary>
        /// Only incremented under the persistentStateMessages lock. Each increment gives a strictly
        /// rising Order, e.g. three persistent sends get Orders 1, 2 and 3.
        /// </summary>
        private int persistentMessageCount;
        private IPersistenceSessionManager persistenceSessionManager;
        private IMobileSettingsRepository mobileSettingsRepository;
        /// <summary>
        /// Per-host probe results with the time of the probe. IsHostReachable reuses an entry for
        /// 120 seconds.
        /// </summary>
        private Dictionary<string, HostReachabilityResult> hostReachabilityCache = new Dictionary<string, HostReachabilityResult>();
        /// <summary>
        /// True between the start and end of a non-self-paced session. Together with
        /// currentSmaSession, it decides whether a late session code or a preference change should
        /// connect the hub right away.
        /// </summary>
        private bool isTmaSessionActive;
        private ILicenseManager licenseManager;
        private bool prefsAllowWebStudents;
        private IMessageRouter messageRouter;
        /// <summary>
        /// The first Start reads AllowWebStudents from the repository once. Later changes only
        /// arrive through the MobileSettingsTranslator event registered in the constructor.
        /// </summary>
        private bool hasLoadedPrefs;

        /// <summary>
        /// Upper bound for anonymous pad ids handed out on join. A candidate pad id must lie in
        /// 1..maxStudentsInSession.
        /// </summary>
        private int maxStudentsInSession;
        private bool isEnabled;

        /// <summary>
        /// When EnableWebClicker is false, nothing else is resolved and no handler is registered.
        /// All other fields keep their defaults, and Start returns without doing anything.
        /// </summary>
        public WebClickerManager()
        {
            isEnabled = ApplicationContainer.Instance.ResolveConcrete<IHostSettings>().EnableWebClicker;

            if (isEnabled)
            {
                this.maxStudentsInSession = ApplicationContainer.Instance.ResolveConcrete<IApplication>().MaxStudentsInSession;

                this.messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                this.messageRouter.AddHandler<SessionStateChangeMessage>(HandleSessionStateChangeMessage);
                this.messageRouter.AddHandler<StartVerbalQuestionMessage>(this.HandleStartVerbalQuestionMessage);
                this.messageRouter.AddHandler<StartSelfPacedTestResultMessage>(this.HandleStartSelfPacedTestResultMessage);
                this.messageRouter.AddHandler<EndVerbalQuestionMessage>(this.HandleEndVerbalQuestionMessage);
                this.messageRouter.AddHandler<ScreenshotCapturedMessage>(HandleScreenshotCapturedMessage);
                this.messageRouter.AddHandler<ShuttingdownMessage>(HandleShuttingdownMessage);
                this.messageRouter.AddHandler<SelfPacedTestStateChangeMessage>(this.HandleSelfPacedTestStateChangeMessage);
                this.messageRouter.AddHandler<ResumeVerbalQuestionMessage>(this.HandleResumeVerbalQuestionMessage);
                this.messageRouter.AddHandler<EndSelfPacedTestCompleteMessage>(HandleEndSelfPacedTestCompleteMessage);
                this.messageRouter.AddHandler<StudentDisconnectMessage>(HandleStudentDisconnectMessage);
                this.messageRouter.AddHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
                this.messageRouter.AddHandler<StartConstructedResponseDeviceMessage>(HandleStartConstructedResponseMessage);
                this.messageRouter.AddHandler<EndConstructedResponseDeviceMessage>(HandleEndConstructedResponseMessage);
                this.messageRouter.AddHandler<LockAllStudentsDeviceMessage>(HandleLockAllStudentsMessage);

                this.persistenceSessionManager = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>();
                this.mobileSettingsRepository = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>();

                this.srsSessionController = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();

                this.licenseManager = ApplicationContainer.Instance.ResolveConcrete<ILicenseManager>();
                // Keeps prefsAllowWebStudents current whenever mobile settings are translated. If
                // web access has just become allowed while a session is running, the hub is
                // connected and the teacher attached, so students can join mid-session without
                // waiting for the next session start.
                MobileSettingsTranslator.OnEntityTranslated += (prefs) =>
                    {
                        this.prefsAllowWebStudents = prefs.AllowWebStudents;

                        if (this.IsWebAllowed)
                        {
                            if (isTmaSessionActive || currentSmaSession != null)
                            {
                                if (EnsureStarted())
                                {
                                    UseHub(() =>
                                        {
                                            hubProxy.Invoke("AttachTeacher", sessionCode).Wait(hubWaitMillis);
                                            // The code is stored as hub state. Stop and the
                                            // end-of-session detach read it back as the
                                            // DetachTeacher argument.
                                            hubProxy["SessionId"] = sessionCode;
                                        });
                                }
                            }
                        }
                    };
            }
        }

        /// <summary>
        /// All four must hold. For example, enabled and licensed with students allowed but no
        /// session code yet gives false: hub calls are skipped, while the local self host still
        /// receives every message.
        /// </summary>
        private bool IsWebAllowed
        {
            get { return this.isEnabled && this.licenseManager.EnableCloudDevice && this.prefsAllowWebStudents && !String.IsNullOrEmpty(sessionCode); }
        }

        /// <summary>
        /// Uses a fast path without the lock when a proxy exists. Otherwise, under startLock, it
        /// calls Start up to five times and sleeps 500 ms after each failed attempt, so five
        /// failures cost 2.5 s of sleeping plus each Start's own probe and connect time. A false
        /// result makes callers skip the hub work. Start re-enters startLock on the same thread,
        /// which Monitor allows.
        /// </summary>
        private bool EnsureStarted()
        {
            bool started = this.hubProxy != null;
            if (!started)
            {
                lock (startLock)
                {
                    int attempts = 0;
                    while (hubProxy == null && ++attempts <= 5)
                    {
                        Start();
                        if (this.hubProxy == null)
                        {
                            System.Threading.Thread.Sleep(500);
                        }
                    }

                    started = this.hubProxy != null;
                }
            }

            return started;
        }

        /// <summary>
        /// Works in three stages under startLock. Preferences are loaded once, a missing session
        /// code is requested, and only when a code exists is a connection attempted, after the
        /// web-access and Internet checks. A call made before the code arrives therefore connects
        /// nothing, and EnsureStarted sees no proxy.
        /// </summary>
        public void Start()
        {
            if (isEnabled)
            {
                lock (startLock)
                {
                    if (!hasLoadedPrefs)
                    {
                        this.persistenceSessionManager.DoTransactedWork(SessionType.ReadAndWrite, (session) =>
                            {
                                this.prefsAllowWebStudents = this.mobileSettingsRepository.GetMobileSettings().AllowWebStudents;
                            });

                        hasLoadedPrefs = true;
                    }

                    if (String.IsNullOrEmpty(sessionCode))
                    {
                        // Only the change from null counts as a first assignment, so a later code
                        // replaces sessionCode without reconnecting. When a session is already
                        // active, the handler calls Start again, which now reaches the connect
                        // stage.
                        ApplicationContainer.Instance.ResolveConcrete<ISessionControlManager>().OnSessionCodeReceived += (newSessionCode) =>
                            {
                                bool firstAssignment = sessionCode == null;
                                sessionCode = newSessionCode;
                                if (firstAssignment)
                                {
                                    if (isTmaSessionActive || currentSmaSession != null)
                                    {
                                        this.Start();
                                    }
                                }
                            };
                        ApplicationContainer.Instance.ResolveConcrete<ISessionControlManager>().GetSessionCodeAsync();
                    }
                    else
                    {
                        if (IsWebAllowed)
                        {
                            // The second host is probed only when the first fails. Each result is
                            // cached for 120 seconds, so repeated Start calls within that window
                            // skip the network wait.
                            if (!IsHostReachable("google.com", 80, hubWaitMillis) && !IsHostReachable("apple.com", 80, hubWaitMillis))
                            {
                                log.Warn("This machine appears to have no Internet connection - skipping Web Access features for now...");
                            }
                            else
                            {
                                try
                                {
                                    // This is process-wide. It raises the number of concurrent
                                    // HTTP connections per endpoint for every client in the
                                    // process, not only the hub.
                                    System.Net.ServicePointManager.DefaultConnectionLimit = 200;
                                    string uri = ApplicationContainer.Instance.ResolveConcrete<IHostSettings>().WebClickerUri;
                                    log.Debug("Connecting to Web Clicker Service at [" + uri + "] with querystring sessionCode=" + sessionCode);

                                    hubConnection = new HubConnection(uri, "sessionCode=" + sessionCode);
                                    // The proxy and its callbacks are set up before the connection
                                    // starts, because the SignalR .NET client does not accept new
                                    // hub proxies on a started connection. onMessageReceived
                                    // carries a JSON WebMessage, and onDisconnected carries the
                                    // connection id of a departed student.
                                    hubProxy = hubConnection.CreateHubProxy("SessionHub");

                                    hubProxy.On<string>("onMessageReceived", HandleWebMessageReceived);
                                    hubProxy.On<string>("onDisconnected", HandleClientDisconnected);

                                    // Task.Wait with a timeout returns false instead of throwing
                                    // when time runs out, so only a start that faults within ten
                                    // seconds reaches the catch.
                                    hubConnection.Start().Wait(hubWaitMillis);
                                    log.Debug("Connected to Web Clicker service");
                                }
                                catch (Exception e)
                                {
                                    // Stopping and nulling both fields leaves hubProxy null, which
                                    // is the signal EnsureStarted uses to try again. Errors from
                                    // Stop itself are ignored so the cleanup always finishes.
                                    log.Error("Failed to start web hub", e);
                                    if (hubConnection != null)
                                    {
                                        try
                                        {
                                            hubConnection.Stop();
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        hubConnection = null;
                                    }

                                    hubProxy = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a cached result when the last probe for this host is at most 120 seconds old.
        /// For example, a probe at t is reused at t+90 s and repeated at t+121 s. Every outcome of
        /// a fresh probe is cached, including failures and timeouts, so an unreachable host is not
        /// probed again for two minutes.
        /// </summary>
        private bool IsHostReachable(string host, int port, int timeout)
        {
            bool hostReachable = false;
            HostReachabilityResult cacheResult = null;
            if (hostReachabilityCache.TryGetValue(host, out cacheResult))
            {
                DateTime Time = DateTime.Now;
                TimeSpan span = Time.Subtract(cacheResult.Time);
                if (span.TotalSeconds <= 120)
                {
                    hostReachable = cacheResult.IsReachable;
                    log.Debug("Using cached IsHostReachable result of " + hostReachable + " for host " + host);
                    return hostReachable;
                }
                else
                {
                    // A stale entry gets its time refreshed before the probe, so the stored time
                    // and the stored result always describe the same probe.
                    cacheResult.Time = DateTime.Now;
                }
            }
            else
            {
                cacheResult = new HostReachabilityResult();
                hostReachabilityCache[host] = cacheResult;
                cacheResult.Time = DateTime.Now;
            }

            Socket socket = null;
            try
            {
                log.Debug("Checking host reachability for " + host);
                var stopwatch = new Stopwatch();
                stopwatch.Start();
                var ar = Dns.BeginGetHostEntry(host, null, null);
                // DNS resolution runs asynchronously so it can be abandoned after the timeout. A
                // slow lookup counts as unreachable.
                if (!ar.AsyncWaitHandle.WaitOne(timeout, true))
                {
                    cacheResult.IsReachable = false;
                    return false;
                }
                IPHostEntry he = Dns.EndGetHostEntry(ar);

                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                ar = socket.BeginConnect(he.AddressList, port, null, null);
                // The connect phase only gets what the DNS phase left. With a 10000 ms budget and
                // a 3000 ms lookup, connecting has 7000 ms, and Math.Max keeps the value at 0 or
                // above when the lookup used it all.
                timeout = Math.Max(timeout - (int)stopwatch.ElapsedMilliseconds, 0);
                if (!ar.AsyncWaitHandle.WaitOne(timeout, true))
                {
                    cacheResult.IsReachable = false;
                    return false;
                }
                socket.EndConnect(ar);
                cacheResult.IsReachable = socket.Connected;
                return socket.Connected;
            }
            catch
            {
                cacheResult.IsReachable = false;
                return false;
            }
            finally
            {
                // The socket only exists once DNS has succeeded. Close errors are ignored so they
                // cannot replace the result being returned.
                if (socket != null)
                {
                    try
                    {
                        socket.Close();
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void Stop()
        {
            // The send lock first, as UseHub takes it before EnsureStarted takes the start lock.
            lock (sendLock)
            lock (startLock)
            {
                try
                {
                    // DetachTeacher is only attempted when an attach stored a SessionId, and a
                    // failed detach is ignored so the connection is still stopped.
                    if (hubProxy != null && hubProxy["SessionId"] != null)
                    {
                        try
                        {
                            this.UseHub(() =>
                                {
                                    hubProxy.Invoke("DetachTeacher", hubProxy["SessionId"]).Wait(hubWaitMillis);
                                });
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (hubConnection != null)
                    {
                        hubConnection.Stop();
                    }
                }
                catch (Exception e)
                {
                    log.Warn("Error closing Web Clicker Service connection", e);
                }

                // Both fields are cleared even when stopping threw, so the next EnsureStarted
                // builds a fresh connection instead of reusing a broken one.
                hubProxy = null;
                hubConnection = null;
            }
        }

        /// <summary>
        /// Runs hub work under sendLock and tries it up to five times. After an exception, the old
        /// connection is stopped on a separate thread that is waited for at most ten seconds, so a
        /// hung Stop cannot block longer. The fields are then cleared, the hub is rebuilt, the
        /// teacher is re-attached and the work is retried. The work closures read the hubProxy
        /// field when they run, so a retry uses the rebuilt proxy. Holders of sendLock may call
        /// UseHub again, since Monitor is reentrant.
        /// </summary>
        private void UseHub(Action work)
        {
            lock (sendLock)
            {
                bool success = false;
                int attempts = 0;
                while (!success && ++attempts <= 5)
                {
                    try
                    {
                        work.Invoke();
                        if (attempts > 1)
                        {
                            log.Debug("Finished doing hub work after rebuild");
                        }
                        success = true;
                    }
                    catch (Exception e)
                    {
                        log.Error("Error while using hub - will retry", e);
                        Thread thread = new Thread(() =>
                        {
                            try
                            {
                                log.Debug("Disconnecting from hub...");
                                hubConnection.Stop();
                                log.Debug("Finished disconnecting from hub");
                            }
                            catch
                            {
                            }
                        });
                        thread.Name = "Kill SignalR Connection";
                        thread.Start();
                        thread.Join(hubWaitMillis);
                        log.Debug("Finished waiting for hub disconnect");
                        hubConnection = null;
                        hubProxy = null;

                        // If the rebuild fails, success is set only to end the loop. The work is
                        // not done, and the error log is the only trace.
                        if (!EnsureStarted())
                        {
                            log.Error("Failed to restart hub while recovering from error");
                            success = true;
                        }
                        else
                        {
                            try
                            {
                                // The new connection has no teacher attached, so the attach is
                                // repeated before the work is retried. Otherwise a retried send
                                // would go to a session the hub does not link to this teacher.
                                hubProxy.Invoke("AttachTeacher", sessionCode).Wait(hubWaitMillis);
                                hubProxy["SessionId"] = sessionCode;
                            }
                            catch (Exception e2)
                            {
                                log.Error("Error while reattaching after restart", e2);
                            }
                        }
                    }
                }

                if (!success)
                {
                    log.Error("Failed to use hub after retrying - giving up");
                }
            }
        }

        /// <summary>
        /// A one-argument hub call with a bounded wait. It does nothing when the hub cannot be
        /// started.
        /// </summary>
        private void InvokeOnHub(string method, string arg)
        {
            if (EnsureStarted())
            {
                UseHub(() =>
                {
                    hubProxy.Invoke(method, arg).Wait(hubWaitMillis);
                });
            }
        }


        public IWebSelfHost WebSelfHost { get; set; }

        /// <summary>
        /// Sends to the local self host whenever one is set, even when web access is off, and then
        /// to the hub if allowed. The JSON is produced in every case, because persistent messages
        /// keep it for replaying to late joiners. Storing a persistent message also removes the
        /// entries of the types it lists as superseded. For example, when a new message lists an
        /// older type, students who join later only receive the new one.
        /// </summary>
        private void SendMessageToStudents(WebMessage msg)
        {
            Type msgType = msg.GetType();

            if (this.WebSelfHost != null)
            {
                this.WebSelfHost.SendMessageToAllStudents(msg);
            }

            string payload = JsonSerializer.SerializeToString<WebMessage>(msg);
            if (IsWebAllowed)
            {
                InvokeOnHub("SendToStudents", payload);
            }
            if (msg.IsPersistentState)
            {
                lock (this.persistentStateMessages)
                {
                    this.persistentStateMessages[msgType] = new PersistentStatePayload()
                        {
                            WebMessage = msg,
                            Payload = payload,
                            Order = ++this.persistentMessageCount
                        };
                    foreach (Type supercededType in msg.GetSupercedingMessageTypes())
                    {
                        // Null entries in the returned set are skipped, so only real types are
                        // removed.
                        if (supercededType != null)
                        {
                            this.persistentStateMessages.Remove(supercededType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One stored persistent message. The object form goes to the self host and the JSON form
        /// to the hub, so a replay never serializes it again. Order is its position in the send
        /// sequence.
        /// </summary>
        public class PersistentStatePayload
        {
            public WebMessage WebMessage
            {
                get;
                set;
            }

            public string Payload
            {
                get;
                set;
            }

            public int Order
            {
                get;
                set;
            }
        }

        /// <summary>
        /// The synchronous form waits up to ten seconds for the hub call.
        /// </summary>
        private void SendMessageToIndividual(WebMessage msg, string connectionId)
        {
            SendMessageToIndividual(msg, connectionId, false);
        }
        
        /// <summary>
        /// With async true, the hub task is not waited for, so a failure inside it never reaches
        /// UseHub's retry. The self host gets the message even when web access is off, and
        /// serialization only happens when the hub will be used.
        /// </summary>
        private void SendMessageToIndividual(WebMessage msg, string connectionId, bool async)
        {
            if (this.WebSelfHost != null)
            {
                this.WebSelfHost.SendMessageToStudent(connectionId, msg);
            }

            if (IsWebAllowed)
            {
                if (EnsureStarted())
                {
                    string payload = JsonSerializer.SerializeToString<WebMessage>(msg);
                    this.UseHub(() =>
                        {
                            Task task = hubProxy.Invoke("SendToIndividual", payload, connectionId);
                            if (!async)
                            {
                                task.Wait(hubWaitMillis);
                            }
                        });
                }
            }
        }

        internal class PendingQuestionResult
        {
            internal int QuestionNumber { get; set; }
            internal int AnswerStatus { get; set; }
            internal String ConnectionId { get; set; }
        }

        /// <summary>
        /// The hub's onMessageReceived callback decodes the JSON as a WebMessage, and the typed
        /// overload picks the handler.
        /// </summary>
        private void HandleWebMessageReceived(string payload)
        {
            WebMessage msg = JsonSerializer.DeserializeFromString<WebMessage>(payload);
            this.HandleWebMessageReceived(msg);
        }

        /// <summary>
        /// Each type check is separate and tested in turn, and a message matching none of them is
        /// ignored. All the handlers trust the ConnectionId carried inside the message to identify
        /// the sender.
        /// </summary>
        public void HandleWebMessageReceived(WebMessage m)
        {
            var joinMsg = m as JoinWebMessage;
            if (joinMsg != null)
            {
                HandleJoinWebMessage(joinMsg);
            }

            var unjoinMsg = m as UnjoinWebMessage;
            if (unjoinMsg != null)
            {
                HandleUnjoinWebMessage(unjoinMsg);
            }

            var voteMsg = m as VoteWebMessage;
            if (voteMsg != null)
            {
                HandleVoteWebMessage(voteMsg);
            }

            var annotationMsg = m as AnnotationsWebMessage;
            if (annotationMsg != null)
            {
                this.HandleAnnotationWebMessage(annotationMsg);
            }

            var clearAnnotationMsg = m as ClearAllAnnotationsWebMessage;
            if (clearAnnotationMsg != null)
            {
                this.HandleClearAllAnnotationWebMessage(clearAnnotationMsg);
            }
        }

        /// <summary>
        /// An unmapped connection is disconnected. For a known student, the clear is routed to the
        /// desktop, and that student's stored history is emptied so a later join does not replay
        /// erased strokes.
        /// </summary>
        private void HandleClearAllAnnotationWebMessage(ClearAllAnnotationsWebMessage clearAnnotationWebMsg)
        {
            bool validStudent = false;
            lock (this.studentByConnectionId)
            {
                validStudent = this.studentByConnectionId.ContainsKey(clearAnnotationWebMsg.ConnectionId);
            }

            if (!validStudent)
            {
                //Kick student off, they auto_reconnect
                StudentDisconnectWebMessage studentDisconnectWebMessage = new StudentDisconnectWebMessage();
                studentDisconnectWebMessage.PadId = clearAnnotationWebMsg.PadId;
                this.SendMessageToIndividual(studentDisconnectWebMessage, clearAnnotationWebMsg.ConnectionId);
            }
            else
            {
                ITeachingSessionStudent student = null;
                lock (this.studentByConnectionId)
                {
                    this.studentByConnectionId.TryGetValue(clearAnnotationWebMsg.ConnectionId, out student);
                }
                if (student != null)
                {
                    IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                    ConstructedResponseClearAllAnnotationsMessage message = new ConstructedResponseClearAllAnnotationsMessage();
                    message.Student = student;
                    messageRouter.HandleMessage(message);

                    List<IAnnotationMetaCommand> annotations = null;
                    lock (this.studentAnnotations)
                    {
                        this.studentAnnotations.TryGetValue(student, out annotations);
                    }
                    if (annotations != null)
                    {
                        annotations.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Turns a browser drawing message into desktop annotation commands for the sending
        /// student, and adds them to that student's stored history. An unmapped connection is
        /// disconnected. Inconsistent arrays drop the whole message, so no partial stroke is
        /// routed.
        /// </summary>
        private void HandleAnnotationWebMessage(AnnotationsWebMessage annotationWebMsg)
        {
            bool validStudent = false;
            lock (this.studentByConnectionId)
            {
                validStudent = this.studentByConnectionId.ContainsKey(annotationWebMsg.ConnectionId);
            }

            if (!validStudent)
            {
                //Kick student off, they auto_reconnect
                StudentDisconnectWebMessage studentDisconnectWebMessage = new StudentDisconnectWebMessage();
                studentDisconnectWebMessage.PadId = annotationWebMsg.PadId;
                this.SendMessageToIndividual(studentDisconnectWebMessage, annotationWebMsg.ConnectionId);
            }
            else
            {
                if (this.studentByConnectionId.ContainsKey(annotationWebMsg.ConnectionId))
                {
                    // PointsY and IsDowns must be at least as long as PointsX, and extra entries
                    // are ignored. For example, three X values with two Y values drop the message.
                    if (annotationWebMsg.PointsX == null || annotationWebMsg.PointsY == null || annotationWebMsg.IsDowns == null
                        || annotationWebMsg.PointsY.Length < annotationWebMsg.PointsX.Length
                        || annotationWebMsg.IsDowns.Length < annotationWebMsg.PointsX.Length)
                    {
                        log.Warn("Ignoring annotation message with inconsistent point data");
                        return;
                    }

                    List<IAnnotationMetaCommand> annotationMetaCommands = new List<IAnnotationMetaCommand>();

                    AnnotationTool tool = AnnotationTool.Pen;
                    Sizes size = Sizes.N1000_Medium;
                    ToolColor color = ToolColor.Red;
                    bool wasDown = false;
                    int toolSizeColorIndex = 0;
                    // Tools, Sizes and Colors hold one entry per stroke, and an entry is consumed
                    // at each up-to-down change. With IsDowns [T,T,F,T], strokes start at points 0
                    // and 3 and use entries 0 and 1. The up point 2 keeps the previous tool
                    // values.
                    for (int i = 0; i < annotationWebMsg.PointsX.Length; i++)
                    {
                        if (annotationWebMsg.IsDowns[i] && !wasDown)
                        {
                            if (annotationWebMsg.Tools == null || annotationWebMsg.Sizes == null || annotationWebMsg.Colors == null
                                || toolSizeColorIndex >= annotationWebMsg.Tools.Length
                                || toolSizeColorIndex >= annotationWebMsg.Sizes.Length
                                || toolSizeColorIndex >= annotationWebMsg.Colors.Length)
                            {
                                log.Warn("Ignoring annotation message with inconsistent tool data");
                                return;
                            }

                            wasDown = true;
                            tool = (AnnotationTool)annotationWebMsg.Tools[toolSizeColorIndex];
                            size = (Sizes)annotationWebMsg.Sizes[toolSizeColorIndex];
                            color = (ToolColor)annotationWebMsg.Colors[toolSizeColorIndex];
                            toolSizeColorIndex++;
                        }
                        else if (!annotationWebMsg.IsDowns[i])
                        {
                            wasDown = false;
                        }

                        // Incoming coordinates are fractions of the view, scaled to a 1024×768
                        // space, so (0.5, 0.25) becomes (512, 192). Order is the point's index
                        // within this message only.
                        annotationMetaCommands.Add(new AnnotationMetaCommand()
                        {
                            AnnotationToolId = (short)tool,
                            Color = (short)color,
                            IsLeftButtonDown = annotationWebMsg.IsDowns[i],
                            Order = i,
                            PosX = (int)(annotationWebMsg.PointsX[i] * (1024.0)),
                            PosY = (int)(annotationWebMsg.PointsY[i] * (768.0)),
                            Width = (short)size
                        });
                    }

                    ITeachingSessionStudent student = null;
                    lock (this.studentByConnectionId)
                    {
                        this.studentByConnectionId.TryGetValue(annotationWebMsg.ConnectionId, out student);
                    }
                    // The student is looked up again under the lock, and if the mapping vanished
                    // since the check above, nothing is routed or stored.
                    if (student != null)
                    {
                        AnnotationMetaCommandsMessage annotationMetaCommandsMessage = new AnnotationMetaCommandsMessage()
                        {
                            Student = student
                        };
                        annotationMetaCommandsMessage.MetaCommands.AddRange(annotationMetaCommands);
                        this.messageRouter.HandleMessage(annotationMetaCommandsMessage);

                        List<IAnnotationMetaCommand> annotations = null;
                        lock (this.studentAnnotations)
                        {
                            if (!this.studentAnnotations.TryGetValue(student, out annotations))
                            {
                                annotations = new List<IAnnotationMetaCommand>();
                                this.studentAnnotations[student] = annotations;
                            }
                        }
                        // History is stored only after the commands have been routed, so a replay
                        // never contains strokes the desktop did not receive.
                        annotations.AddRange(annotationMetaCommands);
                    }
                }
            }
        }

        /// <summary>
        /// An unmapped connection is disconnected. Otherwise the vote is normalized to the letters
        /// the desktop expects, routed as a valid vote, and acknowledged to the sender.
        /// </summary>
        private void HandleVoteWebMessage(VoteWebMessage voteMsg)
        {
            ITeachingSessionStudent student = null;
            lock(this.studentByConnectionId)
            {
                this.studentByConnectionId.TryGetValue(voteMsg.ConnectionId, out student);
            }
            if (student == null)
            {
                //Kick student off, they auto_reconnect
                StudentDisconnectWebMessage studentDisconnectWebMessage = new StudentDisconnectWebMessage();
                studentDisconnectWebMessage.PadId = voteMsg.PadId;
                this.SendMessageToIndividual(studentDisconnectWebMessage, voteMsg.ConnectionId);
            }
            else
            {
                ValidVotesMessage validVotes = new ValidVotesMessage();

                // Normalization only applies while a verbal question is open. For TrueFalse,
                // "true" or "T" become "A" and "f..." becomes "B". YesNo accepts both forms, so
                // "Yes" or "true" become "A". Other types, and votes matching no prefix, pass
                // through unchanged.
                if (this.currentQuestion != null && this.currentQuestion.Question != null)
                {
                    if (this.currentQuestion.Question.QuestionType == QuestionType.TrueFalse)
                    {
                        if (voteMsg.Vote != null && voteMsg.Vote.ToLower().StartsWith("t"))
                        {
                            voteMsg.Vote = "A";
                        }
                        else if (voteMsg.Vote != null && voteMsg.Vote.ToLower().StartsWith("f"))
                        {
                            voteMsg.Vote = "B";
                        }
                    }
                    else if (this.currentQuestion.Question.QuestionType == QuestionType.YesNo)
                    {
                        if (voteMsg.Vote != null && voteMsg.Vote.ToLower().StartsWith("y"))
                        {
                            voteMsg.Vote = "A";
                        }
                        else if (voteMsg.Vote != null && voteMsg.Vote.ToLower().StartsWith("n"))
                        {
                            voteMsg.Vote = "B";
                        }
                        
                        // Letters already mapped to "A" or "B" start with neither "t" nor "f", so
                        // this second check only affects true/false wording.
                        if (voteMsg.Vote != null && voteMsg.Vote.ToLower().StartsWith("t"))
                        {
                            voteMsg.Vote = "A";
                        }
                        else if (voteMsg.Vote != null && voteMsg.Vote.ToLower().StartsWith("f"))
                        {
                            voteMsg.Vote = "B";
                        }
                    }
                }

                // DeviceId and PadId come from the mapped session student, not from the message's
                // PadId.
                var vote = new Vote() { DeviceId = student.DeviceId, PadId = student.PadId, Answer = voteMsg.Vote,
                    QuestionNumber = voteMsg.QuestionNumber };
                validVotes.ValidVotes = new List<IVote>{ vote };

                this.messageRouter.HandleMessage(validVotes);

                // The ack echoes the client's sequence and question numbers, so the client can
                // match it to the vote it sent.
                VoteAckWebMessage ack = new VoteAckWebMessage();
                ack.VoteSequenceNumber = voteMsg.VoteSequenceNumber;
                ack.QuestionNumber = voteMsg.QuestionNumber;
                this.SendMessageToIndividual(ack, voteMsg.ConnectionId);
            }
        }

        /// <summary>
        /// Removes both connection mappings together and then routes an Unjoined disconnect outside
        /// the lock. Votes and annotations keyed by the student are kept for a later rejoin.
        /// </summary>
        private void HandleUnjoinWebMessage(UnjoinWebMessage unjoinMsg)
        {
            log.Debug("Handling Unjoin Web Message");
            ITeachingSessionStudent student = null;
            lock(this.studentByConnectionId)
            {
                if (this.studentByConnectionId.TryGetValue(unjoinMsg.ConnectionId, out student))
                {
                    this.studentByConnectionId.Remove(unjoinMsg.ConnectionId);
                    this.connectionIdByStudent.Remove(student);                   
                }
            }
            if (student != null)
            {
                IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                StudentDisconnectMessage studentDisconnectMessage = new StudentDisconnectMessage()
                {
                    TeachingSessionStudentId = student.Id,
                    State = DisconnectionState.Unjoined
                };
                messageRouter.HandleMessage(studentDisconnectMessage);
            }
        }

        /// <summary>
        /// Sends one JoinResultWebMessage per attempt. Success carries the pad id and a display
        /// name, and failure carries explanatory text. When neither a teaching session nor a
        /// self-paced session exists, nothing at all is sent. After a success, the new connection
        /// is brought up to date with persistent state, recorded votes and stored annotations, in
        /// that order.
        /// </summary>
        private void HandleJoinWebMessage(JoinWebMessage joinMsg)
        {
            JoinResultWebMessage joinResultMsg = new JoinResultWebMessage();
            joinResultMsg.ConnectionId = joinMsg.ConnectionId;
            joinResultMsg.ClassName = this.GetClassName();

            try
            {
                if (this.srsSessionController.CurrentTeachingSession != null || this.currentSmaSession != null)
                {
                    if (this.srsSessionController.IsMaxConnectedDevicesReached())
                    {
                        joinResultMsg.Text = DomainStrings.SessionLimitReachedWebSession;
                    }
                    else
                    {
                        bool isAnonymousSession = false;
                        if (this.srsSessionController.CurrentTeachingSession != null)
                        {
                            isAnonymousSession = this.srsSessionController.CurrentTeachingSession.IsAnonymousSession;
                        }
                        bool studentIdEmpty = String.IsNullOrEmpty(joinMsg.StudentId);
                        var sessionStudent = this.srsSessionController.FindSessionStudent(joinMsg.StudentId);
                        if (sessionStudent == null)
                        {
                            // A named id that cannot be found is rejected unless the session is
                            // anonymous. An empty id, or any id in an anonymous session, falls
                            // through to anonymous pad allocation.
                            if (!studentIdEmpty && !isAnonymousSession)
                            {
                                joinResultMsg.Text = string.Format(DomainStrings.StudentIdNotFoundWebSession, joinMsg.StudentId);
                            }
                            else
                            {
                                if (!this.srsSessionController.AreAnyPadIDsAvailable())
                                {
                                    joinResultMsg.Text = DomainStrings.SessionLimitReachedWebSession;
                                }
                                else
                                {
                                    int nextPadId = this.srsSessionController.GetNextAvailableAnonymousPadID();
                                    // The allocated pad must lie in 1..maxStudentsInSession. With
                                    // a limit of 32, for example, a returned 0 or 33 is answered
                                    // with the not-found text instead.
                                    if (nextPadId > 0 && nextPadId <= this.maxStudentsInSession)
                                    {
                                        this.JoinWithDesktopSession(joinMsg.StudentId, joinMsg.ConnectionId, nextPadId, DomainStrings.DesktopAnonymous, "");
                                        joinResultMsg.PadId = nextPadId;
                                        joinResultMsg.StudentName = DomainStrings.DesktopAnonymous;
                                        joinResultMsg.Success = true;
                                    }
                                    else
                                    {
                                        joinResultMsg.Text = string.Format(DomainStrings.StudentIdNotFoundWebSession, joinMsg.StudentId);
                                    }
                                }                            
                            }
                        }
                        else
                        {
                            if (sessionStudent.IsStudentAnonymous)
                            {
                                this.JoinWithDesktopSession(joinMsg.StudentId, joinMsg.ConnectionId, sessionStudent.PadId, sessionStudent.StudentNameForSession, "");
                                joinResultMsg.StudentName = sessionStudent.StudentNameForSession;
                            }
                            else
                            {
                                this.JoinWithDesktopSession(joinMsg.StudentId, joinMsg.ConnectionId, sessionStudent.PadId, sessionStudent.Student.FirstName, sessionStudent.Student.LastName);
                                joinResultMsg.StudentName = sessionStudent.Student.FullName;
                            }
                            joinResultMsg.PadId = sessionStudent.PadId;
                            joinResultMsg.Success = true;
                        }
                    }

                    // The result goes out before any replay, so the client knows it has joined
                    // before state messages arrive.
                    this.SendMessageToIndividual(joinResultMsg, joinMsg.ConnectionId);

                    if (joinResultMsg.Success)
                    {
                        // Holding sendLock across the whole replay means no new broadcast can
                        // reach the hub between two replayed messages. UseHub re-enters that lock.
                        // This is the only place where both locks are held,
                        // persistentStateMessages first.
                        lock (this.persistentStateMessages)
                        {
                            // Send all in order
                            var list = new List<PersistentStatePayload>(this.persistentStateMessages.Values);
                            list.Sort((x, y) => x.Order.CompareTo(y.Order));
                            // Lock the send so it is atomic
                            lock (this.sendLock)
                            {
                                foreach(var psp in list)
                                {
                                    var payload = psp;
                                    // ...to web self host ...
                                    if (this.WebSelfHost != null)
                                    {
                                        this.WebSelfHost.SendMessageToStudent(joinMsg.ConnectionId, payload.WebMessage);
                                    }

                                    // ...and / or cloud-hosted students.
                                    if (IsWebAllowed)
                                    {
                                        UseHub(() =>
                                        {
                                            Task task = hubProxy.Invoke("SendToIndividual", payload.Payload, joinMsg.ConnectionId);
                                            task.Wait(hubWaitMillis);
                                        });
                                    }
                                }
                            }
                        }

                        // The mapping for this connection was added by JoinWithDesktopSession
                        // during this join, which the indexer lookups here depend on.
                        this.RegurgitatePreviousVotes(joinMsg.ConnectionId);
                        {
                            List<IAnnotationMetaCommand> annotations = null;
                            lock (this.studentAnnotations)
                            {
                                this.studentAnnotations.TryGetValue(this.studentByConnectionId[joinMsg.ConnectionId], out annotations);
                            }
                            if (annotations != null && annotations.Count > 0)
                            {
                                var annotationWebMsg = new AnnotationsWebMessage();

                                // Stored commands are converted back to fractions of 1024×768, so
                                // a PosX of 256 is sent as 0.25, mirroring the conversion in
                                // HandleAnnotationWebMessage.
                                annotationWebMsg.PointsX = new double[annotations.Count];
                                annotationWebMsg.PointsY = new double[annotations.Count];
                                annotationWebMsg.IsDowns = new bool[annotations.Count];
                                // Tool, size and color go once per stroke, at the point where the pen goes down.
                                var strokeStarts = annotations.Where((a, i) => a.IsLeftButtonDown && (i == 0 || !annotations[i - 1].IsLeftButtonDown)).ToList();
                                // strokeStarts picks each point where the button goes down after
                                // being up. For IsLeftButtonDown [T,T,F,T] that is points 0 and 3,
                                // giving two tool entries, which is exactly what the decoder
                                // consumes.
                                annotationWebMsg.Colors = strokeStarts.Select(a => (int)a.Color).ToArray();
                                annotationWebMsg.Tools = strokeStarts.Select(a => (int)a.AnnotationToolId).ToArray();
                                annotationWebMsg.Sizes = strokeStarts.Select(a => (int)a.Width).ToArray();

                                for (int i = 0; i < annotations.Count; i++)
                                {
                                    annotationWebMsg.PointsX[i] = annotations[i].PosX / 1024.0;
                                    annotationWebMsg.PointsY[i] = annotations[i].PosY / 768.0;
                                    annotationWebMsg.IsDowns[i] = annotations[i].IsLeftButtonDown;
                                }

                                this.SendMessageToIndividual(annotationWebMsg, joinMsg.ConnectionId);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a refused join, is answered with the generic error text.
                // The result can be sent a second time when it fails after the first send.
                log.Error("Error handling student join", e);
                joinResultMsg.Text = DomainStrings.GenericErrorJoiningWebSession;
                this.SendMessageToIndividual(joinResultMsg, joinMsg.ConnectionId);
            }
        }

        /// <summary>
        /// Uses the teaching session's course name when the course is set, keeps the anonymous
        /// label when it is not, uses the self-paced session's name when only that exists, and
        /// otherwise uses the anonymous label.
        /// </summary>
        private string GetClassName()
        {
            string className = DomainStrings.DesktopAnonymous;
            if (this.srsSessionController.CurrentTeachingSession != null)
            {
                if (this.srsSessionController.CurrentTeachingSession.Course != null)
                {
                    className = this.srsSessionController.CurrentTeachingSession.Course.Name;
                }
            }
            else if (this.currentSmaSession != null)
            {
                className = this.currentSmaSession.SessionName;
            }
            return className;
        }

        /// <summary>
        /// The hub's onDisconnected callback does the same mapping removal and Unjoined routing as
        /// an unjoin, but routes while still holding the lock. Empty ids and unknown connections do
        /// nothing.
        /// </summary>
        private void HandleClientDisconnected(string connectionId)
        {
            if (!string.IsNullOrEmpty(connectionId))
            {
                lock (this.studentByConnectionId)
                {
                    ITeachingSessionStudent student = null;
                    if (this.studentByConnectionId.TryGetValue(connectionId, out student))
                    {
                        this.studentByConnectionId.Remove(connectionId);
                        this.connectionIdByStudent.Remove(student);
                    }
                    
                    if (student != null)
                    {
                        IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                        StudentDisconnectMessage studentDisconnectMessage = new StudentDisconnectMessage()
                        {
                            TeachingSessionStudentId = student.Id,
                            State = DisconnectionState.Unjoined
                        };
                        messageRouter.HandleMessage(studentDisconnectMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Joins the desktop session on behalf of a web connection. The join id is the pad number
        /// or the student id, depending on the JoinStyle preference. A success maps the connection
        /// to the resulting session student, and a refusal throws.
        /// </summary>
        private void JoinWithDesktopSession(string studentId, string connectionId, int stickerId, string firstName, string lastName)
        {
            ISrsSessionController sessionController = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();

            var join = new Join();
            if (sessionController.Preferences.JoinStyle == JoinStyle.StickerId)
            {
                join.JoinId = stickerId.ToString();
            }
            else
            {
                join.JoinId = studentId;
            }
            // The name is always "first last". Callers pass an empty last name for anonymous
            // students, which leaves a trailing space.
            join.Name = string.Format("{0} {1}", firstName, lastName);

            var result = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().JoinSession(join);
            if (result.Success)
            {
                lock (this.studentByConnectionId)
                {
                    //Kick any other students with the sticker, and forget their connections
                    foreach (var kvp in this.studentByConnectionId.ToList())
                    {
                        if (kvp.Value.Id == result.SessionStudent.Id)
                        {
                            StudentDisconnectWebMessage studentDisconnectWebMessage = new StudentDisconnectWebMessage();
                            studentDisconnectWebMessage.Reason = 1;
                            this.SendMessageToIndividual(studentDisconnectWebMessage, kvp.Key);
                            this.studentByConnectionId.Remove(kvp.Key);
                        }
                    }

                    // The indexers overwrite any earlier entry, so connectionIdByStudent always
                    // points at the newest connection.
                    this.studentByConnectionId[connectionId] = result.SessionStudent;
                    this.connectionIdByStudent[result.SessionStudent] = connectionId;
                }
            }
            else
            {
                // A refused join goes back to the student as the join's error, not as joined.
                throw new InvalidOperationException("The session refused the join.");
            }
        }

        /// <summary>
        /// Sends each recorded vote of the mapped student to the connection. The indexer throws for
        /// an unmapped connection, so callers only pass ids taken from the map or added during a
        /// successful join. recordedVotes stays locked while the votes are sent.
        /// </summary>
        private void RegurgitatePreviousVotes(string connectionId)
        {
            ITeachingSessionStudent student = null;
            lock(this.studentByConnectionId)
            {
                student = this.studentByConnectionId[connectionId];
            }
            lock(this.recordedVotes)
            {
                if (this.recordedVotes.ContainsKey(student))
                {
                    foreach (var prevVote in this.recordedVotes[student])
                    {
                        this.SendMessageToIndividual(prevVote, connectionId);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a self-paced test for web students. The verbal vote history is set aside, the
        /// test content is uploaded when its type needs it, and the question layout is broadcast.
        /// </summary>
        private void HandleStartSelfPacedTestResultMessage(StartSelfPacedTestResultMessage smaMsg)
        {
            this.sendScores = smaMsg.SendScoresAtTestEnd;

            lock (this.recordedVotes)
            {
                // The new dictionary refers to the same vote lists, and Clear only empties
                // recordedVotes. The lists themselves survive for the restore at test end.
                this.preSelfPacedRecordedVotes = new Dictionary<ITeachingSessionStudent, List<PreviousVoteWebMessage>>();
                foreach (var kvp in this.recordedVotes)
                {
                    this.preSelfPacedRecordedVotes[kvp.Key] = kvp.Value;
                }
                this.recordedVotes.Clear();
            }

            // Content is only uploaded when the hub may be used. The temp directory is emptied
            // first, so the archive only holds this conversion's output and the meta file.
            if (smaMsg.TestType == SelfPacedTestType.ExamView && IsWebAllowed)
            {
                string examviewTempDir = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().ExamViewTempContentFilename;
                string examviewTempDirOnly = Path.GetDirectoryName(examviewTempDir);
                ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().RecurseDeleteFiles(Path.GetDirectoryName(examviewTempDir), false);

                ExamViewContentContainer examViewContainer = ExamViewFile.Load(smaMsg.ExamViewFilePath);
                EVHTMLConverter evHtmlConverter = new EVHTMLConverter();
                evHtmlConverter.Convert(examViewContainer, examviewTempDir, false, "ExamViewPageWebAccessTemplate.html");

                // The "N" format gives 32 hex digits without hyphens. The id is written to
                // ContentMeta.dat inside the upload and forms the path students are later sent to.
                string contentId = Guid.NewGuid().ToString("N");
                string uri = ApplicationContainer.Instance.ResolveConcrete<IHostSettings>().WebClickerUri;
                // Normalizing the trailing slash gives exactly one "/" before "api/ExamView",
                // whether or not the configured base ends with one.
                if (!uri.EndsWith("/"))
                {
                    uri += "/";
                }

                uri += "api/ExamView";

                string metaFile = Path.Combine(examviewTempDirOnly, "ContentMeta.dat");
                File.WriteAllText(metaFile, contentId);

                string tempZip = Path.Combine(examviewTempDirOnly, "ExamViewUpload.zip");

                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    zip.CompressionLevel = Ionic.Zlib.CompressionLevel.Level9;

                    foreach (var file in Directory.GetFiles(examviewTempDirOnly))
                    {
                        string physicalPath = Path.Combine(examviewTempDirOnly, file);
                        var zipPath = file.Replace("\\", "/").Substring(0, file.LastIndexOf("/") + 1);
                        log.Debug("Compressing [" + physicalPath + "] to [" + zipPath + "]");
                        zip.AddFile(physicalPath, zipPath);
                    }

                    zip.Save(tempZip);
                }
                try
                {
                    // Only a WebException is caught and logged, and then no content message is
                    // sent. Other failures in conversion, zipping or uploading propagate to the
                    // router call.
                    using (WebClient client = new WebClient())
                    {
                        client.Encoding = Encoding.UTF8;
                        client.UploadFile(uri, "POST", tempZip);
                    }


                    ExamViewContentWebMessage examViewUriMsg = new ExamViewContentWebMessage();
                    // Students get a path relative to the service, built from the content id that
                    // was uploaded with the archive.
                    examViewUriMsg.Url = "/ExamView/" + contentId + "/ExamViewContent.html";
                    this.SendMessageToStudents(examViewUriMsg);
                }
                catch (WebException e)
                {
                    log.Error("Failed to upload ExamView content to the Web Clicker service", e);
                }
            }
            // Clearing currentQuestion turns off true/false vote normalization and stops view
            // updates from setting answer statuses during the test.
            this.currentQuestion = null;

            {
                SMATestWebMessage smaTestWebMsg = new SMATestWebMessage();
                smaTestWebMsg.IsActive = true;
                smaTestWebMsg.WillShowScores = sendScores;
                // The arrays are parallel, with index i describing question i of the controller's
                // list. A question without response choices reports 0 choices.
                smaTestWebMsg.QuestionTypes = new int[this.srsSessionController.TeachingSessionQuestions.Count];
                smaTestWebMsg.AnswerFormats = new int[this.srsSessionController.TeachingSessionQuestions.Count];
                smaTestWebMsg.NumberOfResponseChoices = new int[this.srsSessionController.TeachingSessionQuestions.Count];
                for (int i = 0; i < this.srsSessionController.TeachingSessionQuestions.Count; i++)
                {
                    var question = this.srsSessionController.TeachingSessionQuestions[i];
                    smaTestWebMsg.QuestionTypes[i] = (int)question.Question.QuestionType;
                    smaTestWebMsg.AnswerFormats[i] = (int)question.Question.AnswerFormat;
                    smaTestWebMsg.NumberOfResponseChoices[i] = question.Question.ResponseChoices != null ? question.Question.ResponseChoices.Count : 0;
                }
                this.SendMessageToStudents(smaTestWebMsg);
            }
        }

        /// <summary>
        /// Sends per-student scores when enabled, restores the vote history set aside at test
        /// start, announces the test as inactive and forgets the self-paced session.
        /// </summary>
        private void HandleEndSelfPacedTestCompleteMessage(EndSelfPacedTestCompleteMessage endSelfPacedMsg)
        {
            if (this.sendScores)
            {
                Dictionary<string, MultipleQuestionResultWebMessage> resultsToSend = new Dictionary<string, MultipleQuestionResultWebMessage>();
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, (persistenseSession) =>
                {
                    // The session is read again by id inside a transaction, so the responses come
                    // from the repository, not from the object held in currentSmaSession.
                    ITeachingSession teachingSession = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(this.currentSmaSession.Id);
                    foreach (var question in teachingSession.Questions)
                    {
                        foreach (var response in question.StudentResponses)
                        {
                            lock (this.studentByConnectionId)
                            {
                                string connectionId = null;
                                // Students without a live connection are skipped. Each connected
                                // student gets one message that collects all their responses.
                                if (this.connectionIdByStudent.TryGetValue(response.TeachingSessionStudent, out connectionId))
                                {
                                    MultipleQuestionResultWebMessage msg = null;

                                    if (resultsToSend.ContainsKey(connectionId))
                                    {
                                        msg = resultsToSend[connectionId];
                                    }
                                    else
                                    {
                                        msg = new MultipleQuestionResultWebMessage();
                                        resultsToSend[connectionId] = msg;
                                    }

                                    if (response.TeachingSessionQuestion.Question.HasCorrectAnswer)
                                    {
                                        // AnswerStatuses and QuestionNumbers grow together. Each
                                        // response adds one status and its question's Order at the
                                        // same index.
                                        msg.AnswerStatuses.Add(response.IsCorrect ? (int)AnswerStatus.Correct : (int)AnswerStatus.Incorrect);
                                    }
                                    else
                                    {
                                        msg.AnswerStatuses.Add((int)AnswerStatus.Unknown);
                                    }
                                    msg.QuestionNumbers.Add(response.TeachingSessionQuestion.Question.Order);
                                }
                            }
                        }
                    }
                });

                // Sending happens after the transaction, so no hub call is made inside it.
                foreach (var kvp in resultsToSend)
                {
                    var connectionId = kvp.Key;
                    var msg = kvp.Value;
                    this.SendMessageToIndividual(msg, connectionId);
                }
            }

            lock (this.recordedVotes)
            {
                this.recordedVotes.Clear();
                foreach (var kvp in this.preSelfPacedRecordedVotes)
                {
                    this.recordedVotes[kvp.Key] = kvp.Value;
                }
                this.preSelfPacedRecordedVotes = null;
            }

            SMATestWebMessage smaTestWebMsg = new SMATestWebMessage();
            smaTestWebMsg.IsActive = false;
            smaTestWebMsg.WillShowScores = sendScores;
            this.SendMessageToStudents(smaTestWebMsg);
            this.currentSmaSession = null;
        }

        /// <summary>
        /// Only the started and ended states are forwarded, and any other state is ignored.
        /// </summary>
        private void HandleSelfPacedTestStateChangeMessage(SelfPacedTestStateChangeMessage testStateChangeMsg)
        {
            if (testStateChangeMsg.State == SelfPacedTestStateChangeMessage.SessionState.TestStarted)
            {
                TestStateWebMessage testStateWebMsg = new TestStateWebMessage();
                testStateWebMsg.IsTestRunning = true;
                this.SendMessageToStudents(testStateWebMsg);
            }
            else if (testStateChangeMsg.State == SelfPacedTestStateChangeMessage.SessionState.TestEnded)
            {
                TestStateWebMessage testStateWebMsg = new TestStateWebMessage();
                testStateWebMsg.IsTestRunning = false;
                this.SendMessageToStudents(testStateWebMsg);
            }
        }

        /// <summary>
        /// A start clears the vote history, attaches the teacher and records which kind of session
        /// is running. Any other state broadcasts the end. For a non-self-paced session it also
        /// detaches the teacher, and in every case it drops the persistent state, so the next
        /// session's joiners do not receive old messages.
        /// </summary>
        private void HandleSessionStateChangeMessage(SessionStateChangeMessage stateChangeMsg)
        {
            if (stateChangeMsg.State == SessionStateChangeMessage.SessionState.Started)
            {
                lock (this.recordedVotes)
                {
                    this.recordedVotes.Clear();
                }
                if (EnsureStarted())
                {
                    UseHub(() =>
                    {
                        hubProxy.Invoke("AttachTeacher", sessionCode).Wait(hubWaitMillis);
                        hubProxy["SessionId"] = sessionCode;
                    });
                }
                else
                {
                    this.currentQuestion = null;
                }

                bool isSmaSession = stateChangeMsg.TeachingSession.IsSelfPaced;
                if (isSmaSession)
                {
                    this.currentSmaSession = stateChangeMsg.TeachingSession;
                }
                else
                {
                    this.isTmaSessionActive = true;
                }
            }
            else
            {
                SessionStateChangeWebMessage message = new SessionStateChangeWebMessage();
                message.State = SessionStateChangeWebMessage.SessionState.Ended;
                this.SendMessageToStudents(message);

                if (stateChangeMsg.TeachingSession != null && !stateChangeMsg.TeachingSession.IsSelfPaced)
                {
                    // sendLock is taken before startLock, the same order as Stop and UseHub.
                    lock (sendLock)
                    lock (startLock)
                    {
                        if (hubProxy != null)
                        {
                            this.UseHub(() =>
                                {
                                    hubProxy.Invoke("DetachTeacher", hubProxy["SessionId"]).Wait(hubWaitMillis);
                                });
                        }
                    }
                    this.isTmaSessionActive = false;
                }

                persistentStateMessages.Clear();
            }
        }

        /// <summary>
        /// Opens a verbal question: scoring follows the teacher preference, the vote history is
        /// emptied, any self-paced session is forgotten, and the question layout is broadcast. The
        /// latest screenshot follows, if one has been captured.
        /// </summary>
        private void HandleStartVerbalQuestionMessage(StartVerbalQuestionMessage questionStartedMsg)
        {
            IPreferences teacherPreferences = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().Preferences;
            sendScores = teacherPreferences.ShowCorrectIncorrectOnHandset;

            lock (recordedVotes)
            {
                this.recordedVotes.Clear();
            }

            this.currentQuestion = this.previousQuestion = questionStartedMsg.CurrentVerbalQuestion;
            this.currentSmaSession = null;

            TMAQuestionWebMessage tmaMessage = new TMAQuestionWebMessage();
            tmaMessage.IsActive = true;
            tmaMessage.QuestionType = (int)questionStartedMsg.CurrentVerbalQuestion.Question.QuestionType;
            tmaMessage.AnswerFormat = (int)questionStartedMsg.CurrentVerbalQuestion.Question.AnswerFormat;
            tmaMessage.NumberOfResponseChoices = questionStartedMsg.CurrentVerbalQuestion.Question.ResponseChoices != null ? questionStartedMsg.CurrentVerbalQuestion.Question.ResponseChoices.Count : 0;
            tmaMessage.ShowCorrectIncorrect = sendScores;
            this.SendMessageToStudents(tmaMessage);

            if (this.currentLessonImageMessage != null)
            {
                this.SendMessageToStudents(this.currentLessonImageMessage);
            }
        }

        private void HandleEndVerbalQuestionMessage(EndVerbalQuestionMessage questionEndedMsg)
        {
            // The question is kept as previousQuestion, so a resume can reopen it.
            previousQuestion = currentQuestion;
            this.currentQuestion = null;
            lock (this.persistentStateMessages)
            {
                // Removing these entries means a student who joins after the close gets neither
                // the closed question nor its image.
                this.persistentStateMessages.Remove(typeof(TMAQuestionWebMessage));
                this.persistentStateMessages.Remove(typeof(LessonImageWebMessage));
            }

            TMAQuestionWebMessage tmaWebMessage = new TMAQuestionWebMessage();
            tmaWebMessage.IsActive = false;
            tmaWebMessage.ShowCorrectIncorrect = sendScores;
            this.SendMessageToStudents(tmaWebMessage);

            // Each connected student with a recorded vote gets the status of the first vote in
            // their list. The history was emptied at question start, so that vote belongs to this
            // question.
            if (sendScores)
            {
                lock (this.recordedVotes)
                {
                    lock (this.studentByConnectionId)
                    {
                        foreach (var kvp in this.studentByConnectionId)
                        {
                            if (this.recordedVotes.ContainsKey(kvp.Value))
                            {
                                var votes = this.recordedVotes[kvp.Value];
                                if (votes.Count > 0)
                                {
                                    QuestionResultWebMessage result = new QuestionResultWebMessage();
                                    result.AnswerStatus = (int)votes[0].Status;
                                    this.SendMessageToIndividual(result, kvp.Key);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless a question was closed before. Otherwise it reopens that question,
        /// replays each connection's recorded votes and re-announces the question.
        /// RegurgitatePreviousVotes takes the same locks again, which Monitor allows.
        /// </summary>
        private void HandleResumeVerbalQuestionMessage(ResumeVerbalQuestionMessage resumeMsg)
        {
            if (this.previousQuestion != null)
            {
                this.currentQuestion = previousQuestion;
                this.currentSmaSession = null;
                lock (this.recordedVotes)
                lock (this.studentByConnectionId)
                {
                    foreach (var connectionId in this.studentByConnectionId.Keys)
                    {
                        this.RegurgitatePreviousVotes(connectionId);
                    }
                }

                TMAQuestionWebMessage tmaMessage = new TMAQuestionWebMessage();
                tmaMessage.IsActive = true;
                tmaMessage.QuestionType = (int)this.currentQuestion.Question.QuestionType;
                tmaMessage.AnswerFormat = (int)this.currentQuestion.Question.AnswerFormat;
                tmaMessage.NumberOfResponseChoices = this.currentQuestion.Question.ResponseChoices != null ? this.currentQuestion.Question.ResponseChoices.Count : 0;
                tmaMessage.ShowCorrectIncorrect = sendScores;
                this.SendMessageToStudents(tmaMessage);
            }
        }

        private void HandleEndConstructedResponseMessage(EndConstructedResponseDeviceMessage msg)
        {
            ConstructedResponseWebMessage webMsg = new ConstructedResponseWebMessage();
            webMsg.IsActive = false;
            this.SendMessageToStudents(webMsg);
        }

        private void HandleLockAllStudentsMessage(LockAllStudentsDeviceMessage msg)
        {
            LockStudentWebMessage webMsg = new LockStudentWebMessage();
            webMsg.IsLocked = msg.IsLocked;
            this.SendMessageToStudents(webMsg);
        }

        /// <summary>
        /// Decodes the image bytes, shrinks it to at most 800 pixels wide with the aspect ratio
        /// kept, re-encodes it as PNG and broadcasts it with the template and annotation commands.
        /// For example, 1024×768 becomes 800×600, while a 640-wide image keeps its size.
        /// </summary>
        private void HandleStartConstructedResponseMessage(StartConstructedResponseDeviceMessage cResponseMsg)
        {
            byte[] buffer = new byte[cResponseMsg.DataBuffer.Count];
            for (int i = 0; i < cResponseMsg.DataBuffer.Count; i++)
            {
                buffer[i] = cResponseMsg.DataBuffer[i];
            }

            using (MemoryStream memStream = new MemoryStream(buffer))
            {
                using (Bitmap bmp = (Bitmap)System.Drawing.Image.FromStream(memStream))
                {
                    int newWidth = bmp.Width;
                    int newHeight = bmp.Height;
                    if (newWidth > 800)
                    {
                        newWidth = 800;
                        float scaleFactor = ((float)bmp.Height) / bmp.Width;
                        newHeight = (int)(scaleFactor * 800);
                    }

                    using (var resizedBmp = new Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                    {
                        using (var gfx = Graphics.FromImage(resizedBmp))
                        {
                            gfx.DrawImage(bmp, new Rectangle(0, 0, resizedBmp.Width, resizedBmp.Height), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                        }

                        byte[] finalImage = null;
                        using (var writeStream = new MemoryStream())
                        {
                            resizedBmp.Save(writeStream, ImageFormat.Png);
                            finalImage = writeStream.ToArray();
                        }

                        ConstructedResponseWebMessage webMsg = new ConstructedResponseWebMessage();
                        // URL-encoding the Base64 text keeps "+", "/" and "=" intact where the
                        // receiver URL-decodes it.
                        webMsg.BackgroundImageBase64 = System.Web.HttpUtility.UrlEncode(Convert.ToBase64String(finalImage));
                        webMsg.TemplateType = (ushort)cResponseMsg.TemplateType;
                        webMsg.IsActive = true;
                        webMsg.AnnotationMetaCommands = new List<AnnotationMetaCommand>();
                        foreach (var cmd in cResponseMsg.AnnotationMetaCommands)
                        {
                            webMsg.AnnotationMetaCommands.Add((AnnotationMetaCommand)cmd);
                        }
                        this.SendMessageToStudents(webMsg);
                    }
                }
            }
        }

        /// <summary>
        /// Only runs when no self-paced session is active and the hub may be used. The screenshot
        /// is shrunk the same way as constructed-response images and stored as JPEG, and is not
        /// sent here.
        /// </summary>
        private void HandleScreenshotCapturedMessage(ScreenshotCapturedMessage capMsg)
        {
            if (this.currentSmaSession == null && IsWebAllowed)
            {
                int newWidth = capMsg.Screenshot.Width;
                int newHeight = capMsg.Screenshot.Height;
                if (newWidth > 800)
                {
                    newWidth = 800;
                    float scaleFactor = ((float)capMsg.Screenshot.Height) / capMsg.Screenshot.Width;
                    newHeight = (int)(scaleFactor * 800);
                }

                using (var newBitmap = new Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                {
                    using (var gfx = Graphics.FromImage(newBitmap))
                    {
                        gfx.DrawImage(capMsg.Screenshot, new Rectangle(0, 0, newBitmap.Width, newBitmap.Height), new Rectangle(0, 0, capMsg.Screenshot.Width, capMsg.Screenshot.Height), GraphicsUnit.Pixel);
                    }

                    // On Mac, the bitmap is passed to AnnotationUtility.SwapRB before encoding.
                    if (Platform.isMac)
                    {
                        AnnotationUtility.SwapRB(newBitmap);
                    }

                    byte[] finalImage = null;
                    using (var writeStream = new MemoryStream())
                    {
                        newBitmap.Save(writeStream, ImageFormat.Jpeg);
                        finalImage = writeStream.ToArray();
                    }

                    // Width and Height are the screenshot's original size, not the encoded one. A
                    // 1920×1080 capture is stored as an 800×450 JPEG but reports 1920×1080.
                    this.currentLessonImageMessage = new LessonImageWebMessage()
                    {
                        Width = capMsg.Screenshot.Width,
                        Height = capMsg.Screenshot.Height,
                        ImageBase64 = System.Web.HttpUtility.UrlEncode(Convert.ToBase64String(finalImage))
                    };
                }
            }
        }

        private void HandleShuttingdownMessage(ShuttingdownMessage message)
        {
            this.Stop();
        }
        
        /// <summary>
        /// Only kicks are forwarded. Every connection mapped to the kicked student is sent a
        /// disconnect with Reason 2, and the maps are not changed here.
        /// </summary>
        private void HandleStudentDisconnectMessage(StudentDisconnectMessage studentDisconnectMsg)
        {
            if (studentDisconnectMsg.State == DisconnectionState.Kicked)
            {
                lock (studentByConnectionId)
                {
                    foreach (var kvp in studentByConnectionId)
                    {
                        if (kvp.Value.Id == studentDisconnectMsg.TeachingSessionStudentId)
                        {
                            StudentDisconnectWebMessage studentDisconnectWebMessage = new StudentDisconnectWebMessage();
                            studentDisconnectWebMessage.Reason = 2;
                            this.SendMessageToIndividual(studentDisconnectWebMessage, kvp.Key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds or updates one entry per student and question Order for each latest response, and
        /// sets its Status only while scoring a verbal question. On a refresh, the first recorded
        /// vote of every connected student is re-scored, and a result is sent once the controller
        /// is in EndQuestion.
        /// </summary>
        private void HandleViewUpdateMessage(ViewUpdateMessage viewUpdateMsg)
        {
            foreach (ITeachingSessionResponse tsResponse in viewUpdateMsg.LatestStudentResponses)
            {
                lock (this.recordedVotes)
                {
                    List<PreviousVoteWebMessage> votes = null;
                    if (this.recordedVotes.ContainsKey(tsResponse.TeachingSessionStudent))
                    {
                        votes = this.recordedVotes[tsResponse.TeachingSessionStudent];
                    }
                    else
                    {
                        votes = new List<PreviousVoteWebMessage>();
                        this.recordedVotes[tsResponse.TeachingSessionStudent] = votes;
                    }

                    PreviousVoteWebMessage prevVote = null;
                    foreach (var alreadyVoted in votes)
                    {
                        // Matching on the question's Order means a changed answer overwrites the
                        // earlier entry instead of adding a second one.
                        if (alreadyVoted.QuestionNumber == tsResponse.TeachingSessionQuestion.Question.Order)
                        {
                            prevVote = alreadyVoted;
                            break;
                        }
                    }

                    if (prevVote == null)
                    {
                        prevVote = new PreviousVoteWebMessage()
                        {
                            QuestionNumber = tsResponse.TeachingSessionQuestion.Question.Order,
                            Vote = tsResponse.Response
                        };
                        votes.Add(prevVote);
                    }
                    else
                    {
                        prevVote.Vote = tsResponse.Response;
                    }

                    if (sendScores && this.currentQuestion != null)
                    {
                        if (viewUpdateMsg.CurrentTeachingSessionQuestion.Question.HasCorrectAnswer)
                        {
                            if (tsResponse.IsCorrect)
                            {
                                prevVote.Status = AnswerStatus.Correct;
                            }
                            else
                            {
                                prevVote.Status = AnswerStatus.Incorrect;
                            }
                        }
                        else
                        {
                            prevVote.Status = AnswerStatus.Unknown;
                        }
                    }
                }
            }

            if (viewUpdateMsg.ShouldRefresh)
            {
                lock (this.recordedVotes)
                {
                    lock (this.studentByConnectionId)
                    {
                        foreach (var kvp in this.studentByConnectionId)
                        {
                            if (this.recordedVotes.ContainsKey(kvp.Value))
                            {
                                var votes = this.recordedVotes[kvp.Value];

                                var votedAlready = votes.FirstOrDefault();
                                if (votedAlready != null && sendScores)
                                {
                                    if (viewUpdateMsg.CurrentTeachingSessionQuestion.Question.HasCorrectAnswer)
                                    {
                                        // The response is looked up by pad id on the current
                                        // question. When none is found, the stored status is left
                                        // as it was.
                                        ITeachingSessionResponse response = viewUpdateMsg.CurrentTeachingSessionQuestion.FindStudentResponse(kvp.Value.PadId);
                                        if (response != null)
                                        {
                                            if (response.IsCorrect)
                                            {
                                                votedAlready.Status = AnswerStatus.Correct;
                                            }
                                            else
                                            {
                                                votedAlready.Status = AnswerStatus.Incorrect;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        votedAlready.Status = AnswerStatus.Unknown;
                                    }

                                    // Results only go out after the question has ended. Before
                                    // that, the refreshed statuses are just stored for the
                                    // end-of-question message.
                                    if (this.srsSessionController.State == SrsSessionState.EndQuestion)
                                    {
                                        QuestionResultWebMessage result = new QuestionResultWebMessage();
                                        result.AnswerStatus = (int)votedAlready.Status;
                                        this.SendMessageToIndividual(result, kvp.Key);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One cached probe: when it ran and whether the host accepted a TCP connection.
        /// </summary>
        internal class HostReachabilityResult
        {
            internal DateTime Time { get; set; }
            internal bool IsReachable { get; set; }
        }
    }
}
