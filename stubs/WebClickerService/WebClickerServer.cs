// Stand-in for the web clicker cloud service. It serves
//   GET  api/SessionCode?fp=<fingerprint>   -> {"Success":true,"Message":"","Value":"<code>"}, one code per fingerprint
//   signalr/negotiate|connect|reconnect|poll|start|send|abort   the ASP.NET SignalR 2 protocol (1.4) with
//   the serverSentEvents and longPolling transports, for one hub "SessionHub".
// Every connection names its session code in the query string (sessionCode=...). Hub methods:
//   AttachTeacher(code) / DetachTeacher(code)   the teacher's Desktop takes / leaves the session;
//   SendToStudents(payload)                     to every student of the teacher's session;
//   SendToIndividual(payload, connectionId)     to one connection;
//   SendToTeacher(payload)                      from a web student: the payload (a web message as JSON)
//                                               gets the student's ConnectionId and goes to the teacher.
// Messages reach clients as onMessageReceived(payload); a student who aborts is announced to the teacher
// as onDisconnected(connectionId).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebClickerServiceStandIn
{
    public class WebClickerServer : IDisposable
    {
        private const string Hub = "SessionHub";

        private class Client
        {
            public string Id;
            public string SessionCode;
            public bool IsTeacher;
            public int MessageId;
            public readonly BlockingCollection<JObject> Outbox = new BlockingCollection<JObject>();
        }

        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, Client> clients = new ConcurrentDictionary<string, Client>();
        private readonly ConcurrentDictionary<string, Client> teachers = new ConcurrentDictionary<string, Client>();
        private readonly ConcurrentDictionary<string, string> codes = new ConcurrentDictionary<string, string>();
        private readonly Random random = new Random();

        /// <summary>Raised for each relayed hub message: sender connection, client method, receiver connection.</summary>
        public event Action<string, string, string> Relayed;

        public WebClickerServer(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
        }

        public string BaseUrl { get; private set; }

        /// <summary>The session code handed out for a fingerprint, or null.</summary>
        public string CodeFor(string fingerprint)
        {
            string code;
            return codes.TryGetValue(fingerprint, out code) ? code : null;
        }

        /// <summary>Whether a teacher's connection has attached to the session code.</summary>
        public bool HasTeacher(string sessionCode)
        {
            return teachers.ContainsKey(sessionCode);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "Web clicker service" }.Start();
        }

        public void Dispose()
        {
            try { listener.Close(); } catch (Exception) { }
            foreach (Client client in clients.Values) client.Outbox.CompleteAdding();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                // Connect and poll requests stay open, so each request gets its own thread.
                new Thread(() => Serve(context)) { IsBackground = true }.Start();
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                string action = path.Substring(path.LastIndexOf('/') + 1);
                if (path.EndsWith("/api/SessionCode", StringComparison.OrdinalIgnoreCase))
                {
                    SessionCode(context);
                }
                else if (path.Contains("/signalr/"))
                {
                    SignalR(context, action);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { context.Response.StatusCode = 500; } catch (Exception) { }
            }
            finally
            {
                try { context.Response.Close(); } catch (Exception) { }
            }
        }

        private void SessionCode(HttpListenerContext context)
        {
            string fingerprint = context.Request.QueryString["fp"];
            JObject result = new JObject();
            if (string.IsNullOrEmpty(fingerprint))
            {
                result["Success"] = false;
                result["Message"] = "No fingerprint given";
            }
            else
            {
                result["Success"] = true;
                result["Message"] = string.Empty;
                result["Value"] = codes.GetOrAdd(fingerprint, _ => NewCode());
            }
            Write(context, result.ToString(Formatting.None), "application/json");
        }

        private string NewCode()
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            lock (random)
            {
                return new string(Enumerable.Range(0, 6).Select(_ => letters[random.Next(letters.Length)]).ToArray());
            }
        }

        private void SignalR(HttpListenerContext context, string action)
        {
            var query = context.Request.QueryString;
            Client client = null;
            if (action != "negotiate" && (query["connectionToken"] == null || !clients.TryGetValue(query["connectionToken"], out client)))
            {
                context.Response.StatusCode = 400;
                return;
            }
            switch (action)
            {
                case "negotiate":
                    client = new Client { Id = Guid.NewGuid().ToString(), SessionCode = query["sessionCode"] };
                    clients[client.Id] = client;
                    // ASP.NET SignalR hands out a protected connection token distinct from the
                    // connection id and offers WebSockets where the host supports them. Here the
                    // token is the bare id and TryWebSockets is always false.
                    Write(context, new JObject
                    {
                        ["Url"] = "/signalr", ["ConnectionToken"] = client.Id, ["ConnectionId"] = client.Id,
                        ["KeepAliveTimeout"] = null, ["DisconnectTimeout"] = 30.0, ["ConnectionTimeout"] = 110.0,
                        ["TryWebSockets"] = false, ["ProtocolVersion"] = "1.4", ["TransportConnectTimeout"] = 5.0, ["LongPollDelay"] = 0.0
                    }.ToString(Formatting.None), "application/json");
                    break;
                case "connect":
                case "reconnect":
                    if (query["transport"] == "serverSentEvents")
                    {
                        Stream(context, client, action == "connect");
                    }
                    else
                    {
                        Poll(context, client, action == "connect");
                    }
                    break;
                case "poll":
                    // The messageId cursor that a client sends on poll and reconnect is never
                    // read. SignalR uses that cursor to resend buffered messages that came after
                    // it, while here only what is still in the outbox arrives.
                    Poll(context, client, false);
                    break;
                case "start":
                    Write(context, "{\"Response\":\"started\"}", "application/json");
                    break;
                case "send":
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    Write(context, Invoke(client, JObject.Parse(HttpUtility.ParseQueryString(body)["data"])).ToString(Formatting.None), "application/json");
                    break;
                case "abort":
                    Drop(client);
                    break;
                default:
                    context.Response.StatusCode = 404;
                    break;
            }
        }

        /// <summary>Runs a hub method a client invoked and gives the hub result for its invocation id.</summary>
        private JObject Invoke(Client client, JObject invocation)
        {
            string method = (string)invocation["M"];
            JArray args = (JArray)invocation["A"] ?? new JArray();
            JObject result = new JObject { ["I"] = invocation["I"] };
            // Method names match case-sensitively and the hub name in H is not checked, whereas
            // SignalR resolves hub and method names ignoring case.
            switch (method)
            {
                case "AttachTeacher":
                    client.IsTeacher = true;
                    client.SessionCode = (string)args[0];
                    teachers[client.SessionCode] = client;
                    break;
                case "DetachTeacher":
                    Client attached;
                    if (args.Count > 0 && teachers.TryGetValue((string)args[0], out attached) && attached == client)
                    {
                        teachers.TryRemove((string)args[0], out attached);
                    }
                    break;
                case "SendToStudents":
                    foreach (Client student in clients.Values.Where(c => !c.IsTeacher && c.SessionCode == client.SessionCode))
                    {
                        Deliver(client, student, "onMessageReceived", args[0]);
                    }
                    break;
                case "SendToIndividual":
                    Client to;
                    if (clients.TryGetValue((string)args[1], out to))
                    {
                        Deliver(client, to, "onMessageReceived", args[0]);
                    }
                    break;
                case "SendToTeacher":
                    Client teacher;
                    if (client.SessionCode != null && teachers.TryGetValue(client.SessionCode, out teacher))
                    {
                        JObject message = JObject.Parse((string)args[0]);
                        message["ConnectionId"] = client.Id;
                        Deliver(client, teacher, "onMessageReceived", message.ToString(Formatting.None));
                    }
                    else
                    {
                        result["E"] = "No teacher in session " + client.SessionCode;
                    }
                    break;
                default:
                    result["E"] = "'" + method + "' method could not be resolved.";
                    break;
            }
            return result;
        }

        private void Deliver(Client from, Client to, string method, JToken argument)
        {
            if (!to.Outbox.IsAddingCompleted)
            {
                to.Outbox.Add(new JObject { ["H"] = Hub, ["M"] = method, ["A"] = new JArray(argument) });
                if (Relayed != null) Relayed(from.Id, method, to.Id);
            }
        }

        private void Drop(Client client)
        {
            Client gone;
            if (!clients.TryRemove(client.Id, out gone)) return;
            client.Outbox.CompleteAdding();
            Client teacher;
            if (client.IsTeacher)
            {
                if (client.SessionCode != null && teachers.TryGetValue(client.SessionCode, out teacher) && teacher == client)
                {
                    teachers.TryRemove(client.SessionCode, out teacher);
                }
            }
            else if (client.SessionCode != null && teachers.TryGetValue(client.SessionCode, out teacher))
            {
                Deliver(client, teacher, "onDisconnected", client.Id);
            }
        }

        /// <summary>The persistent response: one message per event until the client aborts or goes away.</summary>
        private void Stream(HttpListenerContext context, Client client, bool initialize)
        {
            context.Response.ContentType = "text/event-stream";
            context.Response.SendChunked = true;
            Stream output = context.Response.OutputStream;
            Action<string> send = data =>
            {
                byte[] bytes = Encoding.UTF8.GetBytes("data: " + data + "\n\n");
                output.Write(bytes, 0, bytes.Length);
                output.Flush();
            };
            // A broken stream drops the connection at once. SignalR instead waits
            // DisconnectTimeout, advertised here as 30 seconds, for the client to reconnect before
            // treating it as gone.
            try
            {
                send("initialized");
                if (initialize)
                {
                    send(Envelope(client, new List<JObject>(), true));
                }
                while (!client.Outbox.IsCompleted)
                {
                    JObject message;
                    if (client.Outbox.TryTake(out message, 10000))
                    {
                        send(Envelope(client, new List<JObject> { message }, false));
                    }
                    else
                    {
                        send("{}");
                    }
                }
            }
            catch (Exception)
            {
                // The client went away without aborting.
                Drop(client);
            }
        }

        /// <summary>One long poll: the init message on connect, else what arrives within 5 seconds.</summary>
        private void Poll(HttpListenerContext context, Client client, bool initialize)
        {
            List<JObject> messages = new List<JObject>();
            if (!initialize)
            {
                JObject message;
                // A long poll is held at most 5 seconds, although negotiate advertises a
                // ConnectionTimeout of 110 seconds, which SignalR uses as its long-poll hold time.
                if (client.Outbox.TryTake(out message, 5000))
                {
                    messages.Add(message);
                    while (client.Outbox.TryTake(out message))
                    {
                        messages.Add(message);
                    }
                }
            }
            Write(context, Envelope(client, messages, initialize), "application/json");
        }

        private static string Envelope(Client client, List<JObject> messages, bool initialize)
        {
            JObject envelope = new JObject { ["C"] = "d-" + Interlocked.Increment(ref client.MessageId), ["M"] = new JArray(messages) };
            if (initialize)
            {
                envelope["S"] = 1;
            }
            return envelope.ToString(Formatting.None);
        }

        private static void Write(HttpListenerContext context, string text, string contentType)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
