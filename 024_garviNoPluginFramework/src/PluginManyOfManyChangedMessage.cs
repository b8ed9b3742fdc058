using System;
using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework {
	/// <summary>
	/// Sent out when the user changes the selection of an item in a many-of-many field
	/// </summary>
	public class PluginManyOfManyChangedMessage : Message {
		/// <summary>
		/// Initializes a new instance of the <see cref="PluginManyOfManyChangedMessage"/> class.
		/// </summary>
		public PluginManyOfManyChangedMessage() { }

		/// <summary>
		/// Gets or sets the context.
		/// </summary>
		/// <value>The context.</value>
		public PluginOptionsContext Context { get; set; }

		/// <summary>
		/// Gets or sets the name of the property.
		/// </summary>
		/// <value>The name of the property.</value>
		public String PropertyName { get; set; }

		/// <summary>
		/// Gets or sets the item key.
		/// </summary>
		/// <value>The item key.</value>
		public String ItemKey { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is selected.
		/// </summary>
		/// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
		public Boolean IsSelected { get; set; }

		/// <summary>
		/// Gets or sets the plugin id.
		/// </summary>
		/// <value>The plugin id.</value>
		public Guid PluginId { get; set; }
	}
}
