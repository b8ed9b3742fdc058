using System.IO;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using SteamPunkMessaging;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// WindowLauncher — an admin.ei, then a tag.ei, is created in the temp folder, then a class management
        /// request is routed in the program. Prints what the admin and main windows' pages receive and whether
        /// the files are left.
        /// </summary>
        public static void WindowLauncher(string argument)
        {
            RiaHost.RiaMessageReceiver pages = (RiaHost.RiaMessageReceiver)ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>();
            string admin = Path.Combine(Path.GetTempPath(), "admin.ei");
            string tag = Path.Combine(Path.GetTempPath(), "tag.ei");

            // A file left by an earlier run would be overwritten, which the launcher does not watch for.
            File.Delete(admin);
            File.Delete(tag);
            File.WriteAllText(admin, "");
            WaitUntil(() => pages.Received("Admin").OfType<ShowAdminWindowMessage>().Any() && !File.Exists(admin), "admin.ei opens the admin page and is deleted");
            Program.Print("launcher.admin", string.Join(",", pages.Received("Admin").Select(m => m.GetType().Name)) + " left=" + File.Exists(admin));

            File.WriteAllText(tag, "");
            WaitUntil(() => pages.Received("Main").OfType<ToggleTaggingMessage>().Any() && !File.Exists(tag), "tag.ei shows the tagging widget and is deleted");
            Program.Print("launcher.tag", "visible=" + pages.Received("Main").OfType<ToggleTaggingMessage>().Last().IsVisible + " left=" + File.Exists(tag));

            int before = pages.Received("Admin").Count;
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new LaunchAdminClassManagementMessage());
            WaitUntil(() => pages.Received("Admin").Skip(before).OfType<LaunchAdminClassManagementMessage>().Any(), "the class management request reaches the admin page");
            Program.Print("launcher.classes", string.Join(",", pages.Received("Admin").Skip(before).Select(m => m.GetType().Name)));
        }
    }
}
