/*
 * Accepts TCP connections on a background thread and hands each accepted socket to a new
 * HttpUrlClient until stopped. Set listenPort before calling mainListen; stopListener sets a flag
 * and stops the listener to end the loop.
 */
using System;
using System.Net.Sockets;
using System.Threading;

using AlraNia;
using System.Net;

namespace garviNo.Flow.Services
{
    class HttpUrlLServer
    {
        private TcpListener listener;
        public int listenPort;
        public Boolean urlMode;

        private Thread listenThread;

        private bool doStop;

        public HttpUrlLServer() { }

        public void mainListen()
        {

            listener = new TcpListener(IPAddress.Any, listenPort);
            listener.Start();
            // Port 0 takes a free port; the port taken is kept.
            listenPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listenThread = new Thread(DoListen);
            listenThread.IsBackground = true;
            listenThread.Start();
        }

        private void DoListen()
        {
            while (!doStop)
            {
                try
                {
                    // AcceptTcpClient blocks until a connection arrives, and the new client object
                    // is not kept here.
                    new HttpUrlClient(listener.AcceptTcpClient());

                }
                catch (Exception ex)
                {
                    LogMgr.log(this.GetType().ToString(), "Excepción en URLServer mainListen " + ex.Message);
                }
            }
        }

        public void stopListener()
        {
            // Stopping the listener ends a blocked AcceptTcpClient with an exception, which is
            // logged before the loop checks doStop.
            doStop = true;
            listener.Stop();
            listener = null;
        }
    }
}
