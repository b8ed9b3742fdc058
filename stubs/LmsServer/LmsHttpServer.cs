// Part of the stand-in for the LMS servers: answers, on 127.0.0.1, the calls Flow's Moodle client
// makes to the Flow plug-in (<url>/ei-flow/extauth.php?un=&ps=, extcourses.php, extstudents.php?idc=,
// extgroups.php, extprocessgrades.php) and its Blackboard client makes to the Flow building block
// (<url>/webapps/eI-flow-BBLEARN/extauth.jsp with un and ps posted, extcourses.jsp, extstudents.jsp,
// extgroups.jsp, extprocessgrades.jsp, extupdatedevices.jsp). A sign-in sets a session cookie the
// other calls need. Failed sign-ins answer "response-error"; uploads answer "rs-ok", or "rs-error"
// with the reason ("username" when a grade names a user the course does not have).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;
using HomeworkServer;

namespace LmsServer
{
    public class LmsHttpServer : IDisposable
    {
        private const string SessionCookie = "LMSSESSION";

        private readonly LmsData _data;
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        private Thread _thread;

        /// <summary>
        /// Port 0 takes a free port.
        /// </summary>
        public LmsHttpServer(LmsData data, int port)
        {
            _data = data;
            Port = port > 0 ? port : FreePort();
            _listener.Prefixes.Add(BaseUrl + "/");
        }

        public int Port { get; private set; }

        /// <summary>
        /// The LMS URL a teacher types into Flow, without a closing "/".
        /// </summary>
        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        public LmsData Data
        {
            get { return _data; }
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "LmsServer" };
            _thread.Start();
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Request failed: " + e);
                    try
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery);
            string path = request.Url.AbsolutePath;
            bool moodle = path.Contains("/ei-flow/");
            bool blackboard = path.Contains("/webapps/eI-flow-BBLEARN/");
            if (!moodle && !blackboard)
            {
                // The Blackboard client reads the server's start page for the building block's path;
                // without one named there it takes the default path.
                Answer(context, "text/html", "<html><body>LMS</body></html>");
                return;
            }
            string call = path.Substring(path.LastIndexOf('/') + 1);
            call = call.Substring(0, Math.Max(0, call.LastIndexOf('.')));

            byte[] body = ReadBody(request);
            bool multipart = (request.ContentType ?? string.Empty).StartsWith("multipart/form-data");
            NameValueCollection form = multipart ? new NameValueCollection() : HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));

            if (call == "extauth")
            {
                string userName = moodle ? request.QueryString["un"] : form["un"];
                string password = moodle ? request.QueryString["ps"] : form["ps"];
                if (!_data.SignIn(userName, password))
                {
                    Answer(context, "text/xml", "<response>response-error</response>");
                    return;
                }
                string session = Guid.NewGuid().ToString("N");
                lock (_sessions)
                {
                    _sessions[session] = userName;
                }
                context.Response.AppendHeader("Set-Cookie", SessionCookie + "=" + session + "; Path=/");
                Answer(context, "text/xml", "<response>response-ok</response>");
                return;
            }

            string teacher = SignedIn(request);
            if (teacher == null)
            {
                Answer(context, "text/xml", "<response>response-error</response>");
                return;
            }
            switch (call)
            {
                case "extcourses":
                    Answer(context, "text/xml", _data.CoursesXml(teacher));
                    break;
                case "extstudents":
                    Answer(context, "text/xml", _data.StudentsXml(teacher, request.QueryString["idc"]) ?? "<response>rs-error: unknown course</response>");
                    break;
                case "extgroups":
                    Answer(context, "text/xml", "<groups></groups>");
                    break;
                case "extprocessgrades":
                    if (!multipart && form["xmlContent"] != null)
                    {
                        // The Moodle plug-in takes device updates at its grades address.
                        Devices(context, teacher, form["xmlContent"]);
                        break;
                    }
                    MultipartForm upload = MultipartForm.Parse(body, request.ContentType);
                    string grades;
                    upload.Fields.TryGetValue("xmlgrades", out grades);
                    KeyValuePair<string, byte[]> report;
                    bool hasReport = upload.Files.TryGetValue("userfile", out report);
                    string error = _data.ReceiveGrades(teacher, grades ?? string.Empty, hasReport ? report.Key : null, hasReport ? report.Value : null);
                    Answer(context, "text/xml", error == null ? "<response>rs-ok</response>" : "<response>rs-error: " + SecurityElement.Escape(error) + "</response>");
                    break;
                case "extupdatedevices":
                    Devices(context, teacher, form["xmlContent"]);
                    break;
                default:
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    break;
            }
        }

        private void Devices(HttpListenerContext context, string teacher, string xml)
        {
            int updated = string.IsNullOrEmpty(xml) ? -1 : _data.ReceiveDevices(teacher, xml);
            Answer(context, "text/xml", updated < 0 ? "<response>rs-error: unknown course</response>" : "<response>rs-ok " + updated + "</response>");
        }

        private string SignedIn(HttpListenerRequest request)
        {
            Cookie cookie = request.Cookies[SessionCookie];
            if (cookie == null)
            {
                return null;
            }
            lock (_sessions)
            {
                string teacher;
                return _sessions.TryGetValue(cookie.Value, out teacher) ? teacher : null;
            }
        }

        private static byte[] ReadBody(HttpListenerRequest request)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                if (request.HasEntityBody)
                {
                    request.InputStream.CopyTo(buffer);
                }
                return buffer.ToArray();
            }
        }

        private static void Answer(HttpListenerContext context, string contentType, string text)
        {
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.Close(Encoding.UTF8.GetBytes(text), false);
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
