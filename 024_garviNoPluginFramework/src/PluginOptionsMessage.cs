using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework {
	/// <summary>
	/// Sent out when user tries to import a roster via the manual plugin step process
	/// </summary>
	public class PluginOptionsMessage : Message {
		/// <summary>
		/// Initializes a new instance of the <see cref="PluginOptionsMessage"/> class.
		/// </summary>
		public PluginOptionsMessage() {
			// Fields starts empty so the responding side can add to it directly.
			Fields = new List<PluginDataField>();
		}

		/// <summary>
		/// Actions that can be done to this message
		/// </summary>
		public enum PluginOptionsAction {
			/// <summary>
			/// Used to initiate retrieval of a plugins roster import settings
			/// </summary>
			Get,

			/// <summary>
			/// Used to set existing user settings for a plugins roster
			/// </summary>
			Set,

			/// <summary>
			/// Used by the plugin to send the response back
			/// </summary>
			Result
		}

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
		/// Gets or sets the fields.
		/// </summary>
		/// <value>The fields.</value>
		public List<PluginDataField> Fields { get; set; }
		/// <summary>
		/// Gets or sets the action.
		/// </summary>
		/// <value>The action.</value>
		public PluginOptionsAction Action { get; set; }
	}
}
