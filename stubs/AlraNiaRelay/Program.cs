// Stand-in for the AlraNia relay server (vPad messaging). Runs until stopped:
//   mono AlraNiaRelay.exe [--port 8080] [--data FOLDER]
// and prints the address to give Flow's vpad_relayUrl setting.
using System;
using System.IO;
using System.Threading;

namespace AlraNiaRelay
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8080;
            string data = Path.Combine(Path.GetTempPath(), "alrania-relay");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            using (RelayServer server = new RelayServer(port, data))
            {
                server.Start();
                Console.WriteLine("AlraNia relay on " + server.ConnectUrl + " storing uploads in " + data);
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
