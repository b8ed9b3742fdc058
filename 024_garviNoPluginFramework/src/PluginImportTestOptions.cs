namespace garviNo.PluginFramework {
    /// <summary>
    /// Options shown when importing a test; adds nothing to PluginOptions beyond the type.
    /// </summary>
    public abstract class PluginImportTestOptions : PluginOptions {
        /// <summary>
        /// Initializes a new instance of the <see cref="PluginImportTestOptions"/> class.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        public PluginImportTestOptions(IPlugin plugin) : base(plugin) { }
    }
}
