namespace garviNo.Cornerstone.Services.ServiceModel {
    /// <summary>
    /// The values are set explicitly, so a stored or sent number keeps its meaning if the members
    /// are reordered. New members need new numbers.
    /// </summary>
    public enum ConstructedResponseBackgroundTemplateType {
        BlankScreen = 0,
        DesktopScreenShot = 1,
        Gallery = 2,
        XYCoordinates = 3,
        Graph = 4,
        VennDiagram = 5,
        Lined = 6,
        Handwriting = 7,
        CameraCapture = 8,
        None = BlankScreen,
        // Used by the Desktop code; no member above means the same.
        Slide = 9
    }

}
