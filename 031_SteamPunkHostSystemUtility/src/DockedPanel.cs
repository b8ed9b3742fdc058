/*
 * Serializable description of one docked panel or taskbar: its screen edge, size, edge coordinates
 * and its stay-on-top and auto-hide flags, as filled in by DockedPanelManager.
 */
using System;

namespace SteamPunk.HostSystemUtility
{
    [Serializable]
    public class DockedPanel : IDockedPanel
    {
        /// <summary>
        /// The defaults describe an empty panel at an unknown edge that stays on top. Panels
        /// detected on Linux keep the AlwaysOnTop and AutoHide defaults, because only position and
        /// geometry are set there.
        /// </summary>
        public DockedPanel()
        {
            Height = 0;
            Position = ScreenEdge.Unknown;
            AlwaysOnTop = true;
            AutoHide = false;
            Height = 0;
            Width = 0;
            Left = 0;
            Right = 0;
            Top = 0;
            Bottom = 0;
        }

        public ScreenEdge Position { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public bool AlwaysOnTop { get; set; }

        public bool AutoHide { get; set; }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
    }
}
