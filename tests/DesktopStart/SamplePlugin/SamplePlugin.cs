using System;
using System.Drawing;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.PluginFramework;

namespace SamplePlugin
{
    /// <summary>A plugin with a fixed id, logos and settings, for the Desktop plugin test.</summary>
    public class SamplePlugin : Plugin
    {
        public class Settings : PluginUserSettings
        {
        }

        private readonly PluginManifest manifest = new PluginManifest { Name = "Sample", LargeLogo = new Bitmap(8, 8), SmallLogo = new Bitmap(4, 4) };

        public override PluginManifest Manifest { get { return manifest; } }
        public override Guid Id { get { return new Guid("5a3f0c1e-8d2b-4c6a-9e7f-1b2c3d4e5f60"); } }
        public override PluginUserSettings UserSettings { get; set; } = new Settings { IsActive = true };
        public override PluginImportRosterOptions ImportRosterOptions { get; set; }
        public override PluginImportTestOptions ImportTestOptions { get; set; }
        public override PluginCapability[] Capabilities { get { return new PluginCapability[0]; } }
        public override void ValidateSettings() { }
        public override void SyncRoster(ICourse course) { }
    }
}
