using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework {
	/// <summary>
	/// The plugin sends this back to the front end after it is done validating settings
	/// </summary>
	public class PluginSettingsResultMessage : Message {
		/// <summary>
		/// Initializes a new instance of the <see cref="PluginSettingsResultMessage"/> class.
		/// </summary>
		public PluginSettingsResultMessage() {
			// The lists start empty; each index in ValidationErrorFieldIndices matches the message
			// at the same position in ValidationErrorMessages.
			ValidationErrorFieldIndices = new List<int>();
			ValidationErrorMessages = new List<string>();
		}

		/// <summary>
		/// Gets or sets the plugin id.
		/// </summary>
		/// <value>The plugin id.</value>
		public Guid PluginId { get; set; }
		/// <summary>
		/// Gets or sets the overall status.
		/// </summary>
		/// <value>The overall status.</value>
		public String OverallStatus { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether this instance is valid.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		public Boolean IsValid { get; set; }
		/// <summary>
		/// Gets or sets the validation error field indices.
		/// </summary>
		/// <value>The validation error field indices.</value>
		public List<Int32> ValidationErrorFieldIndices { get; set; }
		/// <summary>
		/// Gets or sets the validation error messages.
		/// </summary>
		/// <value>The validation error messages.</value>
		public List<String> ValidationErrorMessages { get; set; }
	}
}
