/*
 * Turns raw client traffic into question-flow events. The constructor subscribes to
 * HttpUrlClient's static connect, disconnect and data events, and startListening creates an
 * HttpUrlLServer on portNumber, moving to random ports when listening throws. Each data string may
 * first be echoed to the other clients. When it holds an HTTP request line, the sender gets a
 * fixed plain-text reply and is disconnected, and only then is the request path parsed into a
 * FlowQuestion. The query text decides whether clearRequest, questionPrepareRequest or
 * questionLaunchRequest is raised. All these events are static, so subscribers hear what every
 * instance handles.
 */
using System;
using System.Threading;
using FlowDomain;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Globalization;
using garviNo.FlowUtils.Services;
using FlowDomainDTO;

namespace garviNo.Flow.Services
{
    public class HttpLiteURLServer
    {
        /// <summary>
        /// Port requested before startListening. Afterwards it holds the port actually used by the
        /// server, or -1 when ten attempts failed.
        /// </summary>
        public int portNumber;
        public static string hostId;

        public bool urlMode;

        private System.Threading.Thread listenThread;

        private HttpTcpClient WithEvents_connected;
        private HttpTcpClient WithEvents_disconnected;
        private HttpTcpClient WithEvents_datain;

        private HttpUrlLServer srv;

        public delegate void clientConnectedEventHandler(string source);

        private static clientConnectedEventHandler clientConnectedEvent;

