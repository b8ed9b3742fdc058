/*
 * Holds settable values for a display's id, bits per pixel, bounds, working area, device name and
 * primary flag; Height and Width can only be read.
 */
namespace SteamPunk.HostSystemUtility
{
    /// <summary>
    /// Describes one display.
    /// </summary>
    public interface IScreenInfo
    {
        int ScreenId { get; set; }

        int BitsPerPixel { get; set; }

        ScreenRectangle Bounds { get; set; }

        string DeviceName { get; set; }

        bool IsPrimaryScreen { get; set; }

        ScreenRectangle WorkingArea { get; set; }

        int Height { get; }

        int Width { get; }
    }
}
