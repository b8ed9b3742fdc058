using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework
{
	/// <summary>
	/// Message to send back to the UI letting it know that the plugin is working on
	/// something, like doing network IO, and one line about what its currently
	/// doing. While waiting for this non-instant action to complete, the plugin
	/// might send several of these messages to make the UI seem as alive as
	/// possible while doing IO.
	/// </summary>
	public class PluginWorkingStatusMessage : Message
	{
		//
		// Constructors
		//
		public PluginWorkingStatusMessage()
			: base()
		{
		}

		//
		// Properties
		//
		public string Status { get; set; }
	}

	/// <summary>
	/// Text describes the unsupported question for the user.
	/// </summary>
	public class PluginUnsupportedQuestionInTestMessage : Message
	{
		//
		// Constructors
		//
		public PluginUnsupportedQuestionInTestMessage() : base() {
		}

		//
		// Properties
		//

		/* Text */
		public string Text {
			get; set;
		}
	}
}