        /// <summary>
        /// Subscribing uses a lock-free retry. It reads the current delegate and builds the
        /// combined one, then stores it with CompareExchange only if no other thread replaced the
        /// field in between. Otherwise it loops with the newer value. Raised with the client id
        /// when HttpUrlClient reports a new connection.
        /// </summary>
        public static event clientConnectedEventHandler clientConnected
        {
            add
            {
                clientConnectedEventHandler ev2;
                clientConnectedEventHandler ev1 = clientConnectedEvent;
                do
                {
                    ev2 = ev1;
                    clientConnectedEventHandler ev3 = (clientConnectedEventHandler)System.Delegate.Combine(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref clientConnectedEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
            // Same compare-and-retry loop as add. Removing a handler that was never added leaves
            // the list as it was.
            remove
            {
                clientConnectedEventHandler ev2;
                clientConnectedEventHandler ev1 = clientConnectedEvent;
                do
                {
                    ev2 = ev1;
                    clientConnectedEventHandler ev3 = (clientConnectedEventHandler)System.Delegate.Remove(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref clientConnectedEvent, ev3, ev2);
                }
                while ((ev1 != ev2));

            }
        }

        public delegate void clientDisconnectedEventHandler(string source);

        private static clientDisconnectedEventHandler clientDisconnectedEvent;

        /// <summary>
        /// Raised with the id of a client that HttpUrlClient reports as gone. Add and remove use
        /// the same compare-and-retry pattern.
        /// </summary>
        public static event clientDisconnectedEventHandler clientDisconnected
        {
            add
            {
                clientDisconnectedEventHandler ev2;
                clientDisconnectedEventHandler ev1 = clientDisconnectedEvent;
                do
                {
                    ev2 = ev1;
                    clientDisconnectedEventHandler ev3 = (clientDisconnectedEventHandler)System.Delegate.Combine(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref clientDisconnectedEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
            remove
            {
                clientDisconnectedEventHandler ev2;
                clientDisconnectedEventHandler ev1 = clientDisconnectedEvent;
                do
                {
                    ev2 = ev1;
                    clientDisconnectedEventHandler ev3 = (clientDisconnectedEventHandler)System.Delegate.Remove(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref clientDisconnectedEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
        }

        public delegate void questionPrepareRequestEventHandler(string source, FlowQuestion question);

        private static questionPrepareRequestEventHandler questionPrepareRequestEvent;

        /// <summary>
        /// Raised with the sender id and the parsed question when the data string contains
        /// prepare?src=.
        /// </summary>
        public static event questionPrepareRequestEventHandler questionPrepareRequest
        {
            add
            {
                questionPrepareRequestEventHandler ev2;
                questionPrepareRequestEventHandler ev1 = questionPrepareRequestEvent;
                do
                {
                    ev2 = ev1;
                    questionPrepareRequestEventHandler ev3 = (questionPrepareRequestEventHandler)System.Delegate.Combine(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref questionPrepareRequestEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
            remove
            {
                questionPrepareRequestEventHandler ev2;
                questionPrepareRequestEventHandler ev1 = questionPrepareRequestEvent;
                do
                {
                    ev2 = ev1;
                    questionPrepareRequestEventHandler ev3 = (questionPrepareRequestEventHandler)System.Delegate.Remove(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref questionPrepareRequestEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
        }

        public delegate void clearRequestEventHandler(string source);

        private static clearRequestEventHandler clearRequestEvent;

        /// <summary>
        /// Raised with the sender id when the data string contains clear?src=. No question is
        /// parsed in that case.
        /// </summary>
        public static event clearRequestEventHandler clearRequest
        {
            add
            {
                clearRequestEventHandler ev2;
                clearRequestEventHandler ev1 = clearRequestEvent;
                do
                {
                    ev2 = ev1;
                    clearRequestEventHandler ev3 = (clearRequestEventHandler)System.Delegate.Combine(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref clearRequestEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
            remove
            {
                clearRequestEventHandler ev2;
                clearRequestEventHandler ev1 = clearRequestEvent;
                do
                {
                    ev2 = ev1;
                    clearRequestEventHandler ev3 = (clearRequestEventHandler)System.Delegate.Remove(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref clearRequestEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
        }

        public delegate void questionLaunchRequestEventHandler(string source, FlowQuestion question);

        private static questionLaunchRequestEventHandler questionLaunchRequestEvent;

        /// <summary>
        /// Raised with the parsed question for any HTTP request that is neither a clear nor a
        /// prepare request.
        /// </summary>
        public static event questionLaunchRequestEventHandler questionLaunchRequest
        {
            add
            {
                questionLaunchRequestEventHandler ev2;
                questionLaunchRequestEventHandler ev1 = questionLaunchRequestEvent;
                do
                {
                    ev2 = ev1;
                    questionLaunchRequestEventHandler ev3 = (questionLaunchRequestEventHandler)System.Delegate.Combine(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref questionLaunchRequestEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
            remove
            {
                questionLaunchRequestEventHandler ev2;
                questionLaunchRequestEventHandler ev1 = questionLaunchRequestEvent;
                do
                {
                    ev2 = ev1;
                    questionLaunchRequestEventHandler ev3 = (questionLaunchRequestEventHandler)System.Delegate.Remove(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref questionLaunchRequestEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
        }

        /// <summary>
        /// Assigning swaps the subscription to HttpTcpClient's static whocon event. The old handler
        /// is removed only if a client was set, and a handler is added only for a non-null value,
        /// so repeated assignments keep at most one subscription. Because whocon is static, the
        /// handler hears connections from every HttpTcpClient, not only the assigned one.
        /// </summary>
        public HttpTcpClient connected
        {
            get
            {
                return WithEvents_connected;
            }
            set
            {if (WithEvents_connected != null)
                {
                    HttpTcpClient.whocon -= new HttpTcpClient.whoconEventHandler(whoConnected_changed);
                }
                WithEvents_connected = value;
                if (WithEvents_connected != null)
                {
                    HttpTcpClient.whocon += new HttpTcpClient.whoconEventHandler(whoConnected_changed);
                }
            }
        }
        /// <summary>
        /// Same swap pattern as connected, applied to the static whodiscon event.
        /// </summary>
        public HttpTcpClient disconnected
        {
            get
            {
                return WithEvents_disconnected;
            }
            set
            {
                if (WithEvents_disconnected != null)
                {
                    HttpTcpClient.whodiscon -= new HttpTcpClient.whodisconEventHandler(whoDisconnected_changed);
                }
                WithEvents_disconnected = value;
                if (WithEvents_disconnected != null)
                {
                    HttpTcpClient.whodiscon += new HttpTcpClient.whodisconEventHandler(whoDisconnected_changed);
                }
            }
        }
        /// <summary>
        /// Same swap pattern, for HttpTcpClient.datain. That event delivers '|'-terminated messages
        /// into datain_changed, the same handler HttpUrlClient data reaches.
        /// </summary>
        public HttpTcpClient datain
        {
            get
            {
                return WithEvents_datain;
            }
            set
            {
                if (WithEvents_datain != null)
                {
                    HttpTcpClient.datain -= new HttpTcpClient.datainEventHandler(datain_changed);
                }
                WithEvents_datain = value;
                if (WithEvents_datain != null)
                {
                    HttpTcpClient.datain += new HttpTcpClient.datainEventHandler(datain_changed);
                }
            }
        }

        /// <summary>
        /// Each instance adds its own handlers to the static HttpUrlClient events. With two
        /// instances, every incoming string would be echoed, answered and raised twice.
        /// </summary>
        public HttpLiteURLServer()
        {
            HttpUrlClient.whocon += new HttpUrlClient.whoconEventHandler(whoConnected_changed);
            HttpUrlClient.whodiscon += new HttpUrlClient.whodisconEventHandler(whoDisconnected_changed);
            HttpUrlClient.datain += new HttpUrlClient.datainEventHandler(datain_changed);
        }

        /// <summary>
        /// When true, every incoming string is relayed verbatim to all other clients before any
        /// parsing, whether or not it is an HTTP request.
        /// </summary>
        public bool echoEnabled = true;

        /// <summary>
        /// Cross-domain policy XML that permits access from any domain to any port.
        /// </summary>
        public static string crossDomain = 
@"<?xml version=""1.0""?><!DOCTYPE cross-domain-policy SYSTEM""http://www.adobe.com/xml/dtds/cross-domain-policy.dtd""><cross-domain-policy>  <site-control permitted-cross-domain-policies=""all""/>  <allow-access-from domain=""*"" to-ports=""*""  /></cross-domain-policy>";
            
        private string vbLf = "\n";

        private string vbLr = "\r";

        private string LrLf = "\r\n";

        /// <summary>
        /// Logs the id and forwards it to clientConnected subscribers. The id is the key used to
        /// index HttpUrlClient.AllClients.
        /// </summary>
        private void whoConnected_changed(string whoConnected)
        {
            AlraNia.LogMgr.log(GetType().ToString(), "url Connection Requested from : " + whoConnected);

            HttpUrlClient aux_temp_ED_Net_TCPClient = null;

            aux_temp_ED_Net_TCPClient = (HttpUrlClient)HttpUrlClient.AllClients[whoConnected];

            if (clientConnectedEvent != null)
            {
                clientConnectedEvent(whoConnected);
            }
        }

        /// <summary>
        /// Logs the id and forwards it to clientDisconnected subscribers. The client table is not
        /// touched here.
        /// </summary>
        private void whoDisconnected_changed(string whoDisconnected)
        {
            AlraNia.LogMgr.log(GetType().ToString(), whoDisconnected + " > Disconnected");


            if (clientDisconnectedEvent != null)
            {
                clientDisconnectedEvent(whoDisconnected);
            }
        }

        /// <summary>
        /// Handles one data string from a client. The current thread's culture and UI culture are
        /// first set from the configured language, mapped through LocalizationUtils. This makes
        /// parsing and the raised handlers follow that language on whatever thread delivered the
        /// data.
        /// </summary>
        private void datain_changed(string client, string datastr)
        {
        	string iso = LocalizationUtils.fromAmbiguougToDisambiguated[FlowBaseConfig.IsoLenguage];
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(iso);
        	System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(iso);
            if ((echoEnabled == true))
            {
                echoTCP(client, datastr);
            }

            AlraNia.LogMgr.log(GetType().ToString(), ".");

            int start = 0;
            int ends = 0;


            // IndexOf must be greater than 0. A string that lacks HTTP, or starts with it, gets no
            // reply and raises no event.
            if (datastr.IndexOf("HTTP") > 0)
            {
                string reply = null;
                // Header lines end with a bare line feed, and the empty line ends the headers. The
                // body is 26 letters, 10 digits and 6 more letters, 42 characters, matching
                // Content-Length 42.
                reply = "HTTP/1.1 200 OK " + vbLf + "Date: Fri, 31 Dec 1999 23:59:59 GMT " + vbLf + "Content-Type: text/plain " + vbLf + "Content-Length: 42 " + vbLf + vbLf + "abcdefghijklmnopqrstuvwxyz1234567890abcdef";

                AlraNia.LogMgr.log(GetType().ToString(), "-->" + reply);

                // The reply goes out and the connection is closed before the request is
                // interpreted. The client therefore never sees the outcome of clear, prepare or
                // launch.
                sendMessage(client, reply);

                disconnect(client);

                // The clear test searches the whole data string, not just the path. A match skips
                // question parsing entirely.
                if (datastr.IndexOf("clear?src=") > 0)
                {
                    if (clearRequestEvent != null)
                    {
                        clearRequestEvent(client);
                    }
                }
                else
                {
                    FlowQuestion q = new FlowQuestion();

                    start = datastr.IndexOf("GET");
                    ends = datastr.IndexOf("HTTP");

                    // Because of the outer test, ends is already at least 1 here, so only a
                    // missing GET leads to this return. The reply and disconnect have already been
                    // done.
                    if ((start < 0 | ends < 1))
                    {
                        return;
                    }
                    // Drops "GET " and the space before HTTP. For GET /launch?src=a HTTP/1.1,
                    // start is 0 and ends is 18, so Substring(4, 13) yields /launch?src=a.
                    String sStripped = datastr.Substring(start + 4, ends - start - 5);

                    q.parseHTTPRequest(sStripped);

                    // For an ImageURL question whose content is a non-empty URL passing the regex,
                    // the result of UrlRemoteImageToTempImageFile is stored in tempImageFile. This
                    // happens on this thread before any event is raised, so handlers receive the
                    // question with that value already set.
                    if (q.getQuestionDefinition().QuestionExtContentType == FlowContentType.ImageURL
                        && (!String.IsNullOrEmpty(q.getQuestionDefinition().QuestionExtContent)
                            && URLUtils.IsValidURLUsingRegEx(q.getQuestionDefinition().QuestionExtContent)))
                    	q.getQuestionDefinition().tempImageFile = BaseImageUtils.UrlRemoteImageToTempImageFile(q.getQuestionDefinition().QuestionExtContent, null);

                    // prepare?src= is also searched in the whole string. Any other request that
                    // reaches here is treated as a launch.
                    if (datastr.IndexOf("prepare?src=") > 0)
                    {
                        if (questionPrepareRequestEvent != null)
                        {
                            questionPrepareRequestEvent(client, q);
                        }
                    }
                    else
                    {
                        if (questionLaunchRequestEvent != null)
                        {
                            questionLaunchRequestEvent(client, q);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disconnects all HttpUrlClients, then stops and drops the server. Every exception is
        /// swallowed, so a call before startListening, or a second call, ends in a caught exception
        /// rather than a throw.
        /// </summary>
        public void stopListening()
        {
            try
            {
                try
                {
                    HttpUrlClient disClient = null;
                    // Iterates a copy of the values, so disconnects made inside the loop cannot
                    // change the collection being enumerated. An exception ends this loop but
                    // still lets the server shutdown run.
                    foreach (HttpUrlClient disClient_loopVariable in new System.Collections.ArrayList(HttpUrlClient.AllClients.Values))
                    {
                        disClient = disClient_loopVariable;
                        disClient.disconnect();
                    }
                }
                catch (Exception ex)
                {

                }
                // The listening thread belongs to the HttpUrlLServer, which stops it.
                if (this.listenThread != null) this.listenThread.Abort();
                // If srv is null, the exception lands in the outer catch and srv stays null.
                this.srv.stopListener();
                this.srv = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// On return, portNumber holds the port DoListen settled on, or -1.
        /// </summary>
        public void startListening()
        {
            DoListen();
        }

        /// <summary>
        /// Skips the client whose _clientIP equals the sender id. An exception from one client ends
        /// the loop, and the remaining clients get nothing.
        /// </summary>
        private static void echoTCP(string exceptClient, string msg)
        {
            try
            {
                HttpUrlClient disClient = null;
                foreach (HttpUrlClient disClient_loopVariable in HttpUrlClient.AllClients.Values)
                {
                    disClient = disClient_loopVariable;
                    if ((disClient._clientIP != exceptClient))
                    {
                        disClient.SendMessage(msg);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sends msg to every HttpUrlClient. The first exception ends the loop for the clients
        /// after it.
        /// </summary>
        public static void broadcastMessage(string msg)
        {
            try
            {
                HttpUrlClient disClient = null;
                foreach (HttpUrlClient disClient_loopVariable in HttpUrlClient.AllClients.Values)
                {
                    disClient = disClient_loopVariable;
                    disClient.SendMessage(msg);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// A null lookup result is skipped, and any exception is swallowed.
        /// </summary>
        public static void disconnect(string client)
        {
            try
            {
                HttpUrlClient disClient = null;
                disClient = (HttpUrlClient)HttpUrlClient.AllClients[client];
                if (disClient != null)
                {
                    disClient.disconnect();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same lookup as disconnect. An unmatched id or a failed send produces no error for the
        /// caller.
        /// </summary>
        public static void sendMessage(string client, string msg)
        {
            try
            {
                HttpUrlClient disClient = null;
                disClient = (HttpUrlClient)HttpUrlClient.AllClients[client];
                if (disClient != null)
                {
                    disClient.SendMessage(msg);
                }
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Tries portNumber first. Each exception from mainListen picks a random port from 10000 to
        /// 59999 and retries, up to 10 failures. Example: 8080 throws, then 23456 works, so
        /// attempts is 1 and portNumber becomes 23456. Ten failures leave attempts at 10 and
        /// portNumber at -1.
        /// </summary>
        private void DoListen()
        {
            System.Random random = new System.Random();

            // A new server replaces srv on every call.
            srv = new HttpUrlLServer();
            srv.listenPort = this.portNumber;

            bool worked = false;
            int attempts = 0;

            while (!worked && attempts < 10)
            {
                try
                {
                    srv.mainListen();
                    worked = true;
                }
                catch (Exception ex)
                {
                    srv.listenPort = random.Next(10000, 60000);
                    attempts++;
                }
            }
            if (attempts < 10)
            {
                this.portNumber = srv.listenPort;
            }
            else
            {
                this.portNumber = -1;
            }
        }

    }
}
