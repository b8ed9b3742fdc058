/*
 * Accepts TCP connections on every local address at listenPort, in a loop that blocks the calling
 * thread. Each accepted socket is wrapped in an HttpTcpClient, which registers itself in the
 * shared client table. stopListener ends the loop from another thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using garviNo;
using AlraNia;

namespace garviNo.Flow.Services
{
    public class HttpTcpServer
    {
        private TcpListener listener;
        
        public int listenPort;

        public bool urlMode;

        public HttpTcpServer()
        {
        }

        public void mainListen()
        {
            listener = new TcpListener(IPAddress.Any, listenPort);
            listener.Start();

            // stopListener's Stop makes the blocked accept throw. The exception is logged, and the
            // loop ends once listener is null.
            while (listener != null)
            {
                try
                {
                    new HttpTcpClient(listener.AcceptTcpClient());
                }
                catch (Exception ed_Net_TCPClient)
                {
                    
                    LogMgr.log(this.GetType().ToString(), "Excepción en TCPServer mainListen " + ed_Net_TCPClient.Message);
                }
            }
        }

        public void stopListener()
        {
            this.listener.Stop();
            this.listener = null;
        }

        /// <summary>
        /// A send failure on one client is caught inside the loop, so the remaining clients are
        /// still tried.
        /// </summary>
        public static void broadcastMessage(string msg)
        {
            try
            {
                HttpTcpClient disClient = null;
                foreach (HttpTcpClient disClient_loopVariable in HttpTcpClient.AllClients.Values)
                {
                    try
                    {
                        disClient = disClient_loopVariable;
                        disClient.SendMessage(msg);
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
}
