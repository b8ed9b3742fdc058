// Stand-in for the vote:// link handler the Flow installation registers with the system. A tag's
// link is "vote://" + the Base64 of the deflated text "localhost/launch?<question>" with "/" written
// as "-", closed by "z/" (014 TagEditorViewModel, 017 StringCompressor). The handler turns it back
// into that text and sends it as "GET /launch?<question> HTTP/1.1" to the URL server of the running
// Flow on 127.0.0.1, at the port Flow wrote to flow_rt.dat ([tcp] httpVotingInterfacePort).
using System;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;

namespace VoteLinkHandler
{
    public static class VoteLink
    {
        private const string Scheme = "vote://";

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: VoteLinkHandler vote://LINK");
                return 2;
            }
            Console.WriteLine(Send(args[0], FlowPort()));
            return 0;
        }

        /// <summary>
        /// The request text the link stands for, e.g. "localhost/launch?qt=0&amp;...".
        /// </summary>
        public static string Decode(string link)
        {
            string code = link.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase) ? link.Substring(Scheme.Length) : link;
            code = code.TrimEnd('/');
            if (code.EndsWith("z"))
            {
                code = code.Substring(0, code.Length - 1);
            }
            byte[] deflated = Convert.FromBase64String(code.Replace('-', '/'));
            using (DeflateStream inflate = new DeflateStream(new MemoryStream(deflated), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(inflate, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Sends the link's request to Flow's URL server; returns what the server answered.
        /// </summary>
        public static string Send(string link, int port)
        {
            string text = Decode(link);
            string path = text.Substring(text.IndexOf('/'));
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = client.GetStream();
                byte[] request = Encoding.UTF8.GetBytes("GET " + path + " HTTP/1.1\r\nHost: 127.0.0.1:" + port + "\r\n\r\n");
                stream.Write(request, 0, request.Length);
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// The URL server port the running Flow published.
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
                else if (tcp && line.StartsWith("httpVotingInterfacePort="))
                {
                    return int.Parse(line.Substring(line.IndexOf('=') + 1));
                }
            }
            throw new InvalidOperationException("Flow has published no URL server port.");
        }
    }
}
