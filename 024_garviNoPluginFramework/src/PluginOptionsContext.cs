/*
 * Chooses the options object a message targets: settings, roster import, test import.
 */
namespace garviNo.PluginFramework
{
    public enum PluginOptionsContext
    {
        Settings,
        ImportRoster,
        ImportTest,
    }
}
