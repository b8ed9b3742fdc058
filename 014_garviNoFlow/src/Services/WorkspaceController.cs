/*
 * Runs the Workspace side of a loopback TCP text protocol. StartService subscribes to
 * WsitcpClient's static events and starts a WsitcpServer. It tries port 14555 first, then random
 * fallback ports, and publishes the chosen port to FlowBaseConfig. Text arriving from any client
 * reaches HandleReviceWorkSpaceQuestionMessage, which picks a handler by token. Handlers read the
 * current session from SessionController, send requests through IMessageRouter, and broadcast
 * reply tokens to every connected client. Router messages for question start, question end and
 * application exit also push tokens to the clients. A shared running flag, set on start
 * presentation and cleared on a full session close, controls whether page-advance tokens are sent.
 */
using System;

using System.Net.Sockets;
using garviNo.Flow.Messages;
using garviNo.Cornerstone.Messaging;
using System.Reflection;
using System.Resources;
using FlowDomain;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Flow.Services
{
    /// <summary>
    /// Summary description for WorkspaceController.
    /// </summary>
    /// 
    public class WorkspaceController
    {
        /// <summary>
        /// Tokens either looked for in incoming client text or broadcast as replies.
        /// ActivateAppToken and ActivateWkToken hold the same text.
        /// </summary>
        private const string PrepareQuestionToken = "prepare?src=WORKSPACE";
        private const string LaunchQuestionToken = "launch?src=WORKSPACE";
        private const string QuestionStartedToken = "PRS_START_QUESTION";
        private const string QuestionDoneToken = "PRS_QUESTION_DONE";
        private const string GetVersionToken = "PRS_GET_VERSION";
        private const string VersionToken = "PRS_VERSION";
        private const string ActivateAppToken = "PRS_ACTIVATEPP";
        private const string HelloToken = "PRS_HELLO";
        private const string ReadyToken = "PRS_READY";
        private const string OkToken = "PRS_OK";
        private const string StartPresentationToken = "PRS_Start_Presentation";
        private const string StoptPresentationToken = "PRS_STOP_PRESENTATION";
        private const string ActivateWkToken = "PRS_ACTIVATEPP";
        private const string SendingQuestionDataToken = "PRS_SENDING_QUESTION_DATA";
        private const string AcceptQuestionRequestToken = "PRS_SEND_QUESTION_ACCEPTED";
        private const string SessionRunningToken = "PRS_SESSION_RUNNING";
        private const string SessionRunningYesRespToken = "PRS_SESSION_YES";
        private const string SessionRunningNoRespToken = "PRS_SESSION_NO";
        private const string CloseSessionToken = "PRS_CLOSE_SESSION";
        private const string AdvancePageToken = "PRS_ADVANCE";
       

        /// <summary>
        /// Many outgoing tokens are followed by this zero character. vbLf joins two tokens inside
        /// one broadcast message.
        /// </summary>
        const char vbNullChar = (char)0;
        const string vbLf = "\n";

        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(WorkspaceController));

        public delegate void workspaceDisconnectedEventHandler();
        /// <summary>
        /// Static, so it is raised on every client disconnect whichever controller instance handled
        /// it.
        /// </summary>
        public static event workspaceDisconnectedEventHandler workspaceDisconnected;

        /// <summary>
        /// Starting the server sets its ListenPort, which may change away from the first port if
        /// listening fails.
        /// </summary>
        private WsitcpServer _srv = new WsitcpServer();
        /// <summary>
        /// Replaced by a fresh question on every prepare or launch request. StartQuestion routes
        /// this field, not its parameter, in the start message.
        /// </summary>
        private FlowQuestion _qdef = new FlowQuestion();
        Thread _listenThread;


        /// <summary>
        /// Static, so all controller instances share one running state.
        /// </summary>
        private static bool _wkSessionRunning = false;

        /// <summary>
        /// Holds the port actually listened on, or -1 when no attempt succeeded.
        /// </summary>
        public int tcpPortNumber;

        private System.Resources.ResourceManager _rm = new System.Resources.ResourceManager("garviNo.Flow.Locale.lstrings", Assembly.Load("FlowBase"));
        private readonly IMessageRouter _messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

        /// <summary>
        /// Starting the service subscribes to the static client events. Every instance constructed
        /// therefore adds its own handlers and receives all client traffic.
        /// </summary>
        public WorkspaceController()
        {
            StartService();

            _messageRouter.AddHandler<ReviceWorkSpaceQuestionMessage>(HandleReviceWorkSpaceQuestionMessage);
            _messageRouter.AddHandler<ApplicationExitMessage>(ApplicationExitMessageHandler);
            _messageRouter.AddHandler<QuestionStartMessage>(QuestionStartMessageHandler);
            _messageRouter.AddHandler<QuestionEndProcessMessage>(QuestionEndProcessMessageHandler);

        }

        /// <summary>
        /// This method handles TCP data events, passing the received messages to HandleReviceWorkSpaceQuestionMessage
        /// </summary>
        /// <param name="client"></param>
        /// <param name="datain"></param>
        public void event_datain(string client, string datain)
        {
            // Wraps the raw text and client id in the same message type the router handler
            // receives, so TCP input and routed input follow one path.
            HandleReviceWorkSpaceQuestionMessage(new ReviceWorkSpaceQuestionMessage() { client = client, datain = datain });
        }

        /// <summary>
        /// This method handles a new connection
        /// </summary>
        /// <param name="client"></param>
        public void event_whocon(string client)
        {
            Console.WriteLine(client + " CONNECTED");
        }

        /// <summary>
        /// This method handles a disconnection
        /// </summary>
        /// <param name="client"></param>
        public void event_whodiscon(string client)
        {
            Console.WriteLine(client + " DISCONNECTED");
            // Any single client disconnecting raises workspaceDisconnected, even if other clients
            // are still connected.
            if (workspaceDisconnected != null)
                workspaceDisconnected();
        }

        public void stopListening()
        {
            _srv.StopListener();
        }

        private void startServer()
        {

            // 14555 is tried first. The catch below replaces it with a random port only after a
            // failed listen.
            _srv.ListenPort = 14555;

            Random generator = new Random();
            bool connected = false;
            int attempts = 0;

            // attempts counts failures, so MainListen is called at most 10 times. For example:
            // 14555 fails, then 9 random ports fail, the loop ends with attempts = 10, and the
            // port is set to -1.
            while (!connected && attempts < 10)
            {
                try
                {
                    _srv.MainListen();
                    connected = true;
                }
                catch (Exception)
                {
                    // Keep changing port until we are able to start the server
                    _srv.ListenPort = generator.Next(10000, 60000);
                    // Random.Next excludes its upper bound, so fallback ports range from 10000 to
                    // 59999.
                    attempts++;
                }
            }

            if (connected)
            {
                tcpPortNumber = _srv.ListenPort;
                log.Debug("Workspace service STARTED");
            }
            else
            {
                tcpPortNumber = -1;
                log.Error("Workspace service could not be started");
            }

            // Runs on both success and failure, so the value -1 is published when the server could
            // not start.
            FlowBaseConfig.workspaceInterfacePort = tcpPortNumber;
        }

        public void StartService()
        {
            // Handlers are attached before the server starts, so data from the very first client
            // is already delivered.
            garviNo.Flow.Services.WsitcpClient.datain += new garviNo.Flow.Services.WsitcpClient.DatainEventHandler(event_datain);
            garviNo.Flow.Services.WsitcpClient.whocon += new garviNo.Flow.Services.WsitcpClient.WhoconEventHandler(event_whocon);
            garviNo.Flow.Services.WsitcpClient.whodiscon += new garviNo.Flow.Services.WsitcpClient.WhodisconEventHandler(event_whodiscon);
            log.Debug("Initializing Workspace service...");
            startServer();
        }

        /// <summary>
        /// Process the messages from the Pads Workspace
        /// Note: This function is called from WsitcpClient when a message arrives
        /// </summary>
        /// <param name="msg">message</param>
        public void HandleReviceWorkSpaceQuestionMessage(ReviceWorkSpaceQuestionMessage msg)
        {
            // Every exception from a handler is caught here and logged only at debug level. The
            // client receives no error token.
            try
            {

                if (msg.datain == null) return;
                if (msg.datain.Length == 0) return;

                // Branch order decides which handler runs. The version, hello and close tokens
                // must start the text. The other tokens may appear anywhere, checked in this
                // order: session running, launch, prepare, start presentation, sending data. Text
                // that contains both the launch and the prepare token is handled as a launch. Text
                // matching none of the tokens is ignored.
                if (msg.datain.IndexOf(GetVersionToken) == 0)
                {
                    // The reply is the version token, a comma and a fixed version string, sent to
                    // every client rather than only to the one that asked.
                    WsitcpServer.BroadcastMessage(VersionToken + ",6.70.672");
                }
                else if (msg.datain.IndexOf(HelloToken) == 0)
                {
                    HandleHello();

                }
                else if (msg.datain.IndexOf(CloseSessionToken) == 0)
                {
                    HandleCloseSession();
                }
                else if (msg.datain.IndexOf(SessionRunningToken) >= 0)
                {
                    HandleSessionRunning();
                }
                else if (msg.datain.IndexOf(LaunchQuestionToken) >= 0)
                {
                    HandleLaunchQuestion(msg.datain);
                }
                else if (msg.datain.IndexOf(PrepareQuestionToken) >= 0)
                {
                    HandlePrepareQuestion(msg.datain);
                }
                else if (msg.datain.IndexOf(StartPresentationToken) >= 0)
                {
                    HandleStartPresentation();
                }
                else if (msg.datain.IndexOf(SendingQuestionDataToken) >= 0)
                {
                    HandleSendingQuestionData();
                }
            }
            catch (Exception ex)
            {
                log.Debug("Received message exception", ex);
            }

        }

        //Activate Flow
        public void HandleHello()
        {

            // Blocks the calling thread for about 200 ms: it sends the activate token, then the
            // ready token twice, with 100 ms pauses between the sends.
            WsitcpServer.BroadcastMessage(ActivateWkToken);
            Thread.Sleep(100);
            WsitcpServer.BroadcastMessage(ReadyToken);
            Thread.Sleep(100);
            WsitcpServer.BroadcastMessage(ReadyToken);
        }

        //Open workspace for Response Earning
        public void HandleStartPresentation()
        {
            SessionController sessionController = ApplicationContainer.Instance.ResolveConcrete<SessionController>();

            // With no participants, nothing is broadcast and the running flag stays unchanged.
            if (sessionController.currentSession.Participants.Count > 0)
            {
                //set Session WS to running
                _wkSessionRunning = true;
                // The ready and start tokens travel as one message, separated by a line feed.
                WsitcpServer.BroadcastMessage(ReadyToken + vbLf + StartPresentationToken);
            }
        }

        //Close Session
        public void HandleCloseSession()
        {
            SessionController sessionController = ApplicationContainer.Instance.ResolveConcrete<SessionController>();

            FlowSession session = sessionController.currentSession;

            // When there are no participants or the session is in Results or Waiting, only the
            // close token is sent. This path returns without changing the running flag.
            if (session.Participants.Count <= 0 || session.Status == FlowSessionStatus.Results || session.Status == FlowSessionStatus.Waiting)
            {
                WsitcpServer.BroadcastMessage(CloseSessionToken);
                return;
            }

            if (session.Status == FlowSessionStatus.Voting)
            {
                // During voting, the active question is stopped and any prepared question is
                // dropped, so it will not start afterwards.
                _messageRouter.HandleMessage(new ExternalStopQuestionRequestMessage());

                if (sessionController.prepareCurrentQuestion != null)
                    sessionController.prepareCurrentQuestion = null;
            }
            else
            {
                // In every status other than Voting, Results and Waiting, a URL-clear request is
                // routed instead.
                _messageRouter.HandleMessage(new UrlClearRequestQuestionMessage());
            }

            // Clearing the flag stops AdvanceWorkspacePage from sending page-advance tokens.
            _wkSessionRunning = false;
            WsitcpServer.BroadcastMessage(OkToken);
            WsitcpServer.BroadcastMessage(CloseSessionToken);
        }

        //Set Session ready
        public void HandleSendingQuestionData()
        {
            SessionController sessionController = ApplicationContainer.Instance.ResolveConcrete<SessionController>();

            // Only a session in the Ready status answers with ready and accepted; in any other
            // status the client gets no reply.
            if (sessionController.currentSession.Status == FlowSessionStatus.Ready)
            {
                WsitcpServer.BroadcastMessage(ReadyToken);
                WsitcpServer.BroadcastMessage(AcceptQuestionRequestToken);
            }
        }

        //Set Session Running
        public void HandleSessionRunning()
        {
            SessionController sessionController = ApplicationContainer.Instance.ResolveConcrete<SessionController>();

            // The yes or no answer depends only on whether the current session has participants,
            // not on the running flag.
            if (sessionController.currentSession.Participants.Count > 0)
            {
                WsitcpServer.BroadcastMessage(SessionRunningYesRespToken);
            }
            else
            {
                WsitcpServer.BroadcastMessage(SessionRunningNoRespToken);
            }
        }

        public void HandlePrepareQuestion(string datain)
        {

            _qdef = new FlowQuestion();
            // Requires the token to be present in datain, which the dispatcher has already
            // checked. Called directly without it, IndexOf returns -1 and Substring throws.
            int quesIndex = datain.IndexOf(PrepareQuestionToken);
            // Any text before the token is dropped. For example, "xxprepare?src=WORKSPACE&a=1" is
            // parsed as "prepare?src=WORKSPACE&a=1".
            string quesS = datain.Substring(quesIndex);

            log.Debug("..procesando prepareQuestion " + quesS);
            _qdef.parseHTTPRequest(quesS);
            // Marks the question as coming from the workspace after parsing, so parsing cannot
            // overwrite the source.
            _qdef.QuestionSource = FlowQuestionSource.WORKSPACE;

            PrepareQuestion(_qdef);
        }

        public void HandleLaunchQuestion(string datain)
        {

            _qdef = new FlowQuestion();
            int quesIndex = datain.IndexOf(LaunchQuestionToken);
            string quesS = datain.Substring(quesIndex);

            log.Debug("..procesando LaunchQuestion " + quesS);

            _qdef.parseHTTPRequest(quesS);
            _qdef.QuestionSource = FlowQuestionSource.WORKSPACE;

            StartQuestion(_qdef);
        }

        /// <summary>
        /// Filter to determine if the question should be prepared or actually start.
        /// </summary>
        private void StartQuestion(FlowQuestion question)
        {

            // The session is read at call time, so its status decides whether the question starts
            // now or is only prepared.
            FlowSession currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            // While a question is being voted on, a launch is turned into a prepare, and the new
            // question waits with AutoStart switched off.
            if (currentSession.Status == FlowSessionStatus.Voting)
            {
                PrepareQuestion(question);
            }
            else if (currentSession.GetNumberOfParticipants() > 0)
            {
                // With no participants and no voting, nothing is sent and no question starts.
                WsitcpServer.BroadcastMessage(QuestionStartedToken + vbNullChar);
                _messageRouter.HandleMessage(new QuestionStartMessage() { question = _qdef });
            }
        }

        /// <summary>
        /// This prepares the question to start automatically before it is set to a
        /// webpage or blank page to disaply. This sets to only autmatically start
        /// once the next question is finished prepareing.
        /// </summary>
        private void PrepareQuestion(FlowQuestion question)
        {

            // AutoStart is set to false on the question definition before the prepare request is
            // routed.
            question.getQuestionDefinition().AutoStart = false;
            // The source is sent as the enum name text, here "WORKSPACE".
            _messageRouter.HandleMessage(new UrlQuestionPrepareRequestMessage() { source = FlowQuestionSource.WORKSPACE.ToString(), question = question });
            // Ready is broadcast right after the request is routed, whatever the request's
            // outcome.
            WsitcpServer.BroadcastMessage(ReadyToken + vbNullChar);
        }

        public void AdvanceWorkspacePage()
        {
            // Sends only between a start presentation and a full close; otherwise the call does
            // nothing.
            if (_wkSessionRunning)
                WsitcpServer.BroadcastMessage(AdvancePageToken + vbNullChar);
        }

        public void QuestionEndProcessMessageHandler(QuestionEndProcessMessage msg)
        {
            // Sent when a QuestionEndProcessMessage arrives through the router: question done,
            // then activate, each followed by the zero character.
            WsitcpServer.BroadcastMessage(QuestionDoneToken + vbNullChar);
            WsitcpServer.BroadcastMessage(ActivateWkToken + vbNullChar);
        }

        public void ApplicationExitMessageHandler(ApplicationExitMessage msg)
        {
            // On application exit, clients receive stop presentation followed by activate.
            WsitcpServer.BroadcastMessage(StoptPresentationToken + vbNullChar);
            WsitcpServer.BroadcastMessage(ActivateWkToken + vbNullChar);
        }

        public void QuestionStartMessageHandler(QuestionStartMessage msg)
        {
            // Every QuestionStartMessage delivered by the router is echoed to all clients as the
            // question-started token.
            WsitcpServer.BroadcastMessage(QuestionStartedToken + vbNullChar);
        }

    }
}
