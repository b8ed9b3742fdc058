// Stand-in for the AlraNia relay server: the HTTP calls of A2ASession and the vPad image upload, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace AlraNiaRelay
{
    /// <summary>
    /// A client connects with GET &lt;base&gt;/Connect?srid=&amp;ssid=&amp;p=&lt;connect frame&gt; and gets back a
    /// token and its session endpoint (&lt;root&gt;/AlraNia); on that endpoint it polls CheckMessages and asks
    /// GetUserList (GET), and posts PostMessage, PostBulkMessage and UpdateSessionState (form POST), each
    /// carrying srid, ssid and the frame in p. Messages go to their destination user, or to every other user
    /// of the session for a broadcast, and are handed out by id past the client's last acknowledged id; a
    /// user's connect is reported to the users already there. Images posted to /vPadSupport/FileUpload are
    /// served back from /vpad_static/&lt;name&gt;.
    /// </summary>
    public class RelayServer : IDisposable
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, RelaySession> sessions = new Dictionary<string, RelaySession>();
        private readonly Dictionary<string, RelaySession> sessionByToken = new Dictionary<string, RelaySession>();
        private readonly string uploadFolder;
        private HttpListener listener;
        private Thread listenThread;
        private volatile bool running;
        private long frameId;

        public int Port { get; private set; }

        public RelayServer(int port, string uploadFolder)
        {
            Port = port;
            this.uploadFolder = uploadFolder;
        }

        public string RootUrl
        {
            get { return "http://127.0.0.1:" + Port; }
        }

        /// <summary>The address a client's relay setting names (its Connect call is this plus /Connect).</summary>
        public string ConnectUrl
        {
            get { return RootUrl + "/AlraNiaGlobal"; }
        }

        /// <summary>Session endpoint handed to connected clients; without "AlraNia" it is the root.</summary>
        public string SessionEndpoint
        {
            get { return RootUrl + "/AlraNia"; }
        }

        public void Start()
        {
            Directory.CreateDirectory(uploadFolder);
            listener = new HttpListener();
            listener.Prefixes.Add(RootUrl + "/");
            listener.Start();
            running = true;
            listenThread = new Thread(Listen) { IsBackground = true, Name = "AlraNia relay stand-in" };
            listenThread.Start();
        }

        public void Dispose()
        {
            running = false;
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        /// <summary>Users connected to a session, by user id (empty when the session is unknown).</summary>
        public List<string> UsersOf(string serviceId, string sessionId)
        {
            lock (sync)
            {
                RelaySession session;
                return sessions.TryGetValue(serviceId + "/" + sessionId, out session) ? session.Users.Select(u => u.Id).ToList() : new List<string>();
            }
        }

        /// <summary>State last set on a session through UpdateSessionState.</summary>
        public string StateOf(string serviceId, string sessionId)
        {
            lock (sync)
            {
                RelaySession session;
                return sessions.TryGetValue(serviceId + "/" + sessionId, out session) ? session.State : null;
            }
        }

        private void Listen()
        {
            while (running)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                while (path.Contains("//")) path = path.Replace("//", "/");
                if (path.EndsWith("/vPadSupport/FileUpload", StringComparison.Ordinal))
                {
                    Reply(context, 200, "text/plain", Encoding.UTF8.GetBytes(Upload(context.Request)));
                    return;
                }
                int staticAt = path.IndexOf("/vpad_static/", StringComparison.Ordinal);
                if (staticAt != -1)
                {
                    ServeImage(context, path.Substring(staticAt + "/vpad_static/".Length));
                    return;
                }

                NameValueCollection pars = context.Request.QueryString;
                if (context.Request.HttpMethod == "POST")
                {
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        pars = HttpUtility.ParseQueryString(reader.ReadToEnd(), Encoding.UTF8);
                    }
                }
                string answer = Answer(path.Substring(path.LastIndexOf('/') + 1), pars["srid"] ?? string.Empty, pars["ssid"] ?? string.Empty, pars["p"] ?? string.Empty);
                if (answer == null)
                {
                    Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                    return;
                }
                Reply(context, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(answer));
            }
            catch (Exception ex)
            {
                try
                {
                    Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(ex.Message));
                }
                catch (Exception)
                {
                }
            }
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.OutputStream.Close();
        }

        /// <summary>The answer frame for one call, or null for an unknown call.</summary>
        public string Answer(string call, string serviceId, string sessionId, string frame)
        {
            string id = Interlocked.Increment(ref frameId).ToString();
            lock (sync)
            {
                switch (call)
                {
                    case "Connect":
                        return Connect(id, serviceId, sessionId, frame);
                    case "CheckMessages":
                        return Check(id, frame);
                    case "GetUserList":
                        return UserList(id, frame);
                    case "PostMessage":
                        return Post(id, frame);
                    case "PostBulkMessage":
                        return PostBulk(id, frame);
                    case "UpdateSessionState":
                        return UpdateState(id, frame);
                }
            }
            return null;
        }

        private string Connect(string id, string serviceId, string sessionId, string frame)
        {
            if (sessionId.Length == 0 || RelayXml.Value(frame, "uid").Length == 0)
            {
                return RelayXml.Frame(id, "connectResponse", RelayXml.Status(false) + RelayXml.CData("ep", string.Empty) + RelayXml.CData("t", string.Empty) + RelayXml.CData("msg", "session and user are required"));
            }
            RelaySession session;
            if (!sessions.TryGetValue(serviceId + "/" + sessionId, out session))
            {
                session = new RelaySession { ServiceId = serviceId, SessionId = sessionId };
                sessions.Add(serviceId + "/" + sessionId, session);
            }
            string userId = RelayXml.Value(frame, "uid");
            RelayUser user = session.Users.FirstOrDefault(u => u.Id == userId);
            if (user != null)
            {
                // A reconnect of the same user gets a new token; the old one stops working.
                sessionByToken.Remove(user.Token);
            }
            else
            {
                user = new RelayUser { Id = userId, JoinedAfter = session.LastMessageId };
                foreach (RelayUser other in session.Users)
                {
                    other.PendingEvents.Add(new KeyValuePair<RelayUser, string>(user, "join"));
                }
                session.Users.Add(user);
            }
            user.CommonName = RelayXml.Value(frame, "ucm");
            user.Type = RelayXml.Value(frame, "ut");
            user.Token = Guid.NewGuid().ToString("N");
            user.LastSeen = DateTime.Now;
            sessionByToken[user.Token] = session;
            return RelayXml.Frame(id, "connectResponse", RelayXml.Status(true) + RelayXml.CData("ep", SessionEndpoint) + RelayXml.CData("t", user.Token) + RelayXml.CData("msg", string.Empty));
        }

        private RelayUser UserOf(string frame, out RelaySession session)
        {
            string token = RelayXml.Value(frame, "token");
            if (!sessionByToken.TryGetValue(token, out session)) return null;
            RelayUser user = session.Users.First(u => u.Token == token);
            user.LastSeen = DateTime.Now;
            return user;
        }

        private static string Refused(string id, string type)
        {
            return RelayXml.Frame(id, type, RelayXml.CData("msg", "unknown token") + RelayXml.Status(false));
        }

        private string Check(string id, string frame)
        {
            RelaySession session;
            RelayUser user = UserOf(frame, out session);
            if (user == null) return Refused(id, "checkResponse");
            long ack;
            long.TryParse(RelayXml.Value(frame, "ack"), out ack);

            StringBuilder items = new StringBuilder();
            foreach (RelayMessage message in session.Messages.Where(m => m.Id > Math.Max(ack, user.JoinedAfter) && m.IsFor(user)))
            {
                items.Append(RelayXml.Message(message));
            }
            StringBuilder users = new StringBuilder();
            foreach (KeyValuePair<RelayUser, string> e in user.PendingEvents)
            {
                users.Append(RelayXml.User(e.Key, e.Value));
            }
            user.PendingEvents.Clear();

            StringBuilder body = new StringBuilder();
            body.Append(RelayXml.CData("msg", string.Empty));
            body.Append("<mack>").Append(Math.Max(ack, session.LastMessageId)).Append("</mack>");
            body.Append(RelayXml.Status(true));
            body.Append(RelayXml.CData("items", items.ToString()));
            body.Append(RelayXml.CData("users", users.ToString()));
            return RelayXml.Frame(id, "checkResponse", body.ToString());
        }

        private string UserList(string id, string frame)
        {
            RelaySession session;
            RelayUser user = UserOf(frame, out session);
            if (user == null) return Refused(id, "userListResponse");
            string users = string.Concat(session.Users.Select(u => RelayXml.User(u, "stay")).ToArray());
            return RelayXml.Frame(id, "userListResponse", RelayXml.Status(true) + RelayXml.CData("msg", string.Empty) + RelayXml.CData("users", users));
        }

        /// <summary>Stores one post frame from a user; the content is kept as sent, with its "#" restored.</summary>
        private RelayMessage Store(RelaySession session, RelayUser user, string post)
        {
            bool broadcast = RelayXml.Value(post, "ib") == "true";
            RelayMessage message = new RelayMessage
            {
                Id = ++session.LastMessageId,
                SourceUserId = user.Id,
                DestinationUserId = broadcast ? null : RelayXml.Value(post, "duid"),
                Type = RelayXml.Value(post, "mt"),
                Content = RelayXml.Value(post, "mc").Replace(RelayXml.HashPlaceholder, "#"),
                UserMessageId = RelayXml.Value(post, "umid")
            };
            session.Messages.Add(message);
            return message;
        }

        private string Post(string id, string frame)
        {
            RelaySession session;
            RelayUser user = UserOf(frame, out session);
            if (user == null) return Refused(id, "postResponse");
            RelayMessage message = Store(session, user, frame);
            return RelayXml.Frame(id, "postResponse", RelayXml.Status(true) + RelayXml.CData("msg", string.Empty) + "<umid>" + message.UserMessageId + "</umid>");
        }

        /// <summary>Answers with the user message ids taken, joined by '#'.</summary>
        private string PostBulk(string id, string frame)
        {
            RelaySession session;
            RelayUser user = UserOf(frame, out session);
            if (user == null) return Refused(id, "postBulkResponse");
            string bulk = RelayXml.Value(frame, "bulkmessages");
            List<string> taken = new List<string>();
            int pos = 0;
            while (true)
            {
                int open = bulk.IndexOf("<epm>", pos, StringComparison.Ordinal);
                int close = open == -1 ? -1 : bulk.IndexOf("</epm>", open, StringComparison.Ordinal);
                if (close == -1) break;
                taken.Add(Store(session, user, bulk.Substring(open + 5, close - open - 5)).UserMessageId);
                pos = close + 6;
            }
            return RelayXml.Frame(id, "postBulkResponse", RelayXml.Status(true) + RelayXml.CData("msg", string.Join("#", taken.ToArray())) + "<umid></umid>");
        }

        private string UpdateState(string id, string frame)
        {
            RelaySession session;
            RelayUser user = UserOf(frame, out session);
            if (user == null) return Refused(id, "updatesessionstaterespone");
            session.State = RelayXml.Value(frame, "state");
            return RelayXml.Frame(id, "updatesessionstaterespone", RelayXml.CData("msg", string.Empty) + RelayXml.Status(true));
        }

        /// <summary>Keeps the file part of a multipart upload under its own file name.</summary>
        private string Upload(HttpListenerRequest request)
        {
            string boundary = request.ContentType.Substring(request.ContentType.IndexOf("boundary=", StringComparison.Ordinal) + 9).Trim('"');
            MemoryStream buffer = new MemoryStream();
            request.InputStream.CopyTo(buffer);
            // Latin-1 keeps one char per byte, so the file bytes come back unchanged.
            Encoding latin1 = Encoding.GetEncoding(28591);
            string body = latin1.GetString(buffer.ToArray());
            List<string> stored = new List<string>();
            foreach (string part in body.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd == -1) continue;
                string headers = part.Substring(0, headerEnd);
                int nameAt = headers.IndexOf("filename=\"", StringComparison.Ordinal);
                if (nameAt == -1) continue;
                string fileName = Path.GetFileName(headers.Substring(nameAt + 10, headers.IndexOf('"', nameAt + 10) - nameAt - 10));
                string content = part.Substring(headerEnd + 4);
                if (content.EndsWith("\r\n", StringComparison.Ordinal)) content = content.Substring(0, content.Length - 2);
                File.WriteAllBytes(Path.Combine(uploadFolder, fileName), latin1.GetBytes(content));
                stored.Add(fileName);
            }
            return stored.Count > 0 ? "OK " + string.Join(" ", stored.ToArray()) : "NO FILE";
        }

        private void ServeImage(HttpListenerContext context, string name)
        {
            string file = Path.Combine(uploadFolder, Path.GetFileName(name));
            if (!File.Exists(file))
            {
                Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
                return;
            }
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Reply(context, 200, ext == ".png" ? "image/png" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : "application/octet-stream", File.ReadAllBytes(file));
        }
    }
}
