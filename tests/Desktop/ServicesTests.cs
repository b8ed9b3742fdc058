using System.Linq;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The Desktop program's services from its start (tests/DesktopStart), each job on data made in
    /// one run and read back in a second run with the same HOME (a restart).
    /// </summary>
    public class ServicesTests
    {
        [Fact]
        public void CoursesFavoritesAndTeachingSessionsAreStoredAcrossARestart()
        {
            string home = StartTests.NewHome();
            string[] first = StartTests.Run(home, "SaveCourse:Biology", "Teach", "Session", "Responses", "MoveFavorite:0>1");
            // The anonymous class starts and its session is stored under its own name.
            Assert.Contains(first, l => l.StartsWith("session=Anonymous - ") && l.EndsWith(" students=0"));
            // What the database refuses comes back as nothing saved: no question, and no response of the refused batch.
            Assert.Contains("responses=refused=none saved=0 stored=0", first);

            string[] second = StartTests.Run(home, "Courses", "Session", "Favorites", "Teach:Biology", "Session");
            Assert.Contains("course.Biology=1 Ann Lee,2 Ann Ray", second);
            Assert.Contains("course.Biology.byIdentifier=Biology", second);
            Assert.Contains(second, l => l.StartsWith("session=Anonymous - "));
            // The four pages are named apart; only the first holds the default favourites.
            Assert.Contains("favorites.0=Favorites 1: 1 Software Tutorial,2 Example Flashcards", second);
            Assert.Contains("favorites.1=Favorites 2: 0 garviNo \"CS\" Web", second);
            Assert.Contains("favorites.2=Favorites 3: ", second);
            Assert.Contains("favorites.3=Favorites 4: ", second);
            // The course's class takes its students into the session.
            Assert.Contains(second, l => l.StartsWith("session=Biology ") && l.EndsWith(" students=2"));
        }

        [Fact]
        public void PluginFromTheProgramFolderIsLoadedAndKeepsItsSettings()
        {
            string home = StartTests.NewHome();
            Assert.Contains("plugin=Sample active=True", StartTests.Run(home, "Plugin", "PluginActive:False"));
            Assert.Contains("plugin=Sample active=False", StartTests.Run(home, "Plugin"));
        }

        [Fact]
        public void QuestionTagMadeByTheTagManagerIsFoundOnTheScreen()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "Tag:Sky");
            Assert.Contains("tags=1", lines);
            Assert.Contains("tag=MultipleChoice Sky A,B,C*,D,E at 100,50", lines);
        }

        [Fact]
        public void AdminAndTagFilesInTheTempFolderAndTheClassManagementRequestReachTheirPages()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "WindowLauncher");
            Assert.Contains("launcher.admin=ShowAdminWindowMessage left=False", lines);
            Assert.Contains("launcher.tag=visible=True left=False", lines);
            Assert.Contains("launcher.classes=ShowAdminWindowMessage,LaunchAdminClassManagementMessage", lines);
        }
    }
}
