/*
 * Puts two transports behind one interface: a remote session that is always present and, when
 * local services are enabled, a TCP server and client bound to the same local port. The
 * constructor wires the transport events to handlers here, which record users in localUsers or
 * remoteUsers keyed by userId and re-raise them as UserEvent and MessageReceived. connect links
 * both sides and starts remote polling only if the remote connect succeeds. Directed sends use the
 * local path when the user is known locally and otherwise try the remote one. A timer turns load
 * readings from both sides into trend levels for NetworkStatsEvent.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Collections;
using System.Timers;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;

namespace AlraNia
{
    public class A2AHost
    {
        public delegate void messageReceivedEventHandler(A2AMessageInfo message);
        public delegate void userEventEventHandler(A2AUserInfo user);
        public delegate void NetworkStatsEventHandler(A2ANetworkStats stats);

        public event messageReceivedEventHandler MessageReceived;
        public event userEventEventHandler UserEvent;
        public event NetworkStatsEventHandler NetworkStatsEvent;

        public System.Timers.Timer statsTimer;

        public string serviceId { get; set; }
        public string sessionId { get; set; }
        public A2ASession remote;
        public A2ALocalTCPClient local;
        private A2ALocalServer server;
        /// <summary>
        /// Both tables map userId to the A2AUserInfo first seen for that user. Later events for the
        /// same id do not replace the stored entry.
        /// </summary>
        public Hashtable localUsers;
        public Hashtable remoteUsers;
        public bool enableLocalServices;

        /// <summary>
        /// Read only in the constructor, where both the server and the client use it, so changing
        /// it later has no effect. The same holds for STATS_DELAY, which is in milliseconds.
        /// </summary>
        public int LOCAL_PORT = 25987;
        public int STATS_DELAY = 5000; //Every 5 seconds

        /// <summary>
        /// Trend state for statsTimer_elapsed: the load seen on the previous tick and a running
        /// point count for each side.
        /// </summary>
        int lastLocalLoad = 0;
        int lastOnlineLoad = 0;
        int localStatsPoints = 0;
        int onlineStatsPoints = 0;

        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(A2AHost));

        public A2AHost(string serviceId, bool enableLocalServices)
        {
            this.serviceId = serviceId;

            // The remote session and remote user table are always created; local parts exist only
            // when enableLocalServices is set, so localUsers, server and local stay null
            // otherwise.
            this.remote = new A2ASession(serviceId);
            this.remoteUsers = new Hashtable();
            this.remote.MessageReceived += new A2ASession.MessageReceivedEventHandler(event_remoteMessageArrived);
            this.remote.UserEvent += new A2ASession.UserEventEventHandler(event_remoteUserEvent);
            
            // The timer starts before local services exist, and its handler checks for a null
            // server. System.Timers.Timer raises Elapsed on a thread-pool thread, so
            // NetworkStatsEvent subscribers run off the caller's thread.
            this.statsTimer = new System.Timers.Timer(STATS_DELAY);
            this.statsTimer.Elapsed += new ElapsedEventHandler(this.statsTimer_elapsed);
            this.statsTimer.Start();

            this.enableLocalServices = enableLocalServices;
            if (enableLocalServices)
            {
                this.server = new A2ALocalServer(LOCAL_PORT);

                // I added this to give the server long enough to stand up and bind the socket before
                // the client tries to bind it.  If I lose this wait, the server occasionally cannot bind
                // the port because the client binds it first without exclusive access.
                System.Threading.Thread.Sleep(1000);

                // The local user table exists only with local services.
                this.localUsers = new Hashtable();
                
                // server and local are created together, so wherever local is non-null the code
                // below uses server without a separate check.
                this.local = new A2ALocalTCPClient("localhost", LOCAL_PORT);
                
                this.server.enableConnectEcho = false;
                // Messages that the server forwards to the master and messages that arrive at the
                // local client go to the same handler.
                this.server.MessageForMasterReceived += new A2ALocalServer.MessageForMasterReceivedEventHandler(event_localMessageArrived);
                
                this.local.MessageReceived += new A2ALocalTCPClient.MessageReceivedEventHandler(event_localMessageArrived);
                this.local.UserEvent += new A2ALocalTCPClient.UserEventEventHandler(event_localUserEvent);

                // These events are static, so the subscription belongs to the class rather than to
                // this server or client, and each host built with local services adds another
                // handler.
                A2ALocalServer.ConnectMessageReceived += new A2ALocalServer.ConnectMessageReceivedEventHandler(event_serverConnectMessageReceived);
                A2ALocalTCPClient.Whodiscon += new A2ALocalTCPClient.WhodisconEventHandler(event_TCPClientDisconnected);
            }
        }

        /// <summary>
        /// Only the remote result is returned, and the local connect result is not used. Remote
        /// polling is started here only when the remote connect succeeds.
        /// </summary>
        public bool connect(string sessionId, A2AUserInfo muser)
        {
            this.sessionId = sessionId;
            bool ok = this.remote.connect(sessionId, muser);
            if (this.local != null)
            {
                this.local.connect(sessionId, muser);
                this.server.masterUserId = muser.userId;
            }

            if (ok)
            {
                this.remote.startCheckingMessages();
            }
            
            return ok;
        }

        public void startCheckingMessages()
        {
            if (this.remote != null)
            {
                this.remote.startCheckingMessages();
            }
        }

        /// <summary>
        /// The same message object goes to the local client and then to the remote session, with an
        /// empty destination and isBroadcast set.
        /// </summary>
        public void broadcastMessage(string messageType, string message)
        {
            A2APostMessage postMessage = new A2APostMessage();
            postMessage.destinationUserId = string.Empty;
            postMessage.messageType = messageType;
            postMessage.messageContent = message;
            postMessage.isBroadcast = true;

            if (this.local != null)
            {
                this.local.postMessage(postMessage);
            }

            if (this.remote != null)
            {
                this.remote.postMessage(postMessage);
            }
        }

        public void broadcastConditionalMessage(string messageType, string localMessage, string remoteMessage)
        {
            log.Debug("broadcastConditionalMessage:" + messageType);
            A2APostMessage postMessage = new A2APostMessage();
            postMessage.destinationUserId = string.Empty;
            postMessage.messageType = messageType;
            postMessage.messageContent = localMessage;
            postMessage.isBroadcast = true;

            // Local delivery goes through the server with the client's session token and IP, not
            // through the client's postMessage.
            if (this.local != null && !string.IsNullOrEmpty(localMessage))
            {
                postMessage.token = local.sessionToken;
                server.postMessageFromMaster(this.local._clientIP, postMessage);
            }

            if (this.remote != null && !string.IsNullOrEmpty(remoteMessage))
            {
                // The single message object is reused: its content is swapped to remoteMessage
                // only after the local post, and that order is what gives each side its own text.
                // An empty text skips that side.
                postMessage.messageContent = remoteMessage;
                this.remote.postMessage(postMessage);
            }
        }

        public void postMessage(string userId, string messageType, string message)
        {
            A2APostMessage postMessage = new A2APostMessage();
            postMessage.destinationUserId = userId;
            postMessage.messageType = messageType;
            postMessage.messageContent = message;
            postMessage.isBroadcast = false;

            // Users known locally take the local path, and the return prevents a second, remote
            // send. A user in neither table is sent nothing.
            if (this.local != null && this.localUsers.ContainsKey(userId))
            {
                postMessage.token = local.sessionToken;
                server.postMessageFromMaster(this.local._clientIP, postMessage);
                return;
            }

            if (this.remote != null && this.remoteUsers.ContainsKey(userId))
            {
                this.remote.postMessage(postMessage);
            }
        }

        public void postConditionalMessage(string userId, string messageType, string localMessage, string remoteMessage)
        {
            A2APostMessage postMessage = new A2APostMessage();
            postMessage.destinationUserId = userId;
            postMessage.messageType = messageType;
            postMessage.messageContent = localMessage;
            postMessage.isBroadcast = false;

            // If localMessage is empty, a local user falls through to the remote branch and is
            // reached only if also listed in remoteUsers.
            if (this.local != null && !string.IsNullOrEmpty(localMessage) && this.localUsers.ContainsKey(userId))
            {
                postMessage.token = local.sessionToken;
                server.postMessageFromMaster(this.local._clientIP, postMessage);
                return;
            }

            if (this.remote != null && !string.IsNullOrEmpty(remoteMessage) && this.remoteUsers.ContainsKey(userId))
            {
                postMessage.messageContent = remoteMessage;
                this.remote.postMessage(postMessage);
            }
        }

        /// <summary>
        /// These four accessors need their side to exist. The local ones need enableLocalServices,
        /// because server and local are null otherwise.
        /// </summary>
        public string getLocalSessionId()
        {
            return this.server.GetSessionId();
        }

        public string getRemoteSessionId()
        {
            return this.remote.getSessionId();
        }

        public bool isLocalConnected()
        {
            return this.local.isConnected();
        }

        public bool isRemoteConnected()
        {
            return this.remote.isConnected();
        }

        /// <summary>
        /// client is matched against the endpoint string stored by
        /// event_serverConnectMessageReceived. The break is needed because removing from a
        /// Hashtable while enumerating it makes the enumerator's next step throw.
        /// </summary>
        public void event_TCPClientDisconnected(string client)
        {
            foreach (DictionaryEntry entry in localUsers)
            {
                if (((A2AUserInfo)entry.Value).currentEndPoint.ToString().CompareTo(client) == 0)
                {
                    this.localUsers.Remove(entry.Key);
                    break;
                }
            }
        }

        /// <summary>
        /// Every remote user event, including repeats, re-sends the local session id to that user.
        /// The local session id is sent only when local services are enabled.
        /// </summary>
        public void event_remoteUserEvent(A2AUserInfo uinfo)
        {
            log.Debug("A2AHost REMOTE--> " + uinfo.userCommonName + ": " + uinfo.userStatus);

            if (this.remote != null && this.server != null)
            {
                this.remote.postMessage(uinfo.userId, "LOCALENDPOINT", this.server.getSimpleSessionId()); //This sends the local enpoint to the new user so they can also use it for their LOCAL module
            }

            // Only the first event for a userId is stored, but UserEvent still fires for every
            // event.
            if (!this.remoteUsers.ContainsKey(uinfo.userId))
            {
                this.remoteUsers.Add(uinfo.userId, uinfo);
            }

            if (UserEvent != null)
            {
                UserEvent(uinfo);
            }
        }


        public void event_remoteMessageArrived(A2AMessageInfo message)
        {
            log.Debug("A2AHost REMOTE--> " + message.sourceUserId + ": "+ message.messageContent);

            if (MessageReceived != null)
            {
                MessageReceived(message);
            }
        }

        public void event_localUserEvent(A2AUserInfo uinfo)
        {
            log.Debug("A2AHost LOCAL--> " + uinfo.userCommonName + ": "+ uinfo.userStatus);

            if (!this.localUsers.ContainsKey(uinfo.userId))
            {
                this.localUsers.Add(uinfo.userId, uinfo);
            }

            if (UserEvent != null)
            {
                UserEvent(uinfo);
            }
        }

        public void stopCheckingRemoteMessages()
        {
            this.remote.stopCheckingMessages();
        }

        public void startCheckingRemoteMessages()
        {
            this.remote.startCheckingMessages();
        }

        public void requestLocalUserList()
        {
            this.local.requestUserList();
        }

        public void event_localMessageArrived(A2AMessageInfo message)
        {
            log.Debug("A2AHost LOCAL--> " + message.sourceUserId + ": " + message.messageContent);

            if (MessageReceived != null)
            {
                MessageReceived(message);
            }
        }

        public void event_serverConnectMessageReceived(string client, A2AConnectMessage message)
        {
            // The connect message's own user object is updated and stored, so the endpoint set
            // here is what event_TCPClientDisconnected later matches.
            A2AUserInfo uinfo = message.userInfo;
            uinfo.userStatus = A2AUserInfo.USER_JOINING;
            uinfo.currentEndPoint = client;
            
            if (!localUsers.ContainsKey(uinfo.userId))
            {
                localUsers.Add(uinfo.userId, uinfo);
            }

            // The user is already in localUsers by this point, so the call below adds nothing and
            // only logs and raises UserEvent.
            event_localUserEvent(uinfo);

        }

        public void updateRemoteSessionState(string state)
        {
            if (this.remote != null)
            {
                this.remote.updateSessionState(state);
            }
        }

        public string getA2AServerUrl()
        {
            // Removes every occurrence of AlraNia from the remote endpoint text, wherever it
            // appears.
            return this.remote.getSessionEndpoint().Replace("AlraNia", string.Empty);
        }

        /// <summary>
        /// On each tick, a side gains a point when its load rose since the last tick and loses one
        /// otherwise. Points never drop below zero and reset to zero whenever the load is zero.
        /// Starting from zero, loads of 2, 4, 6 and 8 on successive ticks give 1, 2, 3 and 4
        /// points, which maps to Medium.
        /// </summary>
        public void statsTimer_elapsed(object sender, EventArgs e)
        {
            //Evaluate Local
            int localLoad = 0;
            int onlineLoad = 0;

            if (this.server != null)
            {
                localLoad = this.server.getCurrentLoad();
            }

            if (localLoad > lastLocalLoad)
            {
                this.localStatsPoints++;
            }
            else if (localLoad <= lastLocalLoad)
            {
                this.localStatsPoints--;
            }

            // The clamp runs after the change, so a drop from 0 points ends at 0 again, and a zero
            // reading wipes any built-up trend at once.
            if (localLoad == 0 || this.localStatsPoints < 0)
            {
                this.localStatsPoints = 0;
            }

            lastLocalLoad = localLoad;

            if (this.remote != null)
            {
                onlineLoad = this.remote.getCurrentLoad();
            }

            if (onlineLoad > lastOnlineLoad)
            {
                this.onlineStatsPoints++;
            }
            else if (onlineLoad <= lastOnlineLoad)
            {
                this.onlineStatsPoints--;
            }

            if (onlineLoad == 0 || this.onlineStatsPoints < 0)
            {
                this.onlineStatsPoints = 0;
            }

            lastOnlineLoad = onlineLoad;


            if (NetworkStatsEvent != null)
            {
                NetworkStatsEvent(new A2ANetworkStats(this.getLevelForStatPoints(this.localStatsPoints), this.getLevelForStatPoints(this.onlineStatsPoints)));
            }
        }

        /// <summary>
        /// Above 12 points is Critical, 7 to 12 is High, 4 to 6 is Medium and 0 to 3 is Low.
        /// Reaching Critical therefore takes at least 13 rising ticks without a zero reading.
        /// </summary>
        private A2ANetworkStats.level getLevelForStatPoints(int points)
        {
            if (points > 12)
            {
                return A2ANetworkStats.level.Critical;
            }
            else if (points > 6)
            {
                return A2ANetworkStats.level.High;
            }
            else if (points > 3)
            {
                return A2ANetworkStats.level.Medium;
            }
            else
            {
                return A2ANetworkStats.level.Low;
            }
        }
    }
}
