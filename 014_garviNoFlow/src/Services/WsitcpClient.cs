using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using AlraNia;

namespace garviNo.Flow.Services
{
	public class WsitcpClient
	{
		public delegate void DatainEventHandler(string client, string datain);
		public static event DatainEventHandler datain;
		public delegate void UrldatainEventHandler(string client, string urldatain);
		public static event UrldatainEventHandler urldatain;
		public delegate void WhoconEventHandler(string whoConnected);
		public static event WhoconEventHandler whocon;
		public delegate void WhodisconEventHandler(string whoDisconnected);
		public static event WhodisconEventHandler whodiscon;

		public string MessageReceived;
		public string WhoDisconnected;
		public string WhoConnected;
		public string ClientIp;
		private readonly TcpClient _client;
		private readonly byte[] _data;
		private System.IO.StreamWriter _fs1;
		private string _buffer;
		char vbNullChar;

		// Keep track of all the connected clients
        public static Hashtable AllClients = new Hashtable();
        public static string WaitASec = "I ROBOT";

		// Create a new chat client
		public WsitcpClient(TcpClient client)
		{
            try
            {
                // Store a reference to the socket
                _client = client;

                ClientIp = client.Client.RemoteEndPoint.ToString();
                // Clients are keyed by their remote endpoint string. A duplicate key throws, and
                // the empty catch then skips the rest of the setup, so no read is started for that
                // client.
                lock (AllClients.SyncRoot)
                {
                    AllClients.Add(ClientIp, this);
                }
                WhoConnected = ClientIp;
                if (whocon != null) whocon(WhoConnected);

                // Get the size of the packet
                _data = new byte[_client.ReceiveBufferSize];

                // Start listening for data
                _client.GetStream().BeginRead(_data, 0, Convert.ToInt32(_client.ReceiveBufferSize), ReceiveMessage, null);
            }
            catch (Exception)
            {
            }
			AlraNia.LogMgr.log(this.GetType().ToString(), "EDTCPClient creado");
		}

		/// <summary>
		/// Close the connection to the client
		/// </summary>
		public void Disconnect()
		{
            // Close and remove from the table come first, so a broadcast made during whodiscon no
            // longer reaches this client.
            try
            {

			_client.Close();
			lock (AllClients.SyncRoot)
			{
				AllClients.Remove(ClientIp);
			}
			WhoDisconnected = ClientIp;
			ClientIp = null;
			if (whodiscon != null) whodiscon(WhoDisconnected);
            }
            catch (Exception)
            {
            }
		}

        /// <summary>
        /// Occurs when a new packet is received from the client
        /// </summary>
        /// <param name="ar"></param>
        public void ReceiveMessage(IAsyncResult ar)
        {
            try
            {
                int dataLength;

                // Get the length of the data packet
                lock (_client.GetStream())
                {
                    dataLength = _client.GetStream().EndRead(ar);
                }

                // Check if all the data has been received
                if (dataLength < 1)
                {
                    Disconnect();
                    // Exit sub = stop listening as this client has disconnected
                    return;
                }

                // Convert the packet into a string
                string messageReceived = System.Text.Encoding.GetEncoding(1252).GetString(_data, 0, dataLength);

                // Process Commands from Flow
                if (datain != null) datain(ClientIp, messageReceived);

                // Keep listening
                lock (_client.GetStream())
                {
                    _client.GetStream().BeginRead(_data, 0, Convert.ToInt32(_client.ReceiveBufferSize), ReceiveMessage, null);
                }
            }
            catch (Exception ex)
            {
                AlraNia.LogMgr.log(this.GetType().ToString(), "Excepción en EDTCPOCLient.ReceiveMessage " + ex.ToString());

                try
                {
                    Disconnect();
                }
                catch (Exception)
                {
                }
                // The client disconnected
            }
        }

		/// <summary>
		/// Send a packet to the client
		/// </summary>
		/// <param name="message">String to send</param>
		public void SendMessage(string message)
		{
			try
			{
				// Convert the text to bytes and send them
				lock (_client.GetStream())
				{
					var stream = _client.GetStream();
					byte[] buffer = Encoding.UTF8.GetBytes(message);
					stream.Write(buffer, 0, buffer.Length);
					stream.Flush();
				}
			}
			catch (Exception)
			{
			}


		}

		public void ProcessMessage(string str, string theIP)
		{

			// Text after a NUL character is dropped. A chunk holding a '|' completes the buffered
			// message up to and including the pipe, and anything after the pipe is discarded.
			int terminatorIndex = 0;
			int nullTermIndex = 0;
			nullTermIndex = str.IndexOf(vbNullChar);
			if (nullTermIndex > -1) str = str.Substring(0, nullTermIndex);

			terminatorIndex = str.IndexOf("|");

			AlraNia.LogMgr.log(this.GetType().ToString(), "long str: " + str.Length + " : " + str);
			if (terminatorIndex > -1)
			{
				//  Complete Flow message
				_buffer = _buffer + str.Substring(0, terminatorIndex + 1);

                if (datain != null) datain(theIP, _buffer);
                _buffer = string.Empty;
            }
            else
            {  //  Fragmented message: buffer for next complete message
				// Here terminatorIndex is -1, so Substring(0) appends the whole chunk to the
				// buffer.
				_buffer = _buffer + str.Substring(terminatorIndex + 1);
			}




		}
	}


}
