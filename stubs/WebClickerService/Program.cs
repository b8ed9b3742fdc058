// Stand-in for the web clicker cloud service the Desktop reaches at its WebClickerUri setting.
// Runs until stopped:   mono WebClickerServiceStandIn.exe [--port N]
using System;
using System.Threading;

namespace WebClickerServiceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8651;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
            }
            using (WebClickerServer server = new WebClickerServer(port))
            {
                server.Relayed += (from, method, to) => Console.WriteLine(from + " " + method + " -> " + to);
                server.Start();
                Console.WriteLine("Web clicker service on " + server.BaseUrl);
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
