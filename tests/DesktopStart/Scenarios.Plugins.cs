using System;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.PluginFramework;
using SteamPunkMessaging;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        private static readonly Guid SamplePluginId = new Guid("5a3f0c1e-8d2b-4c6a-9e7f-1b2c3d4e5f60");

        /// <summary>Plugin — the sample plugin as loaded at the start, with its settings.</summary>
        public static void Plugin(string argument)
        {
            IPlugin plugin = ApplicationContainer.Instance.ResolveConcrete<IPluginManager>().GetPlugin(SamplePluginId);
            Program.Print("plugin", plugin == null ? "none" : plugin.Manifest.Name + " active=" + plugin.UserSettings.IsActive);
        }

        /// <summary>PluginActive:False — the page switches the sample plugin on or off through the router.</summary>
        public static void PluginActive(string active)
        {
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new PluginActiveMessage { PluginId = SamplePluginId, IsActive = bool.Parse(active) });
        }
    }
}
