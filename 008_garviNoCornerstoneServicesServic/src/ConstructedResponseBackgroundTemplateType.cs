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
        // Names the Desktop code uses: the same templates under other names, then a slide as background.
        Blank = BlankScreen,
        BlankWhite = BlankScreen,
        Complete = Handwriting,
        Screenshot = DesktopScreenShot,
        Image = Gallery,
        Venn = VennDiagram,
        XyCoordinate = XYCoordinates,
        Slide = 9
    }

}
