namespace garviNo.PluginFramework
{
	/// <summary>
	/// Common interface for a plugin to dynamically determine if the UI supports an
	/// interface that allows it to pull in UI dialogs for instantiating a PluginUserAuthentication.
	/// </summary>
	public interface IPluginUserAuthentication
	{
		/// <summary>
		/// Set so the authentication UI can reach the plugin it serves.
		/// </summary>
		IPlugin Plugin {
			get; set;
		}
	}
}
