using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The started Desktop's annotation manager on its overlay window (tests/DesktopStart, scenario Annotate): a pen
    /// stroke of a presenter device connected to the program is drawn by the drawing thread in the pen's colour, and
    /// the device's undo takes it away.
    /// </summary>
    public class AnnotationTests
    {
        [Fact]
        public void PenStrokeAppearsInTheBitmapAndUndoRemovesIt()
        {
            string[] lines = StartTests.Run(StartTests.NewHome(), "Annotate");

            // The pen's own colour, blue-grey (112, 146, 190), opaque.
            Assert.Contains("annotation.drawn=255,112,146,190", lines);
            Assert.Contains("annotation.undone=0,0,0,0", lines);
        }
    }
}
