using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The started Desktop program's presenter device server (tests/DesktopStart, scenario PresenterDevice): a played
    /// presenter device with the mobile access password is answered connected, starts the class from its teach settings
    /// page, gets the classroom and becomes the presenter; its page messages move the zone page the presenter manager
    /// tracks (lesson 15, question 18; a monitor page is no zone page), its lock-all button locks the students; a
    /// constructed-response session it starts on a gallery picture, then on the BlankScreen and Graph templates, reaches two
    /// joined tablets, their drawings come back (the device is told), and the shared display composes both, black strokes
    /// on the left and right halves over the white background; its ExamView tab, with the
    /// ExamView reader holding a file, shows the reader's window through the rich UI window manager; a second teacher
    /// device is told a teacher is already connected.
    /// </summary>
    public class PresenterTests
    {
        [Fact]
        public void PresenterDeviceConnectsToTheStartedProgramAndDrivesItsPresenters()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "PresenterDevice");

            Assert.Equal(new[] { "presenter.connected=True", "presenter.classroom=Anonymous Class", "presenter.presenter=True", "presenter.page=15", "presenter.locks=True,True,True,True", "presenter.page=18",
                "presenter.session=True", "presenter.drawn=True", "presenter.shared=FF000000 FF000000 FFFFFFFF", "presenter.session=True", "presenter.drawn=True", "presenter.shared=FF000000 FF000000 FFFFFFFF",
                "presenter.session=True", "presenter.drawn=True", "presenter.shared=FF000000 FF000000 FFFFFFFF", "presenter.reader=True", "presenter.second=True False" },
                System.Array.FindAll(lines, l => l.StartsWith("presenter.")));
        }

        /// <summary>
        /// Scenario PresenterPages: the device's select-class, teach-settings, favourites, notes, lesson and end-class pages,
        /// and what the device receives on them. The test makes the ExamView file and plays the desktop's opener, an
        /// xdg-open first on the program's PATH that records its argument.
        /// </summary>
        [Fact]
        public void PresenterDevicePagesSelectTheClassOpenFavouritesPostANoteAndEndTheClass()
        {
            string folder = StartTests.NewHome();
            string opener = System.IO.Path.Combine(folder, "xdg-open");
            System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "unit4.bnk"), "ExamView bank");
            System.IO.File.WriteAllText(opener, "#!/bin/sh\nprintf '%s' \"$1\" > '" + folder + "/opened'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + opener).WaitForExit();
            string path = System.Environment.GetEnvironmentVariable("PATH");
            System.Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            string[] lines;
            try
            {
                lines = StartTests.Run(StartTests.NewHome(), "PresenterPages:" + folder);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("PATH", path);
            }

            Assert.Equal(new[] { "pages.classes=Biology,Physics ids=True", "pages.class=True Biology 09:00 Period 2", "pages.language=enUS", "pages.course=Biology",
                "pages.favorites=1/2 garviNo \"CS\" Web,Software Tutorial,Example Flashcards", "pages.favorites=2/2 unit4.bnk",
                "pages.favorites=0/2 garviNo \"CS\" Web,Software Tutorial,Example Flashcards,unit4.bnk", "pages.opened=http://www.vendor.example/",
                "pages.reader=unit4.bnk", "pages.note=True 255,204,242,204", "pages.lesson=curtain=False", "pages.lesson=curtain=True",
                "pages.ended=EndClass", "pages.second=StartClass" }, System.Array.FindAll(lines, l => l.StartsWith("pages.")));
            Assert.DoesNotContain(lines, l => l.Contains(" ERROR "));
        }
    }
}
