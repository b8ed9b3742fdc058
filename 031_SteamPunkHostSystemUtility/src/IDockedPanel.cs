namespace SteamPunk.HostSystemUtility
{
    /// <summary>
    /// A panel docked to one edge of the screen.
    /// </summary>
    public interface IDockedPanel
    {
        ScreenEdge Position { get; set; }

        int Height { get; set; }

        int Width { get; set; }

        bool AlwaysOnTop { get; set; }

        bool AutoHide { get; set; }

        int Left { get; set; }

        int Top { get; set; }

        int Right { get; set; }

        int Bottom { get; set; }
    }
}
