using System;
using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework {
	/// <summary>
	/// Sent by the plugin after it has finished trying to sync the roster with the remote provider
	/// </summary>
	public class PluginImportRosterResultMessage : Message {
		/// <summary>
		/// Initializes a new instance of the <see cref="PluginImportRosterResultMessage"/> class.
		/// </summary>
		public PluginImportRosterResultMessage() { }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="PluginImportRosterResultMessage"/> is success.
		/// </summary>
		/// <value><c>true</c> if success; otherwise, <c>false</c>.</value>
		public bool Success { get; set; }

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public String Text { get; set; }
	}
}
