/*
 * Runs one newline-terminated TCP connection for a protocol whose frames are "#", an alrania XML
 * element and "|". One constructor dials out to a server, and the other wraps an accepted socket
 * and registers it in the static AllClients table. Both start an asynchronous read loop:
 * ReceiveMessage decodes each chunk, and ProcessMessage splits it into frames, keeping any
 * incomplete tail in buffer. The process methods then parse each frame by its type and raise
 * events. The static events are shared by every instance, while MessageReceived and UserEvent
 * belong to one instance. Outgoing frames go through SendMessage, and post and user-list requests
 * carry the token taken from the last connect response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Web;

namespace AlraNia
{
    public class A2ALocalTCPClient
    {

        /// <summary>
        /// Raised only by the accepting constructor, after the endpoint is stored in AllClients;
        /// the outbound constructor never raises it.
        /// </summary>
        public delegate void WhoconEventHandler(string whoConnected);
        public static event WhoconEventHandler Whocon;

        /// <summary>
        /// Raised by disconnect after the socket is closed and its AllClients entry removed, with
        /// the endpoint text as argument.
        /// </summary>
        public delegate void WhodisconEventHandler(string whoDisconnected);
        public static event WhodisconEventHandler Whodiscon;

        /// <summary>
        /// Raised by ProcessMessage for frames whose type matches none of its checks; the text
        /// passed runs from just after "#" up to and including "|".
        /// </summary>
        public delegate void DatainEventHandler(string client, string datain);
        public static event DatainEventHandler Datain;

        public delegate void PostMessageReceivedEventHandler(string client, A2APostMessage message);
        public static event PostMessageReceivedEventHandler PostMessageReceived;

        public delegate void ConnectMessageReceivedEventHandler(string client, A2AConnectMessage message);
        public static event ConnectMessageReceivedEventHandler ConnectMessageReceived;

        public delegate void ConnectResponseReceivedEventHandler(string client, A2AConnectResponseMessage message);
        public static event ConnectResponseReceivedEventHandler ConnectResponseReceived;

        public delegate void CheckResponseReceivedEventHandler(string client, A2ACheckResponseMessage message);
        public static event CheckResponseReceivedEventHandler CheckResponseReceived;

        public delegate void RequestUserListReceivedEventHandler(string client, A2AUserListMessage message);
        public static event RequestUserListReceivedEventHandler RequestUserListReceived;

        /// <summary>
        /// Instance events, raised by processCheckResponseMessage once per item and once per user
        /// in a check response.
        /// </summary>
        public delegate void MessageReceivedEventHandler(A2AMessageInfo message);
        public event MessageReceivedEventHandler MessageReceived;

        public delegate void UserEventEventHandler(A2AUserInfo user);
        public event UserEventEventHandler UserEvent;
 

        /// <summary>
        /// Collection of connected clients, keyed by remote endpoint
        /// </summary>
        public static Hashtable AllClients = new Hashtable();

        public TcpClient _client;
        /// <summary>
        /// Receive buffer for BeginRead, sized to the socket's ReceiveBufferSize before the read
        /// loop starts.
        /// </summary>
        public byte[] data;
        /// <summary>
        /// Holds text after the last complete frame until the next chunk arrives, where
        /// ProcessMessage joins it to the front.
        /// </summary>
        public string buffer;
        public List<string> listsendBuffer;
        public List<string> sendBuffer;
        /// <summary>
        /// Set from each connect response and copied into post and user-list requests; null until
        /// the first connect response is handled.
        /// </summary>
        public string sessionToken;
        public string whoDisconnected;
        public string whoConnected;

        public string _server;
        public int _port;
        /// <summary>
        /// Remote endpoint text: the key into AllClients and the client argument of the events.
        /// </summary>
        public string _clientIP;
        public static String wait_aSec = "I ROBOT";
        
        /// <summary>
        /// Dials out at once; sendBuffer is created before connect, so it exists even when the
        /// connection fails.
        /// </summary>
        public A2ALocalTCPClient(string server, int port) {
            this._server = server;
            this._port = port;
            sendBuffer = new List<string>();
            connect();
        }

        /// <summary>
        /// Wraps a socket accepted elsewhere. A failure at any step is swallowed and leaves the
        /// later steps undone, so no read starts; for example, Add throws when the endpoint key is
        /// already in AllClients.
        /// </summary>
        public A2ALocalTCPClient(TcpClient client)
        {
            try {
                _client = client;
                _clientIP = client.Client.RemoteEndPoint.ToString();
                AllClients.Add(_clientIP, this);

                whoConnected = _clientIP;

                if (Whocon != null)
                    Whocon(whoConnected);

                // Array.Resize on a null array allocates a new array of that length.
                Array.Resize(ref data, _client.ReceiveBufferSize);
                _client.GetStream().BeginRead(data, 0, Convert.ToInt32(_client.ReceiveBufferSize), ReceiveMessage, null);
                sendBuffer = new List<string>();
            } catch (Exception) {

            }
        }

        /// <summary>
        /// Opens the connection, sets send and receive timeouts in milliseconds for synchronous
        /// calls, and starts the read loop. It returns false and writes the error to the console if
        /// any step throws.
        /// </summary>
        public bool connect() {
            try {
                _client = new TcpClient(_server, _port);
                _clientIP = _client.Client.RemoteEndPoint.ToString();
                _client.SendTimeout = 25000;
                _client.ReceiveTimeout = 15000;
                
                Array.Resize(ref data, _client.ReceiveBufferSize);
                _client.GetStream().BeginRead(data, 0, Convert.ToInt32(_client.ReceiveBufferSize), ReceiveMessage, null);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Identifies the connection by its target: the host alone when the port is 25987,
        /// otherwise "host:port". For example, server "srv" and port 8080 give "srv:8080".
        /// </summary>
        public string getSessionId() {
            if (_port == 25987) {
                return _server;
            }
            return _server + ":" + _port;
        }

        /// <summary>
        /// Tears down in a fixed order: close the socket, unregister it, clear _client, then raise
        /// Whodiscon and log. Any exception ends the method silently. A second call finds _client
        /// null, throws at Close and does nothing else.
        /// </summary>
        public void disconnect() {
            try {
                _client.Close();
                AllClients.Remove(_clientIP);

                whoDisconnected = _clientIP;
                _client = null;

                if (Whodiscon != null)
                    Whodiscon(whoDisconnected);

                LogMgr.log(ToString(), "*********** CLIENT DISCONNECTED: " + _clientIP + " ***************************");
            } catch (Exception) {
            }
            
        }

        /// <summary>
        /// Callback for every BeginRead. It finishes the read under a lock on the stream and treats
        /// zero bytes as the peer closing. It decodes the bytes as UTF-8, drops one trailing
        /// newline and hands the text to ProcessMessage. Only then does it arm the next read, so
        /// chunks are handled one at a time in arrival order.
        /// </summary>
        public void ReceiveMessage(IAsyncResult ar) {
            var str = String.Empty;
            int bytesRead;
            try {
                lock(_client.GetStream()) {
                    bytesRead = _client.GetStream().EndRead(ar);

                    if (bytesRead < 1) {
                        disconnect();
                        return;
                    }

                    str = Encoding.UTF8.GetString(data, 0, bytesRead);
                    if ((str.Substring(str.Length - 1)).CompareTo("\n") == 0) str = str.Substring(0, str.Length - 1);

                }
            } catch (System.IO.IOException err) {
                LogMgr.log(ToString(), "EXCEPTCIÓN EN TCP CLient ReceiveMessage (eliminando conexión): " + err.ToString());

                // After an I/O failure the connection is dropped. The BeginRead below then throws
                // on the cleared _client, the exception is swallowed, and the loop ends.
                disconnect();
            } catch (Exception err) {
                LogMgr.log(ToString(), "EXCEPTCIÓN EN TCP CLient ReceiveMessage: " + err.ToString());
            }
            
            try {
                if (str.Length > 0) {
                    ProcessMessage(str, _clientIP);
                }
            } catch (Exception) {

            }
            try {
                _client.GetStream().BeginRead(data, 0, Convert.ToInt32(_client.ReceiveBufferSize), ReceiveMessage, null);
            } catch (Exception) {
            }

            
        }

        /// <summary>
        /// Acknowledges a received message id with a successful ack frame.
        /// </summary>
        public void sendAck(string messageId) {

            var ack = new A2AAckMessage();
            ack.rsOk = true;
            ack.messageId = messageId;
            SendMessage("#" + ack.serialize() + "|");
        }
        
        /// <summary>
        /// Writes one frame under the same stream lock that ReceiveMessage uses. It adds "\n",
        /// which follows a frame's closing "|" to form the "|\n" end mark that ProcessMessage looks
        /// for. Returns false when there is no client or the write throws. An
        /// InvalidOperationException, thrown when the socket is not connected, also disconnects.
        /// </summary>
        public bool SendMessage(string message)
        {
            if (_client == null) return false;
            try
            {
                lock (_client.GetStream())
                {
                    NetworkStream ns = _client.GetStream();
                    byte[] dtsend = Encoding.UTF8.GetBytes(message + "\n");
                    ns.Write(dtsend, 0, dtsend.Length);
                    ns.Flush();

                }
            }
            catch (System.InvalidOperationException) {
                disconnect();
                return false;
            }
            catch (Exception) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Splits received text into frames, each from a "#" mark to its closing "|" mark, and dispatches each one by its type
        /// attribute. Any text after the last mark is kept in buffer and joined to the front of the
        /// next chunk.
        /// </summary>
        public void ProcessMessage(string str, String theIP) {
            // Text from the first NUL character on is dropped, unless the NUL is the very first
            // character, since only a position above zero truncates.
            int a_posi, char_end = str.IndexOf(Convert.ToChar(0));
            if (char_end > 0)
                str = str.Substring(0, char_end);

            // Text held from the previous chunk is joined to the front before frames are sought.
            str = buffer + str;
            buffer = String.Empty;
            a_posi = str.IndexOf("#");
            int myoldposi = 0;
            while (a_posi > -1) {
                // A frame runs from "#" to a "|" followed by the newline SendMessage adds, or to a
                // "|" closing the chunk, whose newline ReceiveMessage drops. For "#<x>|", the
                // segment is "<x>|".
                int end_posi = str.IndexOf("|\n", a_posi + 1);
                // Example: "#A|\n#B|" first yields "A|", with the end found at 2 and myoldposi set
                // to 3. It then yields "B|" through the EndsWith case at 6, leaving myoldposi at 7
                // and buffer empty. For "#A|\n#B", the second frame has no end, so the loop breaks
                // and keeps "\n#B" for the next chunk.
                if (end_posi < 0 && str.EndsWith("|")) end_posi = str.Length - 1;
                if (end_posi < 0) break;
                string s = str.Substring(a_posi + 1, end_posi - a_posi);
                myoldposi = end_posi + 1;
                
                // The checks run in this order and the first match wins. Each attribute must end
                // with its closing quote, so type="postResponse" does not match "post" and falls
                // through to Datain.
                if (s.IndexOf("type=\"post\"") > -1) {
                    processPostMessage(theIP, s);
                } else if (s.IndexOf("type=\"connect\"") > -1) {
                    processConnectMessage(theIP, s);
                } else if (s.IndexOf("type=\"connectResponse\"") > -1) {

                    processConnectResponseMessage(theIP, s);
                } else if (s.IndexOf("type=\"checkResponse\"") > -1) {

                    processCheckResponseMessage(theIP, s);
                } else if (s.IndexOf("type=\"userList\"") > -1) {

                    processuserListMessage(theIP, s);
                } else if (Datain != null)
                    Datain(theIP, s);

                // The next frame starts at the first "#" after the end of this one.
                a_posi = str.IndexOf("#", myoldposi);
            }
            if (str.Length > myoldposi)
                buffer = str.Substring(myoldposi);


        }


        /// <summary>
        /// Parses a post frame, lets PostMessageReceived handlers run, then replies with a
        /// successful post response that echoes userMessageId. If parsing or a handler throws, the
        /// catch skips the reply.
        /// </summary>
        public void processPostMessage(string source, string message) {
            try {
                
                var postMessage = new A2APostMessage(message);

                var response = new A2APostResponseMessage();
                response.rsOk = true;
                response.userMessageId = postMessage.userMessageId;

                

                if (PostMessageReceived != null) {
                    PostMessageReceived(source, postMessage);
                }

                SendMessage("#" + response.serialize() + "|");

            } catch (Exception) {
            }
        }

        public void processConnectMessage(string source, string message) {
            try {
                
                var exMessage = new A2AConnectMessage(message);
                if (ConnectMessageReceived != null) {
                    ConnectMessageReceived(source, exMessage);
                }
            } catch (Exception ex) {
                LogMgr.log(ToString(), ex.Message);
            }
        }

        /// <summary>
        /// Returns false when there is no socket, after running disconnect, which then stops at its
        /// first step. Otherwise it returns TcpClient.Connected, which reflects the state as of the
        /// last send or receive.
        /// </summary>
        public bool isConnected() {
            if (_client == null) {
                disconnect();
                return false;
            }

            return _client.Connected;
        }

        /// <summary>
        /// The response's token replaces sessionToken before the handlers run, so they see the new
        /// token already stored.
        /// </summary>
        public void processConnectResponseMessage(string source, string message) {
            try {

                var exMessage = new A2AConnectResponseMessage(message);
                sessionToken = exMessage.token;

                if (ConnectResponseReceived != null) {
                    ConnectResponseReceived(source, exMessage);
                }
            } catch (Exception ex) {
                LogMgr.log(ToString(), ex.Message);
            }
        }

        /// <summary>
        /// Raises MessageReceived for each item and UserEvent for each user, then
        /// CheckResponseReceived with the whole message. A null list is skipped, and a throwing
        /// handler stops all the events after it.
        /// </summary>
        public void processCheckResponseMessage(string source, string message) {
            try {
                var exMessage = new A2ACheckResponseMessage(message);

                if (exMessage.items != null) {
                    foreach (var elem in exMessage.items) {
                        if (MessageReceived != null) {
                            MessageReceived(elem);
                        }
                    }
                }

                if (exMessage.users != null) {
                    foreach (var elem in exMessage.users) {
                        if (UserEvent != null) {
                            UserEvent(elem);
                        }
                    }
                }

                if (CheckResponseReceived != null) {
                    CheckResponseReceived(source, exMessage);
                }
            } catch (Exception ex) {
                LogMgr.log(ToString(), ex.Message);
            }
        }

        public void processuserListMessage(string source, string message) {
            try {

                if (RequestUserListReceived != null) {
                    RequestUserListReceived(source, new A2AUserListMessage(message));
                }
            } catch (Exception ex) {
                LogMgr.log(ToString(), ex.Message);
            }
        }

        /// <summary>
        /// Reapplies the timeouts to the open socket and sends a connect frame carrying userInfo.
        /// Returns false if _client is null or the send fails.
        /// </summary>
        public bool connect(string sessionId, A2AUserInfo userInfo) {
            
            A2AConnectMessage connectMessage = new A2AConnectMessage();
            connectMessage.userInfo = userInfo;

            try {
               
                _client.SendTimeout = 25000;
                _client.ReceiveTimeout = 15000;
                
                
                
                return sendConnect(connectMessage);
            } catch (Exception) {
                
            }

            return false;
        }

        public bool sendPostMessage(A2APostMessage message) {
            return SendMessage("#" + message.serialize() + "|");
        }

        public bool sendConnect(A2AConnectMessage message) {
            return SendMessage("#" + message.serialize() + "|");
        }

        /// <summary>
        /// Builds a user-list request that carries the current session token.
        /// </summary>
        public void requestUserList() {
            A2AUserListMessage message = new A2AUserListMessage();
            message.token = sessionToken;
            requestUserList(message);
        }

        public void requestUserList(A2AUserListMessage message) {
            SendMessage("#" + message.serialize() + "|");
        }

        /// <summary>
        /// Sends a post with isBroadcast set to true and the literal text "null" as the destination
        /// id.
        /// </summary>
        public bool broadcastMessage(String messageType, String messageContent) {
            return doPostMessage("null", messageType, messageContent, true);
        }

        public bool postMessage(String destinationUserId, String messageType, String messageContent) {
            return doPostMessage(destinationUserId, messageType, messageContent, false);
        }

        /// <summary>
        /// Builds a post from the arguments; the default constructor gives it a fresh id and
        /// userMessageId.
        /// </summary>
        public bool doPostMessage(String destinationUserId, String messageType, String messageContent, Boolean isBroadcast) {

            A2APostMessage message = new A2APostMessage();
            message.token = sessionToken;
            message.destinationUserId = destinationUserId;
            message.messageType = messageType;
            message.messageContent = messageContent;
            message.isBroadcast = isBroadcast;

            return sendPostMessage(message);
        }

        /// <summary>
        /// Overwrites pm's token with the current session token before sending.
        /// </summary>
        public bool postMessage(A2APostMessage pm) {
            pm.token = sessionToken;
            return sendPostMessage(pm);
        }
    }
}
