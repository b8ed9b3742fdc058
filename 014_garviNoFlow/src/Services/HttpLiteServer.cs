/*
 * Runs a TCP listener on a background thread and responds to the static connect, disconnect and
 * data events of HttpTcpClient. startListening attaches the handlers and starts DoListen, which
 * builds an HttpTcpServer from portNumber and urlMode. stopListening disconnects every client,
 * detaches the handlers and stops the listener. Each newly connected client is first sent a
 * cross-domain policy XML document, and incoming data is echoed to the other clients while
 * echoEnabled is set. Static helpers send text to one client, to all, or to all but one in
 * HttpTcpClient.AllClients.
 */
using System;
using System.Threading;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Collections;
using AlraNia;
using garviNo.Utility;

namespace garviNo.Flow.Services
{
    public class HttpLiteServer
    {
        public int portNumber;
        public static String hostId;
        public bool urlMode;

        //set up thread for server listener
        private Thread listenThread;
        //echo received data to the other clients
        public bool echoEnabled = true;

        private HttpTcpServer srv;
        public delegate void clientConnectedEventHandler(string source);
        public event clientConnectedEventHandler clientConnected;
        public delegate void clientDisconnectedEventHandler(string source);
        public event clientDisconnectedEventHandler clientDisconnected;

        public HttpLiteServer()
        {

       
        }

        /// <summary>
        /// Policy text sent to each new client; whoConnected_changed appends CRLF and a NUL, and
        /// puts a comment holding the client's key right after the opening tag.
        /// </summary>
        public static string crossDomain
            = "<?xml version=\"1.0\"?>"
                + "<!DOCTYPE cross-domain-policy SYSTEM"
                + "\"http://www.adobe.com/xml/dtds/cross-domain-policy.dtd\">"
                + "<cross-domain-policy>"
                + "  <site-control permitted-cross-domain-policies=\"all\"/>"
                + "  <allow-access-from domain=\"*\" to-ports=\"*\"  />"
                + "</cross-domain-policy>";
        
        private void whoConnected_changed(string whoConnected)
        {
            LogMgr.log(this.GetType().ToString(), "Connection Requested from : " + whoConnected);
            HttpTcpClient cur = null;
            // The key from the event is looked up in AllClients; the policy reply goes out before
            // clientConnected is raised.
            cur = (HttpTcpClient)HttpTcpClient.AllClients[whoConnected];
            
            string sendStr = null;
            sendStr = crossDomain + '\r'.ToString() + '\n'.ToString() + Convert.ToChar(0).ToString();
            // With key k the reply holds "<cross-domain-policy><!-- $k& -->", then the rest of the
            // policy, "\r\n" and a NUL character.
            sendStr = sendStr.Replace("<cross-domain-policy>", "<cross-domain-policy><!-- $" + whoConnected +"& -->");
            cur.SendMessage(sendStr);

            if (clientConnected != null)
            {
                clientConnected(whoConnected);
            }
        }

        private void whoDisconnected_changed(string whoDisconnected)
        {
            LogMgr.log(this.GetType().ToString(), whoDisconnected + " > Disconnected");
            if (clientDisconnected != null)
            {
                clientDisconnected(whoDisconnected);
            }

            
        }

        private void datain_changed(string client, string datastr)
        {

            //if echo enabled echo data to the clients
            if (echoEnabled)
            {
                // The sender's key is passed so that echoTCP skips the client whose _clientIP
                // equals it.
                echoTCP(client, datastr);
            }
             LogMgr.log(this.GetType().ToString(), ".");
        }


        //stop listening
        public void stopListening()
        {
            try
            {
                //shut down clients
                try
                {
                    HttpTcpClient cur = null;
                //loop through each client
                    System.Collections.IEnumerator myEnumerator = new ArrayList(HttpTcpClient.AllClients.Values).GetEnumerator();
                    while (myEnumerator.MoveNext())
                    {
                        cur = (HttpTcpClient)myEnumerator.Current;
                        cur.disconnect();
                    }
                }
                catch 
                {    
                }
                // Detaches the handlers that startListening added; the events are static, so
                // without this they would keep this instance reachable and keep calling it.
                HttpTcpClient.whocon -= new HttpTcpClient.whoconEventHandler(whoConnected_changed);
                HttpTcpClient.whodiscon -= new HttpTcpClient.whodisconEventHandler(whoDisconnected_changed);
                HttpTcpClient.datain -= new HttpTcpClient.datainEventHandler(datain_changed);

                listenThread.Abort();
                srv.stopListener();
                srv = null;

            }
            catch (Exception ex)
            {

            }
        }

       
        //start the listener
        public void startListening()
        {
            // Handlers are added on every call, so starting twice without stopping in between
            // makes each event reach this instance twice.
            HttpTcpClient.whocon += new HttpTcpClient.whoconEventHandler(whoConnected_changed);
            HttpTcpClient.whodiscon += new HttpTcpClient.whodisconEventHandler(whoDisconnected_changed);
            HttpTcpClient.datain += new HttpTcpClient.datainEventHandler(datain_changed);
            // A background thread, so it does not keep the process alive; portNumber and urlMode
            // must be set before this, since DoListen reads them when the thread runs.
            listenThread = new Thread(new ThreadStart(DoListen));
            listenThread.IsBackground = true;
            listenThread.Start();
        }

        //send data to all clients
        private static void echoTCP(string exceptClient, string msg)
        {
            try
            {
                HttpTcpClient cur = null;
                //loop through each client
                System.Collections.IEnumerator myEnumerator = HttpTcpClient.AllClients.Values.GetEnumerator();
                while (myEnumerator.MoveNext())
                {
                    cur = (HttpTcpClient)myEnumerator.Current;
                    // Matches on _clientIP; an exception from any send silently ends the loop, so
                    // the clients after it get nothing.
                    if (cur._clientIP != exceptClient)
                    {
                        cur.SendMessage(msg);
                    }
                }
            }
            catch
            {
            }


        }

        //send a message to all clients
        public static void broadcastMessage(string msg)
        {
            try
            {
                HttpTcpClient cur = null;
                //loop through each client
                System.Collections.IEnumerator myEnumerator = HttpTcpClient.AllClients.Values.GetEnumerator();
                while (myEnumerator.MoveNext())
                {
                    cur = (HttpTcpClient)myEnumerator.Current;

                        // Unlike echoTCP, every client gets the message, the sender included; the
                        // first failing send stops the loop.
                        cur.SendMessage(msg);
                    }
            }
            catch
            {
            }
        }

        //send a message to a specific client.
        public static void sendMessage(string client, string msg)
        {
            try
            {
                HttpTcpClient tmpClient = (HttpTcpClient)HttpTcpClient.AllClients[client];
                // The null check skips a missing client, and any other error is swallowed, so the
                // caller never learns whether the message went out.
                if (tmpClient != null)
                {
                    tmpClient.SendMessage(msg);
                }
            }
            catch { }

        }
        
        //fire up the listener
        private void DoListen()
        {                      
            srv = new HttpTcpServer();
            srv.listenPort = portNumber;
            srv.urlMode = urlMode;
            // srv is assigned here on the listener thread, and stopListening later uses it to stop
            // the listener.
            srv.mainListen();
        }



    }
}
