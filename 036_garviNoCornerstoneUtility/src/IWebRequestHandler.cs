/*
 * Describes one HTTP exchange: callers set the URL, method, content, credentials and connection
 * options, call ProcessRequest for a string result, and reach the HttpWebRequest and
 * HttpWebResponse through Request and Response.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace garviNo.Cornerstone.Utility
{
    public interface IWebRequestHandler
    {
        string Url { get; set; }
        /// <summary>
        /// WebRequestMethod has two values, so only GET or POST can be chosen.
        /// </summary>
        WebRequestMethod HttpMethod { get; set; }
        string ContentType { get; set; }
        string CertificateFile { get; set; }
        string Domain { get; set; }
        string Content { get; set; }
        string LoginID { get; set; }
        string Password { get; set; }
        bool KeepAlive { get; set; }
        bool UseUnsafeHeaderParsing { get; set; }

       HttpWebRequest Request { get; }
       HttpWebResponse Response { get; }
       string ProcessRequest();
    }
}
