/*
 * Describes one step of annotation input: the tool, width, colour and shape in use, the pointer
 * position and buttons, its place in sequence, the device and the user name.
 */
namespace garviNo.Cornerstone.Utility
{
    public interface IAnnotationMetaCommand
    {
        short AnnotationToolId { get; set; }
        short Width { get; set; }
        short Color { get; set; }
        short Shape { get; set; }
        int PosX { get; set; }
        int PosY { get; set; }
        int Order { get; set; }
        bool IsLeftButtonDown { get; set; }
        bool IsRightButtonDown { get; set; }
        uint DeviceId { get; set; }
        string MultiUserName { get; set; }

        /// <summary>
        /// CloneTo fills an existing target rather than returning a new instance.
        /// </summary>
        void CloneTo(IAnnotationMetaCommand target);
    }
}
