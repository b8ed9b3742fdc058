/*
 * Client session for an HTTP messaging service. connect sends a serialized connect message to the
 * Connect URL and, on success, stores the session endpoint and token that every later request
 * uses. Incoming traffic is pulled: checkTimer calls checkMessages, which raises MessageReceived
 * and UserEvent for each item and advances lastAckMessageId. Outgoing posts wait in outputQueue,
 * keyed by userMessageId; processOutputQueue sends one message directly or a batch in bulk, and
 * outQueueTimer retries what is left whenever no post is in progress. connect must run first,
 * because every endpoint except Connect is built from sessionEndpoint.
 */
namespace AlraNia
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Text;
    using System.Web;
    using System.Net;
    using System.Collections.Specialized;

    public class A2ASession
    {
        #region members and c-tor
        /// <summary>
        /// These delays are read only in the constructor to set the timer intervals, so changing
        /// them afterwards leaves the running timers unchanged.
        /// </summary>
        public int CHECK_DELAY = 2000;
        public int OUTPUT_QUEUE_DELAY = 20000;
        public int MAX_PING_DELAY = 120000; // 2 min.

        /// <summary>
        /// These four parts build only the Connect URL; every later URL comes from the endpoint
        /// that the server returns.
        /// </summary>
        public String _server = "messaging.example";
        public String _protocol = "http";
        public Int32 _port = 8080;
        public String _base = "AlraNiaGlobal";

        public string sessionId;
        public string serviceId;
        public string sessionEndpoint;
        public string sessionToken;
        public string sharedSecret = "DEFAULT_SECRET_STRING";
        /// <summary>
        /// Sent with each poll and replaced by the response's maxAck when that is non-empty; it
        /// stays "0" until the first such response.
        /// </summary>
        public string lastAckMessageId = "0";
        public A2AUserInfo UserInfo = null;
        public bool checkMessagesEnabled = false;

        public System.Timers.Timer checkTimer;
        public System.Timers.Timer outQueueTimer;

        /// <summary>
        /// Starts as DateTime.MinValue, so the first isPingNeeded call is true and the first poll
        /// asks for a ping.
        /// </summary>
        public DateTime lastPing;

        /// <summary>
        /// connect, checkMessages and requestUserList each fill their own client's QueryString,
        /// while the single and bulk posts and updateSessionState all share postClient and send
        /// form values.
        /// </summary>
        public WebClient postClient = new A2AWebClient();
        public WebClient checkClient = new WebClient();
        public WebClient loginClient = new A2AWebClient();
        public WebClient userListClient = new WebClient();

        public bool connected = false;
        
        /// <summary>
        /// Keyed by userMessageId; adds and removes lock on the dictionary itself, and Add throws
        /// ArgumentException if the same id is queued twice.
        /// </summary>
        public Dictionary<string, A2AQueuedMesssage> outputQueue = new Dictionary<string, A2AQueuedMesssage>();
        /// <summary>
        /// Counts retries across all connect calls; nothing here resets it, so the session retries
        /// at most three times over its whole life.
        /// </summary>
        private int connectErrorCount = 0;

        /// <summary>
        /// Set while doPostMessage or doPostBulkMessage is uploading; postMessage and the queue
        /// timer start processOutputQueue only when it is false.
        /// </summary>
        public bool postInProgress = false;

        public event MessageReceivedEventHandler MessageReceived;
        public event UserEventEventHandler UserEvent;

        /// <summary>
        /// The timers are created but not started; startCheckingMessages starts polling, and a
        /// successful connect starts outQueueTimer, which retries queued posts.
        /// </summary>
        public A2ASession(string serviceId)
        {
            this.serviceId = serviceId;
            checkClient.Encoding = Encoding.UTF8;
            checkTimer = new System.Timers.Timer(CHECK_DELAY);
            checkTimer.Elapsed += new System.Timers.ElapsedEventHandler(checkTimer_elapsed);
            outQueueTimer = new System.Timers.Timer(OUTPUT_QUEUE_DELAY);
            outQueueTimer.Elapsed += new System.Timers.ElapsedEventHandler(outQueueTimer_Elapsed);
        }
        #endregion

        #region initializing methods
        /// <summary>
        /// The timer fires every CHECK_DELAY ms on a thread-pool thread, and each tick polls only
        /// while checkMessagesEnabled is true.
        /// </summary>
        public void startCheckingMessages()
        {
            checkMessagesEnabled = true;
            checkTimer.Start();
        }

        public string getSessionEndpoint()
        {
            return sessionEndpoint;
        }

        public string getSessionId()
        {
            return sessionId;
        }

        public void stopCheckingMessages()
        {
            checkMessagesEnabled = false;
            checkTimer.Stop();
        }

        /// <summary>
        /// Because lastPing moves only after a successful poll that carried doPing, failed polls
        /// keep this true and the next poll asks for a ping again.
        /// </summary>
        public bool isPingNeeded()
        {
            // Compared in ticks: 120000 ms times 10000 ticks per ms gives 1,200,000,000 ticks; the
            // product is a long, as TicksPerMillisecond is.
            return (DateTime.Now - lastPing).Ticks > (MAX_PING_DELAY * TimeSpan.TicksPerMillisecond);
        }
        #endregion

        #region url computing
        public string getConnectEndpoint()
        {
            return _protocol + "://" + _server + ":" + _port + @"/" + _base + @"/" + "Connect";
        }

        /// <summary>
        /// This and the URL builders below only append a path to sessionEndpoint, which is set by a
        /// successful connect.
        /// </summary>
        public string getCheckEndpoint()
        {
            return sessionEndpoint + "/CheckMessages";
        }

        public string getUserListEndpoint()
        {
            return sessionEndpoint + "/GetUserList";
        }

        public string getPostEndpoint()
        {
            return sessionEndpoint + "/PostMessage";
        }

        public string getPostBulkEndpoint()
        {
            return sessionEndpoint +"/PostBulkMessage";
        }

        public string getUpdateSessionStateEndpoint()
        {
            return sessionEndpoint + "/UpdateSessionState";
        }
        #endregion

        #region connection methods
        /// <summary>
        /// Makes a throwaway identity: Random.Next gives a non-negative int, such as 42, which
        /// becomes both userId "42" and the name "User 42", with userType "0".
        /// </summary>
        public bool connect(string sessionId)
        {
            A2AUserInfo ui = new A2AUserInfo();
            var tick = new Random();
            string anid = tick.Next().ToString();
            ui.userCommonName = "User "+anid;
            ui.userId = anid;
            ui.userType = "0";
            return connect(sessionId, ui);
        }

        public bool connect(string sessionId, A2AUserInfo userInfo)
        {
            this.sessionId = sessionId;
            this.UserInfo = userInfo;
            A2AConnectMessage connectMessage = new A2AConnectMessage();
            connectMessage.serviceId = serviceId;
            connectMessage.sessionId = this.sessionId;
            connectMessage.userInfo = UserInfo;

            A2AConnectResponseMessage crm;

            try
            {
                // The client is reused on every retry; without Clear, the repeated Add calls would
                // append second values to the same keys.
                loginClient.QueryString.Clear();
                loginClient.QueryString.Add("srid", serviceId);
                loginClient.QueryString.Add("ssid", sessionId);
                loginClient.QueryString.Add("p", connectMessage.serialize());
                string loginResult = loginClient.DownloadString(getConnectEndpoint());
                crm = new A2AConnectResponseMessage(loginResult);
                // The endpoint and token are kept only when rsOk is exactly "true".
                if (crm.rsOk.CompareTo("true") == 0)
                {
                    sessionEndpoint = crm.endpoint;
                    sessionToken = crm.token;
                }

                // bool.Parse throws on text other than true or false (ignoring case), such as an
                // empty rsOk, which sends control to the catch below.
                connected = bool.Parse(crm.rsOk);
                if (connected) outQueueTimer.Start();

            }
            catch (Exception ex)
            {
                LogMgr.log("A2ASession", ex.Message);
                crm = new A2AConnectResponseMessage();
                crm.rsOk = false.ToString();
                crm.message = ex.Message;
                sessionEndpoint = string.Empty;
                connected = false;
                return false;
            }
            
            // Retries are recursive; if the server answers "false" every time, calls 1 to 4 run
            // while the counter goes from 0 to 3, and the fourth call returns false.
            if (!connected && connectErrorCount<3)
            {
                LogMgr.log("A2ASession", "retrying...");
                connectErrorCount++;
                return connect(sessionId, userInfo);
            }

            LogMgr.log("A2ASession", "connect:" + connected);
            return connected;
        }

        public bool isConnected()
        {
            return connected;
        }
        #endregion


        #region message methods
        /// <summary>
        /// Returns false when the client is busy, on any exception or when rsOk is false;
        /// lastAckMessageId and lastPing change only on an rsOk response.
        /// </summary>
        public bool checkMessages()
        {
            if (checkClient.IsBusy) return false;

            A2ACheckMessage checkMessage = new A2ACheckMessage();
            checkMessage.token = sessionToken;
            checkMessage.lastAckMessageId = lastAckMessageId;
            // Decided before the request, but lastPing is stamped only after the server answers
            // rsOk.
            checkMessage.doPing = isPingNeeded();
            A2ACheckResponseMessage checkResp;
            try
            {
                checkClient.QueryString.Clear();
                checkClient.QueryString.Add("srid", serviceId);
                checkClient.QueryString.Add("ssid", sessionId);
                checkClient.QueryString.Add("p", checkMessage.serialize());
                checkClient.Encoding = Encoding.UTF8;
                string checkResult = checkClient.DownloadString(getCheckEndpoint());
                checkResp = new A2ACheckResponseMessage(checkResult);

                // Handlers run synchronously on the polling thread in the order of the response,
                // messages first and then users; with no subscribers the items are skipped.
                if (checkResp.rsOk)
                {
                    if (checkMessage.doPing) lastPing = DateTime.Now;
                    // The next poll sends this value as lastAckMessageId.
                    if (!string.IsNullOrEmpty(checkResp.maxAck)) lastAckMessageId = checkResp.maxAck;
                    if (checkResp.items != null) {
                        foreach (A2AMessageInfo ami in checkResp.items){
                            if (MessageReceived != null) MessageReceived(ami);
                        }
                    }
                    if (checkResp.users != null)
                    {
                        foreach (A2AUserInfo ui in checkResp.users)
                        {
                            if (UserEvent != null) UserEvent(ui);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                checkResp = new A2ACheckResponseMessage();
                checkResp.rsOk = false;
                checkResp.message = ex.Message;
                return false;
            }
            return checkResp.rsOk;
        }

        public void checkTimer_elapsed(object sender, EventArgs e)
        {
            if (checkMessagesEnabled) checkMessages();
        }

        /// <summary>
        /// Returns null on an exception, when rsOk is false or when the response holds no users, so
        /// callers must check for null.
        /// </summary>
        public List<A2AUserInfo> requestUserList()
        {
            A2AUserListMessage userListMessage = new A2AUserListMessage();
            userListMessage.token = sessionToken;
            try
            {
                userListClient.QueryString.Clear();
                userListClient.QueryString.Add("srid", serviceId);
                userListClient.QueryString.Add("ssid", sessionId);
                userListClient.QueryString.Add("p", userListMessage.serialize());
                string resXml = userListClient.DownloadString(getUserListEndpoint());
                A2AUserListResponseMessage userListResponseMessage = new A2AUserListResponseMessage(resXml);
                if (userListResponseMessage.rsOk)
                {
                    if (userListResponseMessage.users != null)
                        return userListResponseMessage.users;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Broadcasts send the literal string "null" as the destination user id.
        /// </summary>
        public bool broadcastMessage(string messageType, string messageContent)
        {
            return postMessage("null", messageType, messageContent, true);
        }

        public bool postMessage(string destinationUserId, string messageType, string messageContent)
        {
            return postMessage(destinationUserId, messageType, messageContent, false);
        }

        public bool postMessage(string destinationUserId, string messageType, string messageContent, bool isBroadcast)
        {
            A2APostMessage postMessage = new A2APostMessage();
            postMessage.token = sessionToken;
            postMessage.destinationUserId = destinationUserId;
            postMessage.messageType = messageType;
            postMessage.messageContent = messageContent;
            postMessage.isBroadcast = isBroadcast;

            return this.postMessage(postMessage);
        }

        /// <summary>
        /// The token is refreshed to the current session token before the message is queued.
        /// </summary>
        public bool postMessage(A2APostMessage pm)
        {
            pm.token = sessionToken;

            A2AQueuedMesssage qm = new A2AQueuedMesssage(pm.destinationUserId, pm.userMessageId, pm);

            lock (outputQueue)
            {
                outputQueue.Add(pm.userMessageId, qm);
            }

            // The return value is postInProgress after this line: false when this call sent the
            // queue itself (the doPost methods reset the flag before they return), and true when
            // another send was already running and the message only waits in the queue.
            if (!postInProgress) processOutputQueue();
            return postInProgress;
        }
        
        /// <summary>
        /// Counts the queued messages without taking the lock.
        /// </summary>
        public int getCurrentLoad()
        {
            return outputQueue.Count;
        }

        /// <summary>
        /// Each call sends one batch: messages whose tryCount is already over 5 are dropped, and
        /// each other message gets its tryCount raised before it goes into the batch.
        /// </summary>
        public void processOutputQueue()
        {
            List<A2APostMessage> queuedMessages = new List<A2APostMessage>();
            
            Dictionary<string, A2AQueuedMesssage>.ValueCollection vc = outputQueue.Values;
            // Iterating a ToArray snapshot lets the loop remove dropped entries from the
            // dictionary without breaking the enumeration.
            foreach (A2AQueuedMesssage qm in vc.ToArray())
            {
                if (qm.tryCount > 5)
                {
                    lock (outputQueue)
                    {
                        outputQueue.Remove(qm.messageId);
                    }
                    continue;
                }

                qm.lastTry = DateTime.Now;
                qm.tryCount++;
                queuedMessages.Add((A2APostMessage)qm.message);

                // The check comes after the add, so a batch holds at most 51 messages.
                if (queuedMessages.Count > 50) break;
            }

            if (queuedMessages.Count == 1) // send simple message
            {
                doPostMessage(queuedMessages[0]);
            }
            else if (queuedMessages.Count > 1) // we have to send N-messages
            {
                var bulkMessage = new A2APostBulkMessage();
                bulkMessage.messages = queuedMessages;
                doPostBulkMessage(bulkMessage);
            }
            
        }

        /// <summary>
        /// On success the message leaves the queue; on failure it stays, and a later outQueueTimer
        /// tick retries it. The response body is not read.
        /// </summary>
        public bool doPostMessage(A2APostMessage pm)
        {
            pm.token = sessionToken;
            try
            {
                postInProgress = true;
                NameValueCollection pars = new NameValueCollection();
                pars.Add("srid", serviceId);
                pars.Add("ssid", sessionId);
                pars.Add("p", pm.serialize());
                postClient.UploadValues(getPostEndpoint(), pars);
                lock (outputQueue)
                {
                    outputQueue.Remove(pm.userMessageId);
                }
                postInProgress = false;
            }
            catch (Exception)
            {
                postInProgress = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only the ids that the server lists as processed leave the queue. Exceptions are
        /// swallowed, and processOutputQueue then sends the next batch; with 60 queued and all 51
        /// of the first batch acknowledged, the second round sends the remaining 9 in bulk.
        /// </summary>
        public bool doPostBulkMessage(A2APostBulkMessage pm)
        {
            pm.token = sessionToken;
            try
            {
                postInProgress = true;
                NameValueCollection pars = new NameValueCollection();
                pars.Add("srid", serviceId);
                pars.Add("ssid", sessionId);
                pars.Add("p", pm.serialize());

                // UTF8Encoding.ASCII is Encoding.ASCII, so any byte above 0x7F in the response
                // decodes as '?'.
                var s = UTF8Encoding.ASCII.GetString(postClient.UploadValues(getPostBulkEndpoint(), pars));
                A2APostBulkResponseMessage psm = new A2APostBulkResponseMessage(s);
                // psm.message is read as a '#'-separated list of the userMessageIds the server
                // processed.
                var processedIDs = psm.message.Split('#');

                lock (outputQueue) //remove from queue processed messages
                {
                    foreach (var mid in processedIDs)
                    {
                        outputQueue.Remove(mid.ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
            postInProgress = false;

            processOutputQueue();

            return true;
        }



        /// <summary>
        /// Shares postClient with the posts and ignores the response body; it returns true whenever
        /// the upload does not throw.
        /// </summary>
        public bool updateSessionState(string state)
        {
            A2AUpdateSessionStateMessage m = new A2AUpdateSessionStateMessage();
            m.token = sessionToken;
            m.session = sessionId;
            m.service = serviceId;
            m.state = state;
            try
            {
                NameValueCollection pars = new NameValueCollection();
                pars.Add("srid", serviceId);
                pars.Add("ssid", sessionId);
                pars.Add("p", m.serialize());
                postClient.UploadValues(getUpdateSessionStateEndpoint(), pars);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fires every OUTPUT_QUEUE_DELAY ms once a connect has succeeded, and skips the tick while
        /// a post is in progress.
        /// </summary>
        public void outQueueTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (!postInProgress) processOutputQueue();
        }
        #endregion

        #region events
        /// <summary>
        /// checkMessages invokes these once for each received message and each user entry.
        /// </summary>
        public delegate void MessageReceivedEventHandler(A2AMessageInfo message);
        public delegate void UserEventEventHandler(A2AUserInfo user);
        #endregion
    }

}
