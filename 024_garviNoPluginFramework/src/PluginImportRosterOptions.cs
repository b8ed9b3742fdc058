namespace garviNo.PluginFramework {
	/// <summary>
	/// Options shown for roster import; adds nothing to PluginOptions beyond the type.
	/// </summary>
	public abstract class PluginImportRosterOptions : PluginOptions {
		/// <summary>
		/// Initializes a new instance of the <see cref="PluginImportRosterOptions"/> class.
		/// </summary>
		/// <param name="plugin">The plugin.</param>
		public PluginImportRosterOptions( IPlugin plugin ): base(plugin) { }
	}
}
