using System;

namespace garviNo.PluginFramework
{
	/// <summary>
	/// The plugin manager instantiates, loads settings, and invokes
	/// actions on plugins.
	/// </summary>
	public interface IPluginManager
	{
		/// <summary>
		/// Scan installed application resource files for plugins, load
		/// and instantiate all plugins, load plugin settings for those
		/// plugins and override any current settings with the loaded
		/// versions.
		/// </summary>
		void LoadPlugins();

		/// <summary>
		/// Look up and find the plugin with a particular ID.
		/// </summary>
		IPlugin GetPlugin(Guid pluginId);
	}
}
