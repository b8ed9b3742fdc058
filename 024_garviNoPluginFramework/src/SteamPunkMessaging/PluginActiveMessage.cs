using System;
using garviNo.Cornerstone.Messaging;

namespace SteamPunkMessaging {
    /// <summary>
    /// Sent out to notify whether the plugin is active or not after the UI is first loaded.
    /// </summary>
    public class PluginActiveMessage : Message {
		 /// <summary>
		 /// Initializes a new instance of the <see cref="PluginActiveMessage"/> class.
		 /// </summary>
		 public PluginActiveMessage() { }

        /// <summary>
        /// Gets or sets the id of the plugin whose user settings fields we are interested in
        /// </summary>
        /// <value>The plugin id.</value>
        public Guid PluginId { get; set; }

		  /// <summary>
		  /// Gets or sets a value indicating whether this instance is active.
		  /// </summary>
		  /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
		  public bool IsActive { get; set; }
    }
}
