/*
 * Keeps one TCP connection to a server and exchanges text frames of the form EDMnnn[payload]|,
 * each ended by a pipe. connect opens the socket and starts an asynchronous read loop. In that
 * loop ReceiveMessage decodes each chunk as UTF-8 and hands it to ProcessMessage, which rejoins
 * frames split across reads using the buffer field. ProcessMessage passes each complete frame to
 * the matching processEM001 to processEM006 parser, which strips the tag and the trailing "]|" and
 * raises one of the static events. Outgoing frames go through SendMessage, which locks the same
 * network stream object that the read loop locks.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using AlraNia;
using garviNo.Utility;

namespace garviNo.Flow.Services
{
    public class HttpLiteClient
    {
        /// <summary>
        /// The events are static, so handlers attached here receive frames from every instance. The
        /// source argument carries the remote endpoint string (or, for EDM006, the text after the
        /// colon) so callers can tell connections apart.
        /// </summary>
        public static event beginPollRequestedEventHandler beginPollRequested;
        public static event userListRequestedEventHandler userListRequested;
        public static event endPollRequestedEventHandler endPollRequested;
        public static event deviceMessageEventHandler deviceMessage;
        public static event applicationPresentEventHandler applicationPresent;
        public static event userListReceivedEventHandler userListReceived;

        private TcpClient _client;
        /// <summary>
        /// Receive buffer, sized to ReceiveBufferSize in connect and reused by every BeginRead;
        /// after each read only the first bytesRead bytes are valid.
        /// </summary>
        private byte[] data;
        /// <summary>
        /// Holds the text after the last '|' seen, an unfinished frame carried over to the next
        /// read; it starts as null, which string concatenation treats as empty.
        /// </summary>
        private string buffer;
        private string _server;
        private int _port;
        public string messageReceived;
        public string whoDisconnected;
        public string whoConnected;
        /// <summary>
        /// Remote endpoint string captured in connect and passed as the source of every raised
        /// event; disconnect clears it.
        /// </summary>
        public string _clientIP;

        public static string wait_aSec = "I ROBOT";
        
        public delegate void beginPollRequestedEventHandler(string source, FlowDomain.FlowQuestion question);
        public delegate void userListRequestedEventHandler(string source, bool onlyPending);
        public delegate void endPollRequestedEventHandler(string source, string internalQuestionId);        
        public delegate void deviceMessageEventHandler(string source, string deviceId, string message);
        public delegate void applicationPresentEventHandler(string source, string message);
        public delegate void userListReceivedEventHandler(string source, List<FlowDomain.FlowParticipant> users);

        //********************************** default constructor
        public HttpLiteClient()
        {				
        }
			
        //********************************** parameterized constructor
        public HttpLiteClient(string server, int port)
        {	
            _server = server;
            _port = port;
            // Connects at once. With the default constructor, server and port must be set and
            // connect called before connected, send or any request method, because _client stays
            // null until then.
            connect();
        }

        //********************************** server
        public string server
        {
            get { return _server; }
            set { _server = value; }
        }
        
        //********************************** port
        public int port
        {
            get { return _port; }
            set { _port = value; }
        }

        //********************************** connected
        public bool connected
        {
            // After a failed first connect this reads an unconnected TcpClient, so it returns
            // false instead of failing.
            get { return _client.Connected;}
        }

        //send message to  server
        public void send(string data)
        {

            // Nothing is written when the socket is not connected; unlike the request methods,
            // send reports no result, and a write failure is only logged.
            if (_client.Connected)
            {
                try
                {                    
                    SendMessage(data);
                }
                catch (Exception ex)
                {
                    LogMgr.log(this.GetType().ToString(), ex.Message);
                }
            }

        }

        //request user list from server
        public bool requestUserList(bool onlyPending)
        {
           
            if (_client.Connected)
            {
                try
                {
                  // Concatenating a bool yields "True" or "False", e.g. EDM004[True]|, which is
                  // why processEM004 compares case-insensitively.
                  SendMessage("EDM004[" + onlyPending + "]|");
                    // Returns true only once SendMessage has written and flushed the whole frame;
                    // a closed socket or a write exception both give false.
                    return true;

                }
                catch (Exception ex)
                {
                    LogMgr.log(this.GetType().ToString(), ex.Message);
                }
            }
            return false;
        }

        //notify server that the feedback has ended on the local host
        public bool requestEndPoll(string internalQuestionId)
        {

            if (_client.Connected)
            {
                try
                {                    
                    // Example: id q17 gives the frame EDM002[q17]|, which processEM002 on the
                    // receiving side reduces back to q17.
                    SendMessage("EDM002[" + internalQuestionId + "]|");
                    return true;

                }
                catch (Exception ex)
                {
                    LogMgr.log(this.GetType().ToString(), ex.Message);
                }
            }
            return false;
        }
        
        //send device message to our server
        public bool sendDeviceMessage(string deviceId, string message)
        {     
            if (_client.Connected)
            {
                try
                {
                    // Device id and text are joined by '-'. processEM003 splits at the first '-',
                    // so the id must not contain one while the message may: d1-a-b parses as id d1
                    // and message a-b.
                    SendMessage("EDM003[" + deviceId + "-" + message + "]|");
                    return true;

                }
                catch (Exception ex)
                {
                    LogMgr.log(this.GetType().ToString(), ex.Message);
                }
            }
            return false;
        }
        
        //close connection
        public void disconnect()
        {
            try
            {
                // The TcpClient object stays after Close, so connected reports false afterwards
                // and connect can replace it; errors while closing are ignored.
                _client.Close();
                _clientIP = null;
            }
            catch (Exception e)
            {
            }
        }

        //try to connect to the specified server
        public void connect()
        {
            try
            {
                // This constructor resolves the host and connects synchronously, so connect blocks
                // until the attempt succeeds or fails.
                _client = new TcpClient(_server, _port);                               
              _clientIP = _client.Client.RemoteEndPoint.ToString();
              data = new byte[_client.ReceiveBufferSize];

              // Starts the receive loop: each completed read calls ReceiveMessage, which issues
              // the next BeginRead itself.
              _client.GetStream().BeginRead(data, 0, Convert.ToInt32(_client.ReceiveBufferSize), ReceiveMessage, null);
           }
            catch (Exception e)
            {
                LogMgr.log(this.GetType().ToString(), e.Message);
                // If the first attempt fails, an unconnected client is put in place so the
                // Connected checks elsewhere read false instead of hitting null; a client left
                // from an earlier attempt is kept as it is.
                if (_client == null)
                {
                    _client = new TcpClient();
                }
            }
        }
       
        //wait for data to be received
        private void ReceiveMessage(IAsyncResult ar)
        {
            int bytesRead = 0;
            string message = string.Empty;
            try
            {
                // EndRead and BeginRead run under the same stream lock that SendMessage takes, so
                // these steps never overlap a write done through SendMessage.
                lock (_client.GetStream())
                {
                    bytesRead = _client.GetStream().EndRead(ar);
                }

                // Zero bytes means the remote side closed the connection, so the socket is closed
                // and no further read is started.
                if (bytesRead < 1)
                {
                    disconnect();
                    return;
                }

                // Only this read's bytes are decoded; a frame may arrive spread over several
                // reads, and ProcessMessage joins the pieces.
                message= Encoding.UTF8.GetString(data, 0, bytesRead);
                LogMgr.log(this.GetType().ToString(), "RR: " + message);
                
                // Parse errors are swallowed so that one bad frame does not stop the loop; the
                // next read is still started below.
                try
                {
                    ProcessMessage(message, _clientIP);
                }
                catch (Exception e2)
                {
                }

                lock (_client.GetStream())
                {                    
                    // Re-arms the read. If anything outside the inner try throws, the outer catch
                    // swallows it and the loop ends with no new BeginRead.
                    _client.GetStream().BeginRead(data, 0, Convert.ToInt32(_client.ReceiveBufferSize), ReceiveMessage, null);
                }
            }
            catch (Exception e)
            {
            }
        }

        //sends a message to the server
        private void SendMessage(string message)
        {
            try
            {
                NetworkStream outStream = null;
                lock (_client.GetStream())
                {
                    outStream = _client.GetStream();
                    Byte[] sendBytes = Encoding.UTF8.GetBytes(message);
                    outStream.Write(sendBytes, 0, sendBytes.Length);
                    outStream.Flush();
                }

            }
            catch (Exception ex)
            {
                // Rethrows so each caller decides what to do: send logs the error, and the request
                // methods log it and return false.
                throw;
            }
        }

        //check for recognized commands in message sent from server
        private void ProcessMessage(string str, string theIP)
        {
            int pos = 0;
            int count = 0;
            string tmpMessage = null;

            // Everything from the first NUL character onward is dropped. A NUL at index 0 is not
            // cut, because count must be above 0, and -1 means there is none.
            count = str.IndexOf(Convert.ToChar(0).ToString());

            if (count > 0)
            {
                str = str.Substring(0, count);
            }


            // Each call handles only the first '|'; the text before it, after any carried-over
            // buffer, forms one frame.
            pos = str.IndexOf("|");
            if (pos > -1)
            {
                // Example: buffer "EDM0" and str "04[true]|ED" give tmpMessage "EDM004[true]|" and
                // leave "ED" as the new buffer.
                tmpMessage = buffer + str.Substring(0, pos + 1);
                if (str.Length > pos)
                {
                    buffer = str.Substring(pos + 1);
                }
                else
                {
                    buffer = string.Empty;
                }

                
                //check for begin poll
                if (tmpMessage.IndexOf("EDM001[") > -1)
                {
                    // Each tag check is a separate if, so a frame holding several tags reaches
                    // every matching parser; text ahead of a tag is dropped, since each parser
                    // starts at its tag.
                    processEM001(theIP, tmpMessage);
                }

                //check for end poll
                if (tmpMessage.IndexOf("EDM002[") > -1)
                {
                    processEM002(theIP, tmpMessage);
                }

                //check for device messages
                if (tmpMessage.IndexOf("EDM003[") > -1)
                {
                    processEM003(theIP, tmpMessage);
                }

                //check for a request for a user list
                if (tmpMessage.IndexOf("EDM004[") > -1)
                {
                    processEM004(theIP, tmpMessage);
                }
                
                 //check for a user list
                if (tmpMessage.IndexOf("EDM005[") > -1)
                {
                    processEM005(theIP, tmpMessage);
                }

                 //check for an application
                if (tmpMessage.IndexOf("EDM006[") > -1)
                {
                    processEM006(theIP, tmpMessage);
                }

                // Further complete frames left in this chunk are handled by recursion, one '|' per
                // call; the buffer is cleared first because the recursive call puts it in front of
                // its input again.
                if (buffer.IndexOf("|") > -1)
                {
                    string rest = buffer;
                    buffer = string.Empty;
                    ProcessMessage(rest, theIP);
                }
            }
            else
            {
                // No '|' yet: pos is -1, so Substring(0) appends the whole chunk, and the frame
                // waits for its terminator in a later read.
                buffer = buffer + str.Substring(pos + 1);
            }
                        
        }

        //process question sent from server
        private void processEM001(string source, string message)
        {
            // Skips the seven characters of "EDM001[" and then the final "]|", leaving the payload
            // for the FlowQuestion constructor; if that throws, the error is logged and no event
            // is raised.
            message = message.Substring(message.IndexOf("EDM001[") + 7);
            message = message.Substring(0, message.Length - 2);
            try
            {
                FlowDomain.FlowQuestion fq = null;
                fq = new FlowDomain.FlowQuestion(message);

                if (beginPollRequested != null)
                {
                    beginPollRequested(source, fq);
                }
            }
            catch (Exception ex)
            {
                LogMgr.log(this.GetType().ToString(), ex.Message);
            }
            
        }

        //end poll with the specified question id
        private void processEM002(string source, string message)
        {           
            // Example: "EDM002[q17]|" becomes "q17]|" and then "q17", which is passed on as the
            // question id.
            message = message.Substring(message.IndexOf("EDM002[") + 7);
            message = message.Substring(0, message.Length - 2);
            try
            {
                if (endPollRequested != null)
                {
                    endPollRequested(source, message);
                }
            }
            catch (Exception ex)
            {
                LogMgr.log(this.GetType().ToString(), ex.Message);
            }

        }

        //device message sent from server
        private void processEM003(string source, string message)
        {
            message = message.Substring(message.IndexOf("EDM003[") + 7);
            message = message.Substring(0, message.Length - 2);
            string devId = null;

            int count = 0;
            // Splits at the first '-'. This runs outside the try, so a payload with no '-' throws
            // from Substring(0, -1), and the catch around ProcessMessage in ReceiveMessage
            // swallows it.
            count = message.IndexOf("-");
            devId = message.Substring(0, count);
            message = message.Substring(count + 1);

            try
            {
                if (deviceMessage != null)
                {
                    deviceMessage(source, devId, message);
                }
            }
            catch (Exception ex)
            {
                LogMgr.log(this.GetType().ToString(), ex.Message);
            }

        }

        //request a user list
        private void processEM004(string source, string message)
        {
            message = message.Substring(message.IndexOf("EDM004[") + 7);
            message = message.Substring(0, message.Length - 2);
            // Case-insensitive, so the "True" written by requestUserList matches; any other text,
            // including an empty payload, means false.
            bool onlyPending = (message.ToLower() == "true");

            try
            {
                if (userListRequested != null)
                {
                    userListRequested(source, onlyPending);
                }
            }
            catch (Exception ex)
            {
                LogMgr.log(this.GetType().ToString(), ex.Message);
            }            
        }
        
        //the userlist is sent to this from the central PC
        private void processEM005(string source, string message)
        {
            message = message.Substring(message.IndexOf("EDM005[") + 7);
            message = message.Substring(0, message.Length - 2);

            try
            {
                List<FlowDomain.FlowParticipant> users = new List<FlowDomain.FlowParticipant>();

                // The payload and the new list go to addUsers, and the list as it stands
                // afterwards is what the event carries.
                new FlowDomain.FlowParticipant().addUsers(message, users);

                if (userListReceived != null)
                {
                    userListReceived(source, users);
                }
            }
            catch (Exception e)
            {
                LogMgr.log(this.GetType().ToString(), e.Message);
            }
        }

        //an application was launched
        private void processEM006(string source, string message)
        {
           
            message = message.Substring(message.IndexOf("EDM006[") + 7);
            message = message.Substring(0, message.Length - 2);
            int pos = 0;
            string appName=null;

            // A colon after the first character splits the payload, e.g. "Viewer:desk2" gives
            // appName Viewer and source desk2, which replaces the endpoint string; with no colon,
            // or a colon at the start, the whole payload is the name.
            pos = message.IndexOf(":");
            if (pos > 0)
            {
                source = message.Substring(pos + 1);
                appName = message.Substring(0, pos);
            }
            else
            {
                appName = message;
            }

            try
            {
                if (applicationPresent != null)
                {
                    applicationPresent(source, appName);
                }
            }
            catch (Exception ex)
            {
                LogMgr.log(this.GetType().ToString(), ex.Message);
            }

        }
        
    }
}
