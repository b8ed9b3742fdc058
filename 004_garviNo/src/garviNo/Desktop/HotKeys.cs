namespace garviNo.Desktop
{
    /// <summary>
    /// Ids of the global hot keys the platform host reports to the input handler.
    /// </summary>
    public enum HotKeys
    {
        Quit
    }
}
