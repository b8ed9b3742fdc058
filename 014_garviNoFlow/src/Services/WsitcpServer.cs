using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AlraNia;

namespace garviNo.Flow.Services
{
	public class WsitcpServer
	{
		// Server class
		private TcpListener _listener;

		public int ListenPort;

		// Is the server stopped?
		private bool doStop;

		private Thread listenThread;

		// Type of transfer being sent for display mode
		public bool UrlMode;

		public WsitcpServer()
		{
		    this.doStop = false;
		}

		/// <summary>
		/// Starts the connection listening threads
		/// </summary>
		public void MainListen()
		{
			// Binds to loopback only, so only processes on this machine can connect.
			_listener = new TcpListener(IPAddress.Loopback, ListenPort);
			// Create the listening socket
			_listener.Start(); // Starts the listener

			// Start listening for connections
			// This is done in a seperate thread to prevent the program from locking up while waiting for connections

			listenThread = new Thread(DoListen);
			// Runs as a background thread so it does not keep the process alive at exit.
			listenThread.IsBackground = true;
			listenThread.Start();
		}

		/// <summary>
		/// Listens for incoming TCP connection requests
		/// </summary>
		private void DoListen()
		{

            // Accept errors are logged and the loop continues. After StopListener, AcceptTcpClient
            // throws and the loop then sees doStop and exits.
            while (!doStop)
			{
				    // Wait for a connection
				    try
				    {
					    WsitcpClient tmpCl = new WsitcpClient(_listener.AcceptTcpClient());

				    }
                    catch (Exception ex)
                    {
					    AlraNia.LogMgr.log(this.GetType().ToString(), "Excepción en TCPServer mainListen " + ex.Message);
				    }
            }
		}

        public void StopListener()
        {
            doStop = true;
            _listener.Stop();
            _listener = null;
        }

		/// <summary>
		/// Sends a message to all connected clients
		/// </summary>
		/// <param name="msg"></param>
		public static void BroadcastMessage(string msg)
		{
		    // Sends to every connected client, from a copy of the table taken under its lock. An
		    // exception ends the broadcast silently, and any remaining clients are skipped.
		    try
		    {
                var allClients = WsitcpClient.AllClients;
                System.Collections.ArrayList clients;
                lock (allClients.SyncRoot)
                {
                    clients = new System.Collections.ArrayList(allClients.Values);
                }
                foreach (WsitcpClient wsClient in clients)
		        {
                    wsClient.SendMessage(msg);
		        }
		    }
		    catch(Exception)
		    {
		    }
		}
	}
}
