// Stand-in for the Device Manager (clicker receiver service): the XML-over-TCP server its clients talk to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace DeviceManagerStandIn
{
    /// <summary>
    /// Each request is one HTTP-style POST whose body is "xmlmsg=" followed by an XML message; the answer is
    /// an XML document with root "srs" (or "ERROR"), after which the connection is closed.
    /// Keeps the class, question and roster state the clients set, and queues joins and votes fed to it until
    /// a client polls for them.
    /// </summary>
    public class DeviceManagerServer : IDisposable
    {
        public const int DefaultPort = 64211;

        private readonly object sync = new object();
        private readonly List<ClickerEvent> pendingJoins = new List<ClickerEvent>();
        private readonly List<ClickerEvent> pendingVotes = new List<ClickerEvent>();
        private readonly List<string> requests = new List<string>();
        private TcpListener listener;
        private Thread acceptThread;
        private volatile bool running;

        public int Port { get; private set; }
        public bool IsClassStarted { get; private set; }
        public bool IsVotingOpen { get; private set; }
        public bool IsVotingPaused { get; private set; }
        public bool IsSelfPaced { get; private set; }
        /// <summary>Question number ("id") of the open question, 0 when none.</summary>
        public int CurrentQuestion { get; private set; }
        public int CurrentChoices { get; private set; }
        /// <summary>Pad ids of the roster last sent.</summary>
        public List<string> Roster { get; private set; }
        /// <summary>Question ids of the test last built.</summary>
        public List<int> TestQuestions { get; private set; }

        /// <summary>Raised with the root element name of each request handled.</summary>
        public event Action<string> RequestHandled;

        public DeviceManagerServer(int port = DefaultPort)
        {
            Port = port;
            Roster = new List<string>();
            TestQuestions = new List<int>();
        }

        /// <summary>Root element names of the requests handled so far, oldest first.</summary>
        public List<string> Requests
        {
            get { lock (sync) { return new List<string>(requests); } }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            running = true;
            acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "DeviceManager stand-in" };
            acceptThread.Start();
        }

        public void Stop()
        {
            running = false;
            if (listener != null)
            {
                listener.Stop();
            }
            if (acceptThread != null)
            {
                acceptThread.Join(2000);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>A clicker joins (a receiver confirmation); reported on the next request-joins poll.</summary>
        public void FeedJoin(string serial, string padId, string studentId = "", string type = "cpsrf")
        {
            lock (sync)
            {
                pendingJoins.Add(new ClickerEvent { Serial = serial, PadId = padId ?? "", StudentId = studentId ?? "", Type = type, Vote = "", JoinType = "CONFIRMATION" });
            }
        }

        /// <summary>
        /// A clicker answers the open question (or, in a self-paced test, the question given).
        /// Returns false, as a receiver drops it, when no voting is open or it is paused.
        /// </summary>
        public bool FeedVote(string serial, string padId, string answer, int questionNumber = 0, string studentId = "", string type = "cpsrf")
        {
            lock (sync)
            {
                if (!IsVotingOpen || IsVotingPaused)
                {
                    return false;
                }
                int qNum = questionNumber > 0 ? questionNumber : CurrentQuestion;
                int version = pendingVotes.Count(v => v.Serial == serial && v.QuestionNumber == qNum) + 1;
                pendingVotes.Add(new ClickerEvent { Serial = serial, PadId = padId ?? "", StudentId = studentId ?? "", Type = type, Vote = answer, QuestionNumber = qNum, Version = version });
                return true;
            }
        }

        private void AcceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = 10000;
                    NetworkStream stream = client.GetStream();
                    string body = ReadRequestBody(stream);
                    string answer = Handle(body);
                    byte[] content = Encoding.UTF8.GetBytes(answer);
                    string head = "HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=UTF-8\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(content, 0, content.Length);
                    stream.Flush();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("DeviceManager stand-in: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the headers, then the body. The clients count Content-Length in UTF-8 bytes, so the body is
        /// read until at least that many bytes follow the headers.
        /// </summary>
        private static string ReadRequestBody(NetworkStream stream)
        {
            var buffer = new MemoryStream();
            var chunk = new byte[8192];
            int headerEnd = -1;
            int contentLength = 0;
            while (true)
            {
                byte[] data = buffer.ToArray();
                if (headerEnd < 0)
                {
                    headerEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"));
                    if (headerEnd >= 0)
                    {
                        string headers = Encoding.ASCII.GetString(data, 0, headerEnd);
                        foreach (string line in headers.Split(new[] { "\r\n" }, StringSplitOptions.None))
                        {
                            int colon = line.IndexOf(':');
                            if (colon > 0 && line.Substring(0, colon).Trim().Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                            {
                                int.TryParse(line.Substring(colon + 1).Trim(), out contentLength);
                            }
                        }
                    }
                }
                if (headerEnd >= 0)
                {
                    if (data.Length - headerEnd - 4 >= contentLength)
                    {
                        return Encoding.UTF8.GetString(data, headerEnd + 4, data.Length - headerEnd - 4);
                    }
                }
                int n = stream.Read(chunk, 0, chunk.Length);
                if (n <= 0)
                {
                    return headerEnd >= 0 ? Encoding.UTF8.GetString(data, headerEnd + 4, data.Length - headerEnd - 4) : "";
                }
                buffer.Write(chunk, 0, n);
            }
        }

        private static int IndexOf(byte[] data, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= data.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        /// <summary>Answers one request body ("xmlmsg=&lt;message/&gt;").</summary>
        public string Handle(string body)
        {
            string xml = body.Trim();
            if (xml.StartsWith("xmlmsg=", StringComparison.Ordinal))
            {
                xml = xml.Substring("xmlmsg=".Length);
            }

            var doc = new XmlDocument { XmlResolver = null };
            try
            {
                doc.LoadXml(xml);
            }
            catch (XmlException)
            {
                return "<ERROR reason=\"malformed request\"/>";
            }

            XmlElement root = doc.DocumentElement;
            lock (sync)
            {
                requests.Add(root.Name);
                string answer = Answer(root);
                if (RequestHandled != null)
                {
                    RequestHandled(root.Name);
                }
                return answer;
            }
        }

        private string Answer(XmlElement root)
        {
            switch (root.Name)
            {
                case "request-device-manager-version":
                    return "<srs><VersionInfo version=\"1.0\" name=\"DeviceManager stand-in\"/></srs>";
                case "request-servicelist":
                    return "<srs><Service serviceid=\"0\" name=\"receiver\"/><BroadcastInfo Name=\"1\" Primary=\"1\" Secondary=\"0\"/></srs>";
                case "subscribe":
                case "request-capabilities":
                    return "<srs><SrsCapabilities><graphicCaps isAvailable=\"false\"/><receiverCaps>"
                        + "<isNumericSupported>true</isNumericSupported><isSmaSupported>true</isSmaSupported>"
                        + "<isShortAnswerSupported>true</isShortAnswerSupported></receiverCaps></SrsCapabilities></srs>";
                case "start-class":
                    IsClassStarted = true;
                    CurrentQuestion = 0;
                    XmlElement config = root["config"];
                    IsSelfPaced = config != null && config.GetAttribute("selfPaced") == "true";
                    // A self-paced class answers the test built for it (the Desktop builds the test first).
                    IsVotingOpen = IsSelfPaced && TestQuestions.Count > 0;
                    Roster = ReadRoster(root["roster"]);
                    return Success();
                case "end-class":
                    IsClassStarted = false;
                    IsVotingOpen = false;
                    IsVotingPaused = false;
                    CurrentQuestion = 0;
                    pendingVotes.Clear();
                    return Success();
                case "buildRosterMessage":
                    Roster = ReadRoster(root);
                    return Success();
                case "buildTestsMessage":
                    TestQuestions = root.ChildNodes.OfType<XmlElement>().Select(q => ParseInt(q.GetAttribute("id"))).ToList();
                    IsVotingOpen = true;
                    IsVotingPaused = false;
                    CurrentQuestion = 0;
                    return Success();
                case "start-voting":
                    XmlElement question = root["question"];
                    CurrentQuestion = question != null ? ParseInt(question.GetAttribute("id")) : 0;
                    CurrentChoices = question != null ? ParseInt(question.GetAttribute("choices")) : 0;
                    // A test started this way lists its questions as IQuestion elements under tests/ITest.
                    List<int> testIds = root.GetElementsByTagName("IQuestion").OfType<XmlElement>().Select(q => ParseInt(q.GetAttribute("id"))).ToList();
                    if (testIds.Count > 0)
                    {
                        TestQuestions = testIds;
                    }
                    IsVotingOpen = true;
                    IsVotingPaused = false;
                    return Success();
                case "pause-voting":
                    IsVotingPaused = true;
                    return Success();
                case "resume-voting":
                    IsVotingPaused = false;
                    return Success();
                case "end-voting":
                    IsVotingOpen = false;
                    IsVotingPaused = false;
                    return Success();
                case "request-joins":
                    return Report("Join", pendingJoins);
                case "request-responses":
                    return Report("Response", pendingVotes);
                case "clear-session-data":
                    pendingVotes.Clear();
                    return Success();
                case "clear-question-data":
                    int number = ParseInt(root.GetAttribute("questionNumber"));
                    pendingVotes.RemoveAll(v => v.QuestionNumber == number);
                    return Success();
                case "enable-mobi-reports":
                case "feedback-event":
                case "response-feedback":
                    return Success();
                default:
                    // Feedback messages and others the receivers need not act on are acknowledged.
                    return root.HasAttribute("class") ? Success() : "<ERROR reason=\"unknown request\"/>";
            }
        }

        private static string Success()
        {
            return "<srs><SuccessfulRequest/></srs>";
        }

        private static List<string> ReadRoster(XmlElement roster)
        {
            if (roster == null)
            {
                return new List<string>();
            }
            return roster.ChildNodes.OfType<XmlElement>().Select(r => r.GetAttribute("id")).ToList();
        }

        private static string Report(string element, List<ClickerEvent> pending)
        {
            var sb = new StringBuilder("<srs>");
            foreach (ClickerEvent e in pending)
            {
                sb.Append('<').Append(element)
                  .Append(" serial=\"").Append(Escape(e.Serial)).Append('"')
                  .Append(" padID=\"").Append(Escape(e.PadId)).Append('"')
                  .Append(" studentId=\"").Append(Escape(e.StudentId)).Append('"')
                  .Append(" type=\"").Append(Escape(e.Type)).Append('"');
                if (element == "Response")
                {
                    sb.Append(" qNum=\"").Append(e.QuestionNumber).Append('"')
                      .Append(" vote=\"").Append(Escape(e.Vote)).Append('"')
                      .Append(" version=\"").Append(e.Version).Append('"');
                }
                else
                {
                    sb.Append(" joinType=\"").Append(Escape(e.JoinType)).Append('"');
                }
                sb.Append("/>");
            }
            pending.Clear();
            return sb.Append("</srs>").ToString();
        }

        private static string Escape(string value)
        {
            return SecurityElement.Escape(value ?? "");
        }

        private static int ParseInt(string value)
        {
            int result;
            int.TryParse(value, out result);
            return result;
        }
    }
}
