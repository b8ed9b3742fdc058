// Stand-in for the presentation program ("Workspace") that talks to Flow's WorkspaceController: a
// plain TCP peer on 127.0.0.1. Flow listens on the port it wrote to flow_rt.dat in the temp folder
// ([tcp] workspaceInterfacePort); the peer sends one command per write (PRS_HELLO,
// PRS_SESSION_RUNNING, PRS_CLOSE_SESSION, launch?src=WORKSPACE&..., prepare?src=WORKSPACE&...) and
// keeps what Flow sends back (tokens such as PRS_READY, PRS_SESSION_YES, PRS_START_QUESTION).
//   mono WorkspacePeer.exe [--port N]     then one command per line on standard input
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WorkspacePeer
{
    public sealed class WorkspacePeer : IDisposable
    {
        private readonly TcpClient _client;
        private readonly StringBuilder _received = new StringBuilder();
        private int _seen;

        public WorkspacePeer(int port)
        {
            _client = new TcpClient("127.0.0.1", port);
            new Thread(Read) { IsBackground = true, Name = "WorkspacePeer" }.Start();
        }

        public static int Main(string[] args)
        {
            int port = args.Length == 2 && args[0] == "--port" ? int.Parse(args[1]) : FlowPort();
            using (WorkspacePeer peer = new WorkspacePeer(port))
            {
                peer.DataReceived += text => Console.WriteLine("< " + text.Replace('\0', ' ').Replace("\n", " "));
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Length > 0) peer.Send(line);
                }
            }
            return 0;
        }

        public event Action<string> DataReceived;

        /// <summary>
        /// All Flow has sent so far. Flow writes its tokens one after another, most ended by NUL.
        /// </summary>
        public string Received
        {
            get { lock (_received) return _received.ToString(); }
        }

        public void Send(string command)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(command);
            _client.GetStream().Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Waits up to the given seconds for Flow to send the token after the last one waited for;
        /// returns whether it came.
        /// </summary>
        public bool WaitFor(string token, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            do
            {
                int at = Received.IndexOf(token, _seen, StringComparison.Ordinal);
                if (at >= 0)
                {
                    _seen = at + token.Length;
                    return true;
                }
                Thread.Sleep(50);
            }
            while (DateTime.Now < end);
            return false;
        }

        public void Dispose()
        {
            _client.Close();
        }

        private void Read()
        {
            byte[] buffer = new byte[4096];
            try
            {
                int read;
                while ((read = _client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                {
                    string text = Encoding.UTF8.GetString(buffer, 0, read);
                    lock (_received) _received.Append(text);
                    Action<string> handler = DataReceived;
                    if (handler != null) handler(text);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// The Workspace port the running Flow published.
        /// </summary>
        public static int FlowPort()
        {
            bool tcp = false;
            foreach (string raw in File.ReadAllLines(Path.Combine(Path.GetTempPath(), "flow_rt.dat")))
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                {
                    tcp = line.Equals("[tcp]", StringComparison.OrdinalIgnoreCase);
                }
                else if (tcp && line.StartsWith("workspaceInterfacePort="))
                {
                    return int.Parse(line.Substring(line.IndexOf('=') + 1));
                }
            }
            throw new InvalidOperationException("Flow has published no Workspace port.");
        }
    }
}
