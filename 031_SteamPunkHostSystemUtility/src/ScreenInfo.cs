/*
 * Serializable description of one display. Height and Width are computed from Bounds on each read,
 * so they throw NullReferenceException until Bounds is assigned; the empty constructor leaves
 * Bounds null.
 */
using System;

namespace SteamPunk.HostSystemUtility
{
    [Serializable]
    public class ScreenInfo : IScreenInfo
    {
        public ScreenInfo()
        {
        }

        public int ScreenId { get; set; }

        public int BitsPerPixel { get; set; }

        public ScreenRectangle Bounds { get; set; }

        public string DeviceName { get; set; }

        public bool IsPrimaryScreen { get; set; }

        public ScreenRectangle WorkingArea { get; set; }

        public int Height { get { return this.Bounds.Bottom - this.Bounds.Top; } }

        public int Width { get { return this.Bounds.Right - this.Bounds.Left; } }
    }
}
