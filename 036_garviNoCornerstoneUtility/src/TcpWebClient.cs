using System;
using System.Text;
using System.Net.Sockets;
using System.Net;

namespace garviNo.Cornerstone.Utility
{
    /// <summary>Class used to POST to a server over TCP.</summary>
    public class TcpWebClient
    {
        /// <summary>Connection endpoint.</summary>
        private IPEndPoint endpoint;
        /// <summary>Transmission headers.</summary>
        private string headers;

        /// <summary>Constructor.</summary>
        public TcpWebClient(string address, int port)
        {
            endpoint = new IPEndPoint(IPAddress.Parse(address), port);
            int receiveTimeoutInMilliSeconds = 45000;
            ReceiveTimeout = receiveTimeoutInMilliSeconds;
            SendTimeout = receiveTimeoutInMilliSeconds;
            // Both markers are filled in per call. @ContentLength must be replaced after @Payload
            // is inserted, in case the payload itself contains that text.
            headers = "POST http://localhost:" + port + "/ HTTP/1.1\r\nAccept:text/plain, */*; q=0.01\r\nContent-Length:@ContentLength\r\nContent-Type:text/plain;charset=UTF-8\r\nHost:localhost:" + port + "\r\n\r\n@Payload";
        }

        /// <summary>Socket send timeout in milliseconds.</summary>
        public int SendTimeout { get; set; }
        /// <summary>Socket receive timeout in milliseconds.</summary>
        public int ReceiveTimeout { get; set; }
        /// <summary>Response buffer.</summary>
        private byte[] responseBuffer = new byte[1024 * 1024]; //max is one megabyte

        /// <summary>Workaround for some older devices with firmware that didn't close connection after sending.</summary>
        public bool enableDMConnectionCloseWorkaround = false;

        /// <summary>Posts the payload and returns the response body.</summary>
        public string UploadString(string payload)
        {
            string result = null;
            using (Socket s = Connect())
            {
                // The payload gets a trailing CRLF before its length is taken, so Content-Length
                // covers it. The length counts the UTF-8 bytes of the payload.
                payload += "\r\n";
                string textTosend = headers.Replace("@Payload", payload).Replace("@ContentLength", Encoding.UTF8.GetByteCount(payload).ToString());

                byte[] bytesTosend = Encoding.UTF8.GetBytes(textTosend);

                int bytesSent = s.Send(bytesTosend);
                if (bytesSent == bytesTosend.Length)
                {
                    bool loop = true;
                    int pos = 0;

                    while (loop)
                    {
                        // Each read asks for up to 8192 bytes at pos. Once pos goes past the 1 MB
                        // buffer minus 8192, Receive throws instead of growing the buffer.
                        int available = s.Receive(responseBuffer, pos, 8192 /* Receive window size */, SocketFlags.None);
                        if (available <= 0)
                        {
                            loop = false;
                        }
                        else
                        {
                            pos += available;
                        }
                        if (enableDMConnectionCloseWorkaround) //workaround for when the firmware doesn't close the connection
                        {
                            // The check needs at least six bytes, and ending with "</srs>" ends
                            // the read without waiting for the peer to close or for
                            // ReceiveTimeout.
                            if (pos > 7) //detect closing response tag
                            {
                                if (responseBuffer[pos - 6] == '<' &&
                                     responseBuffer[pos - 5] == '/' &&
                                     responseBuffer[pos - 4] == 's' &&
                                     responseBuffer[pos - 3] == 'r' &&
                                     responseBuffer[pos - 2] == 's' &&
                                     responseBuffer[pos - 1] == '>')
                                {
                                    loop = false; //set loop to false to avoid "timed receive", slow
                                }
                            }
                        }
                    }
                    if (pos > 0)
                    {
                        byte[] resultBuffer = new byte[pos];
                        Array.Copy(responseBuffer, resultBuffer, pos);
                        result = Encoding.UTF8.GetString(resultBuffer);
                    }
                }
                else
                {
                    throw new InvalidOperationException("Failed to send on TcpWebClient socket");
                }
            }
            if (result != null)
            {
                int headerEnd = result.IndexOf("\r\n\r\n");
                // Everything up to and including the first blank line is dropped as HTTP headers.
                // With no blank line, the raw response is returned.
                if (headerEnd > 0)
                {
                    result = result.Substring(headerEnd + 4);
                }
            }
            return result;

        }

        /// <summary>Creates and opens a connection.</summary>
        private Socket Connect()
        {
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            s.SendTimeout = SendTimeout;
            s.ReceiveTimeout = ReceiveTimeout;
            s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            // These settings must be applied before Connect so they take effect on the connection.
            s.ReceiveBufferSize = 65536;
            s.NoDelay = true;
            s.Connect(endpoint);
            return s;
        }
    }
}
