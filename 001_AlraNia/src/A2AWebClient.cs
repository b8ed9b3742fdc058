/*
 * WebClient whose requests, as GetWebRequest creates them, get the Timeout value in milliseconds,
 * 60000 unless another is passed to the constructor.
 */
using System;
using System.Net;

namespace AlraNia
{
    public class A2AWebClient : WebClient
    {
        public A2AWebClient()
            : this(60000) { }
        public A2AWebClient(int timeout)
        {
            this.Timeout = timeout;
        }

        public int Timeout { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            if (request != null)
            {
                request.Timeout = this.Timeout;
            }
            return request;
        }
    }
}
