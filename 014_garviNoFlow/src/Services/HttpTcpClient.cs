/*
 * Wraps one accepted TcpClient. The constructor adds it to the static AllClients table under its
 * remote endpoint string, raises whocon and starts an asynchronous read. Each completed read is
 * decoded as UTF-8 and handed to ProcessMessage. ProcessMessage raises the static datain event
 * once per '|'-terminated message and keeps any partial text in buffer until later reads finish
 * it. A zero-byte read or a read error calls disconnect, which closes the socket, removes the
 * table entry and raises whodiscon.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Threading;
using System.Text;
using garviNo;
using AlraNia;

namespace garviNo.Flow.Services
{
    public class HttpTcpClient
    {
        /// <summary>
        /// Shared by every instance and also enumerated by HttpTcpServer.broadcastMessage. Keys are
        /// RemoteEndPoint strings and values are the clients.
        /// </summary>
        public static System.Collections.Hashtable AllClients = new System.Collections.Hashtable();
        public string messageReceived;
        public string whoDisconnected;
        public string whoConnected;
        /// <summary>
        /// Remote endpoint text, also this client's key in AllClients. Set to null by disconnect.
        /// </summary>
        public string _clientIP;

        private TcpClient _client;

        /// <summary>
        /// Sized to ReceiveBufferSize and reused by every read.
        /// </summary>
        private byte[] data;
        /// <summary>
        /// Holds text received after the last '|' until a later read completes the message.
        /// </summary>
        private string buffer;

        public delegate void whoconEventHandler(string whoConnected);
        private static whoconEventHandler whoconEvent;
        /// <summary>
        /// Raised by the constructor with the new id, after the client is already in AllClients.
        /// Add and remove retry with CompareExchange until no other thread has changed the field.
        /// </summary>
        public static event whoconEventHandler whocon
        {
            add
            {
                whoconEventHandler ev2;
                whoconEventHandler ev1 = whoconEvent;
                do
                {
                    ev2 = ev1;
                    whoconEventHandler ev3 = (whoconEventHandler)System.Delegate.Combine(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref whoconEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
            remove
            {
                whoconEventHandler ev2;
                whoconEventHandler ev1 = whoconEvent;
                do
                {
                    ev2 = ev1;
                    whoconEventHandler ev3 = (whoconEventHandler)System.Delegate.Remove(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref whoconEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
        }

            public delegate void whodisconEventHandler(string whoDisconnected);
        private static whodisconEventHandler whodisconEvent;
        /// <summary>
        /// Raised by disconnect with the former id, after its table entry has been removed.
        /// </summary>
        public static event whodisconEventHandler whodiscon
        {
            add
            {
                whodisconEventHandler ev2;
                whodisconEventHandler ev1 = whodisconEvent;
                do
                {
                    ev2 = ev1;
                    whodisconEventHandler ev3 = (whodisconEventHandler)System.Delegate.Combine(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref whodisconEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
            remove
            {
                whodisconEventHandler ev2;
                whodisconEventHandler ev1 = whodisconEvent;
                do
                {
                    ev2 = ev1;
                    whodisconEventHandler ev3 = (whodisconEventHandler)System.Delegate.Remove(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref whodisconEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
        }

            public delegate void datainEventHandler(string client, string datain);
        private static datainEventHandler datainEvent;
        /// <summary>
        /// Raised once per complete message. The string passed still ends with its '|'.
        /// </summary>
        public static event datainEventHandler datain
        {
            add
            {
                datainEventHandler ev2;
                datainEventHandler ev1 = datainEvent;
                do
                {
                    ev2 = ev1;
                    datainEventHandler ev3 = (datainEventHandler)System.Delegate.Combine(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref datainEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
            remove
            {
                datainEventHandler ev2;
                datainEventHandler ev1 = datainEvent;
                do
                {
                    ev2 = ev1;
                    datainEventHandler ev3 = (datainEventHandler)System.Delegate.Remove(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref datainEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
        }
            public delegate void urldatainEventHandler(string client, string urldatain);
        private static urldatainEventHandler urldatainEvent;
        public static event urldatainEventHandler urldatain
        {
            add
            {
                urldatainEventHandler ev2;
                urldatainEventHandler ev1 = urldatainEvent;
                do
                {
                    ev2 = ev1;
                    urldatainEventHandler ev3 = (urldatainEventHandler)System.Delegate.Combine(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref urldatainEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
            remove
            {
                urldatainEventHandler ev2;
                urldatainEventHandler ev1 = urldatainEvent;
                do
                {
                    ev2 = ev1;
                    urldatainEventHandler ev3 = (urldatainEventHandler)System.Delegate.Remove(ev2, value);
                    ev1 = System.Threading.Interlocked.CompareExchange(ref urldatainEvent, ev3, ev2);
                }
                while ((ev1 != ev2));
            }
        }

        public HttpTcpClient(TcpClient client)
        {
            try
            {
                _client = client;

                _clientIP = client.Client.RemoteEndPoint.ToString();
                // Hashtable.Add throws on a duplicate key. The catch then skips whocon and the
                // first read, so this connection is never read.
                AllClients.Add(_clientIP, this);
                whoConnected = _clientIP;
                if (whoconEvent != null)
                {
                    whoconEvent(whoConnected);
                }
                data = new byte[_client.ReceiveBufferSize];
                // The read starts last, so whocon subscribers see the client before ReceiveMessage
                // can run. Locking on GetStream is possible because TcpClient returns the same
                // NetworkStream each time.
                _client.GetStream().BeginRead(data, 0, System.Convert.ToInt32(_client.ReceiveBufferSize), new System.AsyncCallback(ReceiveMessage), null);


            }
            catch (Exception ed_Net_TCPClient)
            {
            }
            LogMgr.log(this.GetType().ToString(), "EDTCPClient creado");
        }

        /// <summary>
        /// The first call closes the socket, removes the entry and raises whodiscon. On a second
        /// call _clientIP is null, and Hashtable.Remove(null) throws into the empty catch, so
        /// whodiscon is raised only once.
        /// </summary>
        public void disconnect()
        {
            try
            {
                _client.Close();
                AllClients.Remove(_clientIP);
                whoDisconnected = _clientIP;
                _clientIP = null;
                if (whodisconEvent != null)
                {
                    whodisconEvent(whoDisconnected);
                }

            }
            catch (Exception ed_Net_TCPClient)
            {
            }
        }

        /// <summary>
        /// Completion callback of BeginRead. It finishes one read, processes the text and starts
        /// the next read.
        /// </summary>
        public void ReceiveMessage(System.IAsyncResult ar)
        {
            int bytesRead = 0;
            string strMessage = string.Empty;
            try
            {
                lock (_client.GetStream())
                {
                    bytesRead = _client.GetStream().EndRead(ar);
                }


                // A read of zero bytes means the remote side closed the connection.
                if (bytesRead < 1)
                {
                    this.disconnect();
                    return;

                }
                strMessage = System.Text.Encoding.UTF8.GetString(data, 0, bytesRead);

                // Errors inside message handling are only logged, so reading continues afterwards.
                try
                {
                    ProcessMessage(strMessage, _clientIP);
                }
                catch (Exception ed_Net_TCPClient)
                {
                    LogMgr.log(this.GetType().ToString(), "Excepción en EDTCPOCLient.ReceiveMessage " + ed_Net_TCPClient.Message);
                }


                // Re-arms the read. Without this, no further data would arrive for this client.
                lock (_client.GetStream())
                {
                    _client.GetStream().BeginRead(data, 0, System.Convert.ToInt32(_client.ReceiveBufferSize), new System.AsyncCallback(ReceiveMessage), null);
                }


            }
            catch (Exception ed_Net_TCPClient)
            {
                // Any failure while ending or restarting a read closes this client.
                LogMgr.log(this.GetType().ToString(), "Excepción en EDTCPOCLient.ReceiveMessage " + ed_Net_TCPClient.ToString());
                this.disconnect();



            }
        }

        /// <summary>
        /// Encodes the text as UTF-8 and writes and flushes it under the stream lock shared with
        /// the read calls. Failures are swallowed.
        /// </summary>
        public void SendMessage(string message)
        {
            try
            {
                NetworkStream stream = null;

                lock (_client.GetStream())
                {
                    stream = _client.GetStream();

                    byte[] buffer = System.Text.Encoding.UTF8.GetBytes(message);

                    stream.Write(buffer, 0, buffer.Length);
                    stream.Flush();
                }


            }
            catch (Exception ed_Net_TCPClient)
            {
            }
        }


        /// <summary>
        /// Splits text into '|'-terminated messages. Example: with buffer empty, "ab|cd" raises
        /// datain with "ab|", then the recursive call keeps "cd" in buffer. A later chunk "e|"
        /// raises "cde|".
        /// </summary>
        public void ProcessMessage(string str, string theIP)
        {
            int ptr = 0;
            int a = 0;
            // Text from the first NUL character on is discarded.
            a = str.IndexOf(System.Convert.ToChar(0).ToString());
            if ((a > -1))
            {
                str = str.Substring(0, a);
            }
            ptr = str.IndexOf("|");
            LogMgr.log(this.GetType().ToString(), "long str: " + str.Length + " : " + str);
            if ((ptr > -1))
            {
                buffer = buffer + str.Substring(0, ptr + 1);

            if (datainEvent != null) datainEvent(theIP, buffer);
                buffer = string.Empty;
                // Recursion handles several messages in one chunk, one call level per '|'.
                ProcessMessage(str.Substring(ptr + 1), theIP);


            }
            else
            {
                // ptr is -1 here, so Substring(0) appends the whole text.
                buffer = buffer + str.Substring(ptr + 1);
            }
        }
        public static string wait_aSec = "I ROBOT";
    }
}
