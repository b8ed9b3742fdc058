/*
 * Sends one HTTP request built from settable properties and returns the response body as text.
 * ProcessRequest builds the request only when Url is set. It applies method, content type,
 * keep-alive and credentials, then writes the body, and keeps the request and response in
 * properties for later inspection. An HTTP error status still yields its body. A failure with no
 * response yields the exception message and leaves Response null.
 */
using System;
using System.IO;
using System.Text;
using System.Net;

namespace garviNo.Cornerstone.Utility
{
    public class WebRequestHandler : IWebRequestHandler
    {
        public WebRequestHandler()
        {
            // By default the handler sends a POST of form-urlencoded content, with keep-alive and
            // no credentials.
            Url = string.Empty;
            ContentType = @"application/x-www-form-urlencoded";
            HttpMethod = WebRequestMethod.POST;
            CertificateFile = string.Empty;
            Domain = string.Empty;
            LoginID = string.Empty;
            Password = string.Empty;
            Content = string.Empty;
            KeepAlive = true;
            UseUnsafeHeaderParsing = false;
        }
        public string Url { get; set; }
        public WebRequestMethod HttpMethod { get; set; }
        public string ContentType { get; set; }
        public string CertificateFile { get; set; }
        public string Domain { get; set; }
        public string Content { get; set; }
        public string LoginID { get; set; }
        public string Password { get; set; }
        public bool KeepAlive { get; set; }
        public bool UseUnsafeHeaderParsing { get; set; }

        public HttpWebRequest Request { get; private set; }

        public HttpWebResponse Response { get; private set; }

        private bool PrepareWebRequest()
        {
            bool prepared = false;
            if (IsWebRequestReady())
            {
                Request = (HttpWebRequest)WebRequest.Create(Url);
                Request.Method = HttpMethod.ToString();
                Request.ContentType = ContentType;
                Request.KeepAlive = KeepAlive;
                SetCredentials();
                // The body goes last: opening the request stream commits the headers, so any
                // setting changed after it would throw.
                AddContentToRequest();
                prepared = true;
            }
            return prepared;
        }

        private bool IsWebRequestReady()
        {
            return !string.IsNullOrEmpty(Url);
        }

        public string ProcessRequest()
        {
            string responseText = string.Empty;
            StreamReader sr = null;

            try
            {
                // With an empty Url nothing is sent and an empty string is returned. Request and
                // Response from an earlier call stay as they were.
                if (PrepareWebRequest())
                {
                    Response = (HttpWebResponse)Request.GetResponse();
                    if (Response != null)
                    {
                        sr = new StreamReader(Response.GetResponseStream());
                        responseText = sr.ReadToEnd();
                        sr.Close();
                    }
                }
            }
            catch (WebException ex)
            {
                // Error statuses such as 404 or 500 arrive here with a response, whose body is
                // read just as on success. Exceptions other than WebException propagate.
                if (ex.Response != null)
                {
                    Response = (HttpWebResponse)ex.Response;
                    sr = new StreamReader(Response.GetResponseStream());
                    responseText = sr.ReadToEnd();
                    sr.Close();
                }
                else
                {
                    Response = null;
                    responseText = ex.Message; ;
                }
            }
            finally
            {
                if (sr != null)
                {
                    sr.Close();
                }
            }
            return responseText;
        }

        private void AddContentToRequest()
        {
            if (!string.IsNullOrEmpty(Content))
            {
                // ASCII encoding turns any non-ASCII character into '?'. ContentLength must be set
                // before the stream is opened.
                byte[] bytes = Encoding.ASCII.GetBytes(Content);
                Request.ContentLength = bytes.Length;
                Stream stream = Request.GetRequestStream();
                stream.Write(bytes, 0, bytes.Length);
                stream.Close();
            }
        }

        private void SetCredentials()
        {
            ICredentials credentialCache = null;
            // Credentials are set only when both the login and the password are non-empty, and the
            // domain is optional. Otherwise the request gets null credentials.
            if (!LoginID.Equals(string.Empty) && !Password.Equals(string.Empty))
            {
                if (!Domain.Equals(string.Empty))
                {
                    credentialCache = new NetworkCredential(LoginID, Password, Domain);
                }
                else
                {
                    credentialCache = new NetworkCredential(LoginID, Password);
                }
            }
            Request.Credentials = credentialCache;
        }
    }
}
