using System;
using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework {
	/// <summary>
	/// Sent out to notify EMS whether the user has selected the expected items in a from a set of many-to-many related items
	/// </summary>
	public class PluginManyOfManyChangedResultMessage : Message {
		/// <summary>
		/// Initializes a new instance of the <see cref="PluginManyOfManyChangedResultMessage"/> class.
		/// </summary>
		public PluginManyOfManyChangedResultMessage() { }

		/// <summary>
		/// Gets or sets the context.
		/// </summary>
		/// <value>The context.</value>
		public PluginOptionsContext Context { get; set; }

		/// <summary>
		/// Gets or sets the plugin id.
		/// </summary>
		/// <value>The plugin id.</value>
		public Guid PluginId { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is ready.
		/// </summary>
		/// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
		public bool IsReady { get; set; }
	}
}
