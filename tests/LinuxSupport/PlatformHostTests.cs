using System.Text;
using garviNo.Cornerstone.Configuration;
using garviNo.Desktop;
using garviNo.LinuxSupport;
using Xunit;

namespace Tests.LinuxSupport
{
    /// <summary>The Linux host's clipboard, read back through GTK (the display of xvfb-run).</summary>
    public class PlatformHostTests
    {
        [Fact]
        public void CopiedTextAndFilePathKeepTheirNonAsciiCharacters()
        {
            Gtk.Application.Init();
            ApplicationContainer.Instance.RegisterInstanceAsSingleton<IVideoFeed>(new VideoFeed());
            ClipboardDataObject data = new ClipboardDataObject();
            data.addData(ClipboardDataObject.Formats.STRING, "Größe é");
            data.addData(ClipboardDataObject.Formats.FILE, "/tmp/Größe.png");
            new LinuxPlatformHost().setClipboardData(data);

            Gtk.Clipboard clipboard = Gtk.Clipboard.Get(Gdk.Atom.Intern("CLIPBOARD", false));
            Assert.Equal("Größe é", clipboard.WaitForText());
            Assert.Equal("Größe é", clipboard.WaitForContents(Gdk.Atom.Intern("STRING", false)).Text);
            Assert.Equal("copy\nfile:///tmp/Größe.png", Encoding.UTF8.GetString(clipboard.WaitForContents(Gdk.Atom.Intern("text/uri-list", false)).Data));
        }
    }
}
