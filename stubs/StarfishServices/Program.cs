// Stand-in for the Starfish web services (software update, error and usage reporting, activation,
// registration) the Desktop reaches at its GarviNoServiceUri setting. Runs until stopped:
//   mono StarfishServicesStandIn.exe [--port N] [--data FOLDER]
// Releases it offers: FOLDER/Software/<Platform>/<version>.zip; standards databases:
// FOLDER/StandardsDatabase/StandardsV<n>.s3db. Reports it receives are printed and kept.
using System;
using System.IO;
using System.Threading;

namespace StarfishServicesStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8650;
            string data = Path.Combine(Path.GetTempPath(), "starfish-services");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            using (StarfishServicesServer server = new StarfishServicesServer(data, port))
            {
                server.Received += r => Console.WriteLine(r.Service + "." + r.Operation + " " + string.Join(" ", r.Fields));
                server.Start();
                Console.WriteLine("Starfish services on " + server.BaseUrl + " serving " + data);
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
