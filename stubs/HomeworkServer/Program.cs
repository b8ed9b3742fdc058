// Stand-in for the homework web server the TestBuilder publishes homework to. Runs until stopped:
//   mono HomeworkServer.exe [--port N] [--data FOLDER]
// and prints the address to give the TestBuilder's homework setting. Students hand homework in from
// standard input, one line each: answer HOMEWORKID STUDENTID FIRSTNAME LASTNAME ANSWER1 ANSWER2 ...
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace HomeworkServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8642;
            string data = Path.Combine(Path.GetTempPath(), "homework-server");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--data") data = args[i + 1];
            }
            using (HomeworkHttpServer server = new HomeworkHttpServer(data, port))
            {
                server.Start();
                Console.WriteLine("Homework server on " + server.BaseUrl + " storing in " + data);
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        if (words.Length < 5 || words[0] != "answer") throw new ArgumentException("answer HOMEWORKID STUDENTID FIRSTNAME LASTNAME ANSWER...");
                        server.Store.Submit(words[1], words[2], words[3], words[4], words.Skip(5).ToArray());
                        Console.WriteLine("handed in");
                    }
                    catch (ArgumentException e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
