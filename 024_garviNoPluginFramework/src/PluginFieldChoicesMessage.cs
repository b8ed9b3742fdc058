using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework {
	/// <summary>
	/// Sent out by the plugin telling our code what options are available for a certain field
	/// </summary>
	public class PluginFieldChoicesMessage : Message {
        /// <summary>
        /// Initializes a new instance of the <see cref="PluginFieldChoicesMessage"/> class.
        /// </summary>
        public PluginFieldChoicesMessage() {
            // Keys and Choices start empty and stay index-aligned: Keys[i] pairs with Choices[i].
            Keys = new List<string>();
            Choices = new List<string>();

            // Defaults to a one-of-many field unless the sender sets otherwise.
            UIType = UIType.OneOfMany;
        }

		/// <summary>
		/// Gets or sets the type of the UI.
		/// </summary>
		/// <value>The type of the UI.</value>
		public UIType UIType { get; set; }

		/// <summary>
		/// Gets or sets the plugin id.
		/// </summary>
		/// <value>The plugin id.</value>
		public Guid PluginId { get; set; }

		/// <summary>
		/// Gets or sets the name of the property.
		/// </summary>
		/// <value>The name of the property.</value>
		public String PropertyName { get; set; }

		/// <summary>
		/// Gets or sets the keys.
		/// </summary>
		/// <value>The keys.</value>
		public List<String> Keys { get; set; }

		/// <summary>
		/// Gets or sets the choices.
		/// </summary>
		/// <value>The choices.</value>
		public List<String> Choices { get; set; }

		/// <summary>
		/// Gets or sets the context.
		/// </summary>
		/// <value>The context.</value>
		public PluginOptionsContext Context { get; set; }

		/// <summary>
		/// Gets or sets the selection.
		/// </summary>
		/// <value>The selection.</value>
		public String Selection { get; set; }
	}
}
