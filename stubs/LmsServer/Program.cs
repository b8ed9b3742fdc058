// Stand-in for the LMS servers (Moodle with the Flow plug-in, Blackboard with the Flow building
// block) that Flow's LMS clients sign in to. Runs until stopped:
//   mono LmsServer.exe [--port N] [--data FOLDER]
// FOLDER/lms.xml holds the teachers, courses and rosters (see README); what Flow sends is kept in
// FOLDER/received. Flow's LMS URL is the printed address.
using System;
using System.IO;
using System.Threading;

namespace LmsServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8090;
            string data = Path.Combine(Path.GetTempPath(), "lms-server");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            using (LmsHttpServer server = new LmsHttpServer(LmsData.Load(data), port))
            {
                server.Start();
                Console.WriteLine("LMS server on " + server.BaseUrl + " with data in " + data);
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
