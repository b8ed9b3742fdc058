/*
 * Display rectangle held as four edge coordinates; ScreenInfo derives width and height from them.
 */
using System;

namespace SteamPunk.HostSystemUtility
{
    [Serializable]
    public class ScreenRectangle
    {
        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
    }
}
