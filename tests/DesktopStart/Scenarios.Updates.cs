using System;
using System.IO;
using System.Linq;
using garviNo.Cornerstone.Configuration;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// Updates:N — waits up to N seconds for the update check started with the program to stage what the
        /// update service offers, and prints the staged files with their sizes.
        /// </summary>
        public static void Updates(string seconds)
        {
            string staging = Path.Combine(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().DefaultDataPath, "UpdateStaging");
            Func<string[]> staged = () => Directory.Exists(staging)
                ? Directory.GetFiles(staging).Where(f => new FileInfo(f).Length > 0).Select(f => Path.GetFileName(f) + " " + new FileInfo(f).Length).OrderBy(f => f).ToArray()
                : new string[0];
            // Done when both files are there and their sizes have not changed for a second (the release comes in chunks).
            string last = "";
            for (int i = 0, still = 0; i < int.Parse(seconds) * 5 && still < 5; i++)
            {
                Program.RunLoop(0.2);
                string now = string.Join(",", staged());
                still = staged().Length == 2 && now == last ? still + 1 : 0;
                last = now;
            }
            Program.Print("staged", string.Join(",", staged()));
        }
    }
}
