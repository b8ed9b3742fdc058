/*
 * Fetches an encoded license from a web license server over HTTP and hands the text to
 * FlowLicenseManager.GetServerLicense to decode. The request URL is built from the server base
 * URL, a server-type-specific application folder and a service path, with the host id appended as
 * clientId. For Blackboard, the folder is found by reading the base page and is cached until a
 * different base URL is used.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using FlowDomain;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Flow.Services
{
    public static class LicenseServerConnector
    {
        public const string SERVER_SERVICE_PATH_JSP = "license/GetLicense.jsp?clientId=";
        public const string SERVER_SERVICE_PATH_PHP = "license/GetLicense.php?clientId=";

        /// <summary>
        /// Cache for the Blackboard folder. It is reused while baseUrl equals _lastServerUrl.
        /// </summary>
        static string _lastBBUrl = string.Empty;
        static string _lastServerUrl = string.Empty;

        /// <summary>
        /// Returns null when the request, the read or the decoding throws. The exception is only
        /// logged at debug level.
        /// </summary>
        public static LicenseInfo GetServerLicense(string hostId, string baseUrl, ServerType server)
        {
            LicenseInfo licenseInfo = null;

            // Make sure it has the url trailing slash => http://localhost:8080/
            if (baseUrl.Substring(baseUrl.Length - 1, 1) != "/") baseUrl += "/";

            try
            {
                // call licensing service and get the encodedLicense
                HttpWebRequest webAccess = (HttpWebRequest)WebRequest.Create(_getLicenseUrl(hostId, baseUrl, server));
                HttpWebResponse response = (HttpWebResponse)webAccess.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                string encodedLicense = sr.ReadToEnd().Trim();
                response.Close();
                sr.Close();

                licenseInfo = ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetServerLicense(encodedLicense, hostId);
            }
            catch (Exception exc)
            {
                ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(LicenseServerConnector)).Debug("Exception retrieveing server license: ->" + exc);
            }

            return licenseInfo;
        }

        // get the license Url from the license URL
        static string _getLicenseUrl(string hostId, string baseUrl, ServerType server)
        {
            string serverBaseUrl = _getBaseUrl(baseUrl, server);
            string licenseUrl = string.Empty;
            // Moodle uses the PHP service path. Blackboard and any other type use the JSP path.
            // For example, Moodle gives baseUrl + "ei-flow/license/GetLicense.php?clientId=" +
            // hostId.
            switch (server)
            {
                case ServerType.Blackboard:
                    licenseUrl = serverBaseUrl + SERVER_SERVICE_PATH_JSP + hostId;
                    break;
                case ServerType.Moodle:
                    licenseUrl = serverBaseUrl + SERVER_SERVICE_PATH_PHP + hostId;
                    break;
                default:
                    licenseUrl = serverBaseUrl + SERVER_SERVICE_PATH_JSP + hostId;
                    break;
            }

            return licenseUrl;
        }

        // Get the application base url from the license URL
        static string _getBaseUrl(string baseUrl, ServerType server)
        {
            string serverBaseUrl = string.Empty;
            switch (server)
            {
                case ServerType.Blackboard:
                    // The page is fetched only when baseUrl differs from the last one seen, so
                    // repeat calls for the same server reuse _lastBBUrl.
                    if (_lastServerUrl.CompareTo(baseUrl) != 0)
                    {
                        _lastBBUrl = "webapps/eI-flow-BBLEARN/";
                        string url = AlraNia.A2AUtils.getURLContent(baseUrl);
                        // Takes the text from "webapps/eI-flow-" up to the next quote-comma, so a
                        // page containing "webapps/eI-flow-ABC", yields "webapps/eI-flow-ABC/". If
                        // either marker is missing, the BBLEARN default set above stays.
                        int start = url.IndexOf("webapps/eI-flow-");
                        int end = start >= 0 ? url.IndexOf("\",", start) : -1;
                        if (end > start)
                        {
                            _lastBBUrl = url.Substring(start, end - start) + "/";
                        }
                        _lastServerUrl = baseUrl;
                    }
                    serverBaseUrl = baseUrl + _lastBBUrl;
                    break;
                case ServerType.Moodle:
                    serverBaseUrl = baseUrl + "ei-flow/";
                    break;
                default:
                    serverBaseUrl = baseUrl + "ei-flow/";
                    break;
            }
            return serverBaseUrl;
        }
    }
}
