using System;
using System.IO;
using System.Linq;
using StarfishServicesStandIn;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The started Desktop program's update check (tests/DesktopStart) against the Starfish services' stand-in
    /// at the program's GarviNoServiceUri setting (127.0.0.1:8650).
    /// </summary>
    public class UpdateStartTests
    {
        [Fact]
        public void TheStartedProgramStagesTheReleaseAndStandardsTheUpdateServiceOffers()
        {
            string data = Path.Combine(Path.GetTempPath(), "starfish-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "Software", "Linux"));
            Directory.CreateDirectory(Path.Combine(data, "StandardsDatabase"));
            // The archive is 150000 bytes, and the staged line below must report that same size.
            File.WriteAllBytes(Path.Combine(data, "Software", "Linux", "99.1.0.0.zip"), Enumerable.Range(0, 150000).Select(i => (byte)i).ToArray());
            File.WriteAllText(Path.Combine(data, "StandardsDatabase", "StandardsV7.s3db"), "standards");
            try
            {
                using (StarfishServicesServer services = new StarfishServicesServer(data, 8650))
                {
                    services.Start();
                    // StartTests runs the program in a new home with the "Updates:30" argument and
                    // returns its output lines.
                    string[] lines = StartTests.Run(StartTests.NewHome(), "Updates:30");

                    // The standards file stages as 9 bytes: "standards" written by
                    // File.WriteAllText, which uses UTF-8 without a byte order mark. The archive
                    // is staged as UpdateV99.1.0.0.zip.
                    Assert.Contains("staged=StandardsV7.s3db 9,UpdateV99.1.0.0.zip 150000", lines);
                    Assert.Contains(services.Calls, call => call.Operation == "GetVersionInformation" && call.Fields["clientOS"] == "Linux");
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
