using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework {
	/// <summary>
	/// Sent out when user tries to import a roster via the manual plugin step process
	/// </summary>
	public class PluginOptionsResultMessage : Message {
		/// <summary>
		/// Initializes a new instance of the <see cref="PluginOptionsResultMessage"/> class.
		/// </summary>
		public PluginOptionsResultMessage() {
			// The lists start empty. Each index in ValidationErrorFieldIndices is expected to line
			// up with the message at the same position in ValidationErrorMessages.
			ValidationErrorFieldIndices = new List<int>();
			ValidationErrorMessages = new List<string>();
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
		/// Gets or sets the overall status.
		/// </summary>
		/// <value>The overall status.</value>
		public String OverallStatus { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether this instance is ready.
		/// </summary>
		/// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
		public Boolean IsReady { get; set; }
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
		/// <summary>
		/// Gets or sets the failure message.
		/// </summary>
		/// <value>The failure message.</value>
		public String FailureMessage { get; set; }
	}
}
