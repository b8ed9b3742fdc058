/*
 * Runs a TCP message hub on one local port: a background listener accepts clients, and static
 * events raised by A2ALocalTCPClient drive the connect, post, user-list and disconnect handlers. A
 * connect registers a userId against the client's address, and later posts are routed to one
 * user's address, echoed to every other client, or raised to the host as master messages. Replies
 * are serialized and framed as "#...|", then sent by short-lived TcpWorker threads while the
 * shared A2ALocalTCPClient.AllClients table is locked. The nested TCPManager also greets each new
 * connection with a cross-domain policy and relays traffic to and from an optional relay address.
 */
using System;
using System.Net;

using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace AlraNia
{
    /// <summary>
    /// Keeps the user registry for connected clients and answers their protocol messages; its
    /// handlers are attached to static events, so every instance hears every client.
    /// </summary>
    public class A2ALocalServer
    {
        /// <summary>
        /// When the listening port equals this value, the session id leaves out the ":port" suffix.
        /// </summary>
        public const int DEFAULT_PORT = 25987;

        /// <summary>
        /// Owns the listener thread; its port is a static field, so all instances share one port
        /// setting.
        /// </summary>
        public TCPManager mgr;

        /// <summary>
        /// Maps userId to the client address string that keys A2ALocalTCPClient.AllClients; the
        /// userId also serves as the session token.
        /// </summary>
        public Hashtable users;
        /// <summary>
        /// Maps userId to the A2AUserInfo sent with that user's first connect; entries are added
        /// and removed together with users.
        /// </summary>
        public Hashtable usersInfo;
        public static event ConnectMessageReceivedEventHandler ConnectMessageReceived;
        /// <summary>
        /// Raised, not sent over TCP, for direct posts addressed to masterUserId.
        /// </summary>
        public event MessageForMasterReceivedEventHandler MessageForMasterReceived;

        public delegate void MessageForMasterReceivedEventHandler(A2AMessageInfo message);
        public delegate void ConnectMessageReceivedEventHandler(string client, A2AConnectMessage message);

        public bool enableConnectEcho = false;
        /// <summary>
        /// Posts whose destination equals this id are handed to MessageForMasterReceived instead of
        /// being routed to a client.
        /// </summary>
        public string masterUserId;


        public A2ALocalServer(int port)
        {
            mgr = new TCPManager();
            // The port must be set before start, because the listen thread reads the static field
            // when it creates the server.
            TCPManager.portNumber = port;
            mgr.start();
            users = new Hashtable();
            usersInfo = new Hashtable();

            // These are static events, so each new instance adds another set of handlers that stay
            // attached.
            A2ALocalTCPClient.PostMessageReceived += new A2ALocalTCPClient.PostMessageReceivedEventHandler(event_postMessageReceived);
            A2ALocalTCPClient.ConnectMessageReceived += new A2ALocalTCPClient.ConnectMessageReceivedEventHandler(event_connectMessageReceived);
            A2ALocalTCPClient.RequestUserListReceived += new A2ALocalTCPClient.RequestUserListReceivedEventHandler(event_requestUserListReceived);
            A2ALocalTCPClient.Whodiscon += new A2ALocalTCPClient.WhodisconEventHandler(event_TCPClientDisconnected);
         }



        /// <summary>
        /// Drops the user whose stored address matches the disconnected client; only the first
        /// match is removed.
        /// </summary>
        public void event_TCPClientDisconnected(string client)
        {
            foreach (DictionaryEntry dictEntry in users)
            {
                if (dictEntry.Value.ToString().CompareTo(client) == 0)
                {
                    // The break right after Remove stops the enumeration before the modified
                    // Hashtable is advanced again.
                    users.Remove(dictEntry.Key);
                    usersInfo.Remove(dictEntry.Key);
                    break;
                }
            }
        }

        /// <summary>
        /// Builds the session id from the first address the host name resolves to, adding the port
        /// when it is not the default.
        /// </summary>
        public string getSimpleSessionId()
        {

            string simpleReturn = string.Empty;
            string simpleSessionId = string.Empty;
            try
            {
                var strHostName = System.Net.Dns.GetHostName();
                var iphostentry = System.Net.Dns.GetHostByName(strHostName);
                bool first = true;
                foreach (var ipaddress in iphostentry.AddressList)
                {
                    if (!first)
                    {
                        simpleReturn += ", ";
                    }
                    else 
                    { 
                        // Only the first address becomes the session id; the joined list in
                        // simpleReturn is not returned.
                        simpleSessionId = ipaddress.ToString(); 
                    }
                    simpleReturn += ipaddress.ToString();
                    first = false;
                }
            }
            catch (Exception ex)
            {
                // On any resolution failure the loopback address is returned, with no port suffix
                // even on a custom port.
                return "127.0.0.1";
            }
            if (TCPManager.portNumber == DEFAULT_PORT)
            {
                return simpleSessionId;
            }
            else
            {
                return simpleSessionId + ":" + TCPManager.portNumber;
            }
        }


        /// <summary>
        /// Returns the static counter kept by TCPManager, which adds the number of queued sends and
        /// subtracts as workers finish.
        /// </summary>
        public int getCurrentLoad()
        {
            return TCPManager.getCurrentLoad();
        }

        #region EventHandlers


        /// <summary>
        /// Method that sends a PostMessage on behalf of the master
        /// </summary>
        public void postMessageFromMaster(string client, A2APostMessage message)
        {
            if (message.token == null) return;

            // A token this server never issued (the master's local client reached another
            // server holding the port) has no user to send as.
            A2AUserInfo user = (A2AUserInfo)usersInfo[message.token];
            if (user == null) return;

            // Wraps the post as a single-item check response whose maxAck and messageId both carry
            // the post's id.
            A2ACheckResponseMessage ret = new A2ACheckResponseMessage();
            ret.rsOk = true;
            ret.maxAck = message.id;
            ret.items = new List<A2AMessageInfo>();

            A2AMessageInfo itm = new A2AMessageInfo();
            itm.messageContent = message.messageContent;
            itm.messageType = message.messageType;
            itm.sourceUserId = user.userId;
            itm.messageId = message.id;

            ret.items.Add(itm);

            // A broadcast goes to every connected client except the given one.
            if (message.isBroadcast)
            {
                //broadcast message

                TCPManager.echoTCP(client, "#" + ret.serialize() + "|");
            }
            else
            {
                string clientAddress = String.Empty;
                // A destination with no registered address is silently dropped.
                if (users.ContainsKey(message.destinationUserId))
                {
                    clientAddress = (string)users[message.destinationUserId];
                }
                if (!String.IsNullOrEmpty(clientAddress))
                {
                    TCPManager.sendTCP(clientAddress, "#" + ret.serialize() + "|");
                }
            }
        }

        /// <summary>
        /// Method that receives a RequestUserListMessage from a TCP connection
        /// </summary>
        public void event_requestUserListReceived(string client, A2AUserListMessage message)
        {
            // Only a token registered through a connect may request the list.
            if (!users.ContainsKey(message.token))
            {
                return;
            }

            A2AUserListResponseMessage ret = new A2AUserListResponseMessage();
            ret.rsOk = true;

            A2AUserInfo info = new A2AUserInfo();

            ret.users = new List<A2AUserInfo>();
            foreach (DictionaryEntry entry in users)
            {
                // The stored A2AUserInfo objects themselves are marked USER_STAYING, so this
                // status stays on them after the reply.
                info = (A2AUserInfo)usersInfo[entry.Key];
				info.userStatus = A2AUserInfo.USER_STAYING;
                ret.users.Add(info);
            }

            // The list goes back only to the requesting client, framed as "#...|".
            TCPManager.sendTCP(client, "#" + ret.serialize() + "|");
        }

        /// <summary>
        /// Method that receives a PostMessage from a TCP connection
        /// </summary>
        public void event_postMessageReceived(string client, A2APostMessage message)
        {
			// A post without a valid token is matched to a user by the sender's address, so
			// clients may post without repeating the token.
			if (message.token == null || !users.ContainsKey(message.token))
            {
                #region Search for token
                foreach (DictionaryEntry dictEntry in users)
                {
                    if (dictEntry.Value.ToString().CompareTo(client) == 0)
                    {
                        message.token = dictEntry.Key.ToString();
                        break;
                    }
                }
                #endregion Search
                if (message.token == null || !users.ContainsKey(message.token))
                {
                    return;
                }
            }

            // The lookup cannot miss here, because users and usersInfo are always filled and
            // emptied together.
            A2AUserInfo user = (A2AUserInfo)usersInfo[message.token];

			A2ACheckResponseMessage ret = new A2ACheckResponseMessage();
            ret.rsOk = true;
            ret.maxAck = message.id;
            ret.items = new List<A2AMessageInfo>();

			A2AMessageInfo itm = new A2AMessageInfo();
			itm.messageContent = message.messageContent;
			itm.messageType = message.messageType;
			itm.sourceUserId = user.userId;
			itm.messageId = message.id;

            ret.items.Add(itm);

            if (message.isBroadcast)
            {
                //broadcast message
                TCPManager.echoTCP(client, "#" + ret.serialize() + "|");
            }
            else 
            { 
                //normal message
				if (message.destinationUserId == masterUserId)
                {
                    // Master-bound messages end here and never reach the TCP send path.
                    MessageForMasterReceived(itm);
                    return;
                }
                else
                {
                    string clientAddress = string.Empty;
                    if (users.ContainsKey(message.destinationUserId))
                    {
                        clientAddress = (string)users[message.destinationUserId];
                    }
                    if(!String.IsNullOrEmpty(clientAddress))
					{
	                    TCPManager.sendTCP(clientAddress, "#" + ret.serialize() + "|");
					}
                }
            }
			
        }




        /// <summary>
        /// Method that receives a ConnectMessage from a TCP connection
        /// </summary>
        public void event_connectMessageReceived(string client, A2AConnectMessage message)
        {
            // On reconnect only the address is replaced; the user info stored at the first connect
            // is kept.
            if (users.ContainsKey(message.userInfo.userId))
            {
                users[message.userInfo.userId] = client;
            }
            else
            {
                users.Add(message.userInfo.userId, client);
                usersInfo.Add(message.userInfo.userId, message.userInfo);
            }

            A2AConnectResponseMessage ret = new A2AConnectResponseMessage();
            ret.rsOk = true.ToString();
            // The token handed back is the userId itself, which later posts and list requests must
            // present.
            ret.token = message.userInfo.userId;

            // The acknowledgment is queued to the connecting client before subscribers to
            // ConnectMessageReceived are told.
            TCPManager.sendTCP(client, "#" + ret.serialize() + "|");

            if (enableConnectEcho)
            {

                Thread.Sleep(100);
                A2AUserListResponseMessage ulm = new A2AUserListResponseMessage();
                ulm.rsOk = true;
                ulm.users = new List<A2AUserInfo>();
                message.userInfo.userStatus = A2AUserInfo.USER_JOINING;
                ulm.users.Add(message.userInfo);
            }

            // Subscribers receive the same message object, whose userInfo may have been set to
            // USER_JOINING above.
            if (ConnectMessageReceived != null)
            {
                ConnectMessageReceived(client, message);
            }
        }


        #endregion EventHandlers

        #region support funcs

        // -----------------------------------------------
        /// <summary>
        /// SessionId is the IP of the current machine (plus the port when it is not the default one).
        /// </summary>
        public string GetSessionId()
        {
            // Public name for getSimpleSessionId; the result is the same.
            return getSimpleSessionId();
        }

        #endregion support funcs



        // -----------------------------------------------
        #region Nested Type: TCPManager


        public class TCPManager
        {
            private Thread listenThread;

            public static int portNumber;

            /// <summary>
            /// Address of the relay client; data arriving from it is echoed to all other clients,
            /// and relay messages are sent to it.
            /// </summary>
            public string currentRelayAddress;

            public A2ALocalTCPClient connected;
            public A2ALocalTCPClient disconnected;
            public A2ALocalTCPClient datain;
            public A2ALocalTcpServer srv;


            /// <summary>
            /// Running send counter shared by all instances and updated only through modifyLoad
            /// under STATS_LOCK.
            /// </summary>
            private static int _currentLoad = 0;
            /// <summary>
            /// Cross-domain policy XML sent to every new connection, allowing access from any
            /// domain to any port.
            /// </summary>
            public static string crossDomain =
"<?xml version=\"1.0\"?>" +
"<!DOCTYPE cross-domain-policy SYSTEM" +
"\"http://www.adobe.com/xml/dtds/cross-domain-policy.dtd\">" +
"<cross-domain-policy>" +
"  <site-control permitted-cross-domain-policies=\"all\"/>" +
"  <allow-access-from domain=\"*\" to-ports=\"*\"  />" +
"</cross-domain-policy>";
            /// <summary>
            /// Embedded as an XML comment inside the policy sent on each connection.
            /// </summary>
            public string hostId = "FFFFFFF";
            /// <summary>
            /// Lock object that guards only _currentLoad.
            /// </summary>
            private static String STATS_LOCK = "STATS_LOCK";

            /// <summary>
            /// Subscribes to the static connect, disconnect and data events of A2ALocalTCPClient.
            /// </summary>
            public TCPManager()
            {
                A2ALocalTCPClient.Whocon +=new A2ALocalTCPClient.WhoconEventHandler(whoConnected_changed);
                A2ALocalTCPClient.Whodiscon +=new A2ALocalTCPClient.WhodisconEventHandler(whoDisconnected_changed);
                A2ALocalTCPClient.Datain +=new A2ALocalTCPClient.DatainEventHandler(event_datain);
            }





            /// <summary>
            /// When someone connected
            /// </summary>
            public void whoConnected_changed(string whoConnected)
            {

                // The connected client is found in AllClients by the same address string the event
                // passes.
                A2ALocalTCPClient conC = (A2ALocalTCPClient)A2ALocalTCPClient.AllClients[whoConnected];

                // The policy is ended with CR, LF and a NUL character before sending.
                string msg = crossDomain + (char)13 + (char)10 + (char)0;
                // Inserts the hostId as "<!-- $hostId& -->" right after the opening policy tag.
                msg = msg.Replace("<cross-domain-policy>", "<cross-domain-policy><!-- $" + hostId + "& -->");

                conC.SendMessage(msg);
            }

            /// <summary>
            /// When someone disconnected
            /// </summary>
            public void whoDisconnected_changed(string whoDisconnected)
            {
            }

            public void event_hubRelayConnected(string source)
            {
                this.currentRelayAddress = source;
            }

            /// <summary>
            /// Only data from the current relay is forwarded, and then to every client except the
            /// relay.
            /// </summary>
            public void event_datain(string client, string datastr)
            {

                if (client.CompareTo(currentRelayAddress) == 0)
                {
                    echoTCP(client, datastr);
                }
            }



            /// <summary>
            /// Forwards data to the relay when one is set; otherwise it is dropped.
            /// </summary>
            public void event_newRelayMessage(string client, string datastr, EventArgs e)
            {
                if (!String.IsNullOrEmpty(currentRelayAddress))
                {
                    sendTCP(currentRelayAddress, datastr);
                }
            }


            /// <summary>
            /// It stops listening for incoming connections
            /// </summary>
            public void stopListening()
            {
                try
                {
                    try
                    {
                        // Works on a copy of the values, so AllClients may change while each
                        // client is disconnected; disconnect errors are ignored.
                        foreach (A2ALocalTCPClient client in new ArrayList(A2ALocalTCPClient.AllClients.Values))
                        {
                            client.disconnect();
                        } 
                    }
                    catch (Exception ex) 
                    {
                    }

                    // The listen thread is aborted before the listener is stopped, then srv is
                    // cleared; any failure in these steps is ignored.
                    listenThread.Abort();
                    srv.stopListener();
                    srv = null;
                }
                catch (Exception ex)
                {
                }
            }

            /// <summary>
            /// To start...
            /// </summary>
            public void start()
            {
                // A background thread does not keep the process alive, and DoListen blocks in its
                // accept loop.
                listenThread = new Thread(DoListen);
                listenThread.IsBackground = true;
                listenThread.Start();
            }


            /// <summary>
            /// Echos the message to all the connected clients, except the sender
            /// </summary>
            public static void echoTCP(string exceptClient, string msg)
            {
                // The lock on AllClients is held for the whole fan-out, including the sleeps, so
                // other sends wait until it ends.
                lock (A2ALocalTCPClient.AllClients)
                {
                    try
                    {
                        // The array is one slot longer than the table, so the load grows by the
                        // client count plus one, and the loop skips that empty last slot.
                        object[] clients = new object[A2ALocalTCPClient.AllClients.Count + 1];
                        A2ALocalTCPClient.AllClients.CopyTo(clients, 0);
                        modifyLoad(clients.Length);
                        for (int i = 0; i < clients.Length - 1; i++)
                        {
                            DictionaryEntry dictEntry = (DictionaryEntry)clients[i];
                            if (dictEntry.Value != null)
                            {
                                A2ALocalTCPClient c = (A2ALocalTCPClient)dictEntry.Value;
                                // Clients are matched by their _clientIP against the excluded
                                // address.
                                if (c._clientIP != exceptClient)
                                {
                                    TcpWorker worker = new TcpWorker(c, msg);
                                    Thread hilo1 = new Thread(worker.doWork);
                                    hilo1.Start();
                                    // Each send gets its own thread, started 40 ms apart.
                                    Thread.Sleep(40);

                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }


            /// <summary>
            /// Adds a positive count when sends are queued and a negative one as workers finish.
            /// </summary>
            private static void modifyLoad(int value)
            {
                lock (STATS_LOCK)
                {
                    _currentLoad += value;
                }
            }

            public static int getCurrentLoad()
            {
                return _currentLoad;
            }

            /// <summary>
            /// Envía un mensaje a todas las aplicaciones connectadas que se encuentran escuchando
            /// </summary>
            public static void sendTCP(string msg)
            {
                lock (A2ALocalTCPClient.AllClients)
                {
                    try
                    {
                        // As in echoTCP, the key array is one longer than the table and its last
                        // slot is not used.
                        string[] clients = new string[A2ALocalTCPClient.AllClients.Count + 1];
                        A2ALocalTCPClient.AllClients.Keys.CopyTo(clients, 0);
                        modifyLoad(clients.Length);
                        for (int i = 0; i < clients.Length - 1; i++)
                        {
                            try
                            {
                                A2ALocalTCPClient c = (A2ALocalTCPClient)A2ALocalTCPClient.AllClients[clients[i]];
                                TcpWorker worker = new TcpWorker(c, msg);
                                Thread hilo1 = new Thread(worker.doWork);
                                hilo1.Start();
                                // Sends to all clients with no exclusion, starting one worker
                                // thread every 80 ms.
                                Thread.Sleep(80);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            /// <summary>
            /// Envía un mensaje a la aplicación conectada indicada
            /// </summary>
            public static void sendTCP(string client, string msg)
            {
                lock (A2ALocalTCPClient.AllClients)
                {
                    try
                    {
                        // An unknown address gives null and nothing is queued; the load grows by
                        // one only when a worker is started.
                        A2ALocalTCPClient c = (A2ALocalTCPClient)A2ALocalTCPClient.AllClients[client];
                        if (c != null)
                        {
                            modifyLoad(1);
                            TcpWorker worker = new TcpWorker(c, msg);
                            Thread hilo1 = new Thread(worker.doWork);
                            hilo1.Start();
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }


            #region Listen

            /// <summary>
            /// Runs on listenThread; it creates srv there, so srv stays null until this thread
            /// runs.
            /// </summary>
            public void DoListen()
            {
                srv = new A2ALocalTcpServer();
                srv.listenPort = portNumber;
                srv.mainListen();
            }


            #endregion Listen


            /// <summary>
            /// Is it listening for connections?
            /// </summary>
            public bool isListening()
            {
                // Valid only after the listen thread has created srv and before stopListening
                // clears it.
                return this.srv.listening;
            }

            #region Nested type: TcpWorker

            /// <summary>
            /// Sends one message to one client on its own thread, retrying after a failed send or
            /// an exception.
            /// </summary>
            public class TcpWorker
            {

                public TcpWorker(A2ALocalTCPClient client, string message)
                {
                    this.client = client;
                    this.message = message;
                }

                public A2ALocalTCPClient client;
                public int errorCount;
                public string message;

                public void doWork()
                {
                    // errorCount grows by one on each failed attempt, so after five failures the
                    // next call stops, giving at most five send attempts.
                    if (errorCount > 4) 
                    {
                        modifyLoad(-1);
                        return;
                    }

                    try
                    {
                        if (!client.SendMessage(message))
                        {
                            errorCount++;
                            doWork();
                        }
                    }
                    catch (Exception ex) 
                    {
                        errorCount++;
                        doWork();
                    }
                    modifyLoad(-1);
                }
            }

            #endregion
        }

        #endregion Nested Type: TCPManager


        #region Nested type: A2ALocalTcpServer

        /// <summary>
        /// Accepts TCP connections on listenPort and wraps each one in an A2ALocalTCPClient.
        /// </summary>
        public class A2ALocalTcpServer
        {

            public TcpListener listener;
            public int listenPort;
            public bool listening;

            public A2ALocalTcpServer() { }

            public void mainListen()
            {
                this.listening = false;
                // Listens on every local interface.
                listener = new TcpListener(IPAddress.Any, listenPort);
                try
                {
                    listener.Start();
                    this.listening = true;
                }
                catch (Exception e) 
                {
                    // When the port cannot be bound, listening stays false and the method returns
                    // without accepting.
                    Console.WriteLine("** CANNOT START A2A LOCAL SERVER ***: " + e.Message);
                    return;
                }

                // Accepts connections until the thread ends; accept errors are ignored and the
                // loop goes on.
                while (true)
                {
                    try
                    {
                        A2ALocalTCPClient client = new A2ALocalTCPClient(listener.AcceptTcpClient());
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }






            /// <summary>
            /// Stops accepting and clears the listener, so it cannot be stopped twice.
            /// </summary>
            public void stopListener()
            {
                listener.Stop();
                listener = null;
            }
        }

        #endregion Nested type: A2ALocalTcpServer
    }
}
