// Stand-in for the Device Manager (clicker receiver service): the program that runs the server.
using System;
using System.Linq;

namespace DeviceManagerStandIn
{
    /// <summary>
    /// DeviceManagerStandIn.exe [port]  (default 64211, on 127.0.0.1).
    /// Standard input plays the clickers, one command a line:
    ///   join SERIAL PADID            a clicker joins
    ///   vote SERIAL PADID ANSWER [Q] a clicker answers the open question (or question Q of a test)
    ///   state                        prints the class and question state
    ///   quit
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = DeviceManagerServer.DefaultPort;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: DeviceManagerStandIn.exe [port]");
                return 2;
            }

            using (var server = new DeviceManagerServer(port))
            {
                server.RequestHandled += name => Console.WriteLine("request " + name);
                server.Start();
                Console.WriteLine("DeviceManager stand-in listening on 127.0.0.1:" + server.Port);

                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                    {
                        continue;
                    }
                    switch (words[0])
                    {
                        case "join" when words.Length >= 3:
                            server.FeedJoin(words[1], words[2]);
                            Console.WriteLine("join queued");
                            break;
                        case "vote" when words.Length >= 4:
                            int question = words.Length > 4 ? int.Parse(words[4]) : 0;
                            Console.WriteLine(server.FeedVote(words[1], words[2], words[3], question) ? "vote queued" : "vote dropped: no question open");
                            break;
                        case "state":
                            Console.WriteLine("class " + (server.IsClassStarted ? "started" : "not started")
                                + ", question " + server.CurrentQuestion + (server.IsVotingOpen ? " open" : " closed")
                                + ", roster [" + string.Join(",", server.Roster) + "], test [" + string.Join(",", server.TestQuestions.Select(q => q.ToString())) + "]");
                            break;
                        case "quit":
                            return 0;
                        default:
                            Console.WriteLine("commands: join SERIAL PADID | vote SERIAL PADID ANSWER [Q] | state | quit");
                            break;
                    }
                }
            }
            return 0;
        }
    }
}
