/*
 * Initialises GTK, moves the pointer to an absolute point and then by a relative step, and reads
 * the position back from the default GDK display after each move.
 */
using garviNo.LinuxSupport;
using Xunit;

namespace Tests.LinuxSupport
{
    /// <summary>The Linux input automation moves the X pointer (the display of xvfb-run).</summary>
    public class InputAutomationTests
    {
        [Fact]
        public void PointerGoesWhereItIsSentAndMovesByRelativeSteps()
        {
            Gtk.Application.Init();
            LinuxInputAutomationManager manager = new LinuxInputAutomationManager();
            int x, y;

            manager.MoveSystemCursor(123, 45, false, false);
            Gdk.Display.Default.GetPointer(out x, out y);
            Assert.Equal(123, x);
            Assert.Equal(45, y);

            // From (123, 45), a step of +10.4 and -5 must land on (133, 40), so the fraction is
            // not kept.
            manager.MoveSystemCursorRelative(10.4f, -5f, false, false);
            Gdk.Display.Default.GetPointer(out x, out y);
            Assert.Equal(133, x);
            Assert.Equal(40, y);
        }
    }
}
