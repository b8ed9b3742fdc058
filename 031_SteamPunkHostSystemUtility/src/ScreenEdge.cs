namespace SteamPunk.HostSystemUtility
{
    /// <summary>
    /// The screen edge a panel is docked to. Left to Bottom use the shell's ABE numbering, because
    /// DockedPanelManager casts the shell's edge value straight across; the names are the ones
    /// panel window titles start with.
    /// </summary>
    public enum ScreenEdge
    {
        Unknown = -1,
        Left = 0,
        Top = 1,
        Right = 2,
        Bottom = 3
    }
}
