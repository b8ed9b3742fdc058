/*
 * Binds a TcpListener to listenPort on all interfaces and, in a blocking loop, wraps each accepted
 * connection in an HttpUrlClient. A bind failure escapes mainListen, and
 * HttpLiteURLServer.DoListen relies on that to retry on another port.
 */
using System;
using System.Net.Sockets;
using System.Net;

namespace garviNo.Flow.Services
{
    public class HttpUrlLServer
    {
        private System.Net.Sockets.TcpListener listener;


        public int listenPort;

        public HttpUrlLServer()
        {

        }

        public void mainListen()
        {
            listener = new TcpListener(IPAddress.Any, listenPort);
            listener.Start();

             
            // Ends once stopListener clears listener; accept errors meanwhile are logged and the
            // loop continues.
            while (listener != null)
            {
                try
                {
                    HttpUrlClient client = new HttpUrlClient(listener.AcceptTcpClient());

                 
                }
                catch (Exception ex)
                {
                    AlraNia.LogMgr.log(this.GetType().ToString(), "Excepción en TCPServer mainListen " + ex.Message);
                }
            }
        }

        public void stopListener()
        {
            this.listener.Stop();
            this.listener = null;

            
        }

    }
}
