using System;

using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework
{
	/// <summary>
	/// Plugin operation state message to communicate UI actions to
	/// the plugins. Initially, it will be supporting one state at
	/// a time.
	/// </summary>
	public class PluginStateMessage : Message
	{
		/// <summary>
		/// The state of the plugin pages the user is working in.
		/// </summary>
		public enum PluginState {
			/// <summary>
			/// Begin and End states bracket each options page. ImportRoster and ImportTest mark the
			/// import itself.
			/// </summary>
			BeginEditSettings,
			BeginRosterImportOptions,
			EndRosterImportOptions,
			ImportRoster,
			BeginImportTestOptions,
			EndImportTestOptions,
			ImportTest,
		}

		//
		// Constructors
		//
		public PluginStateMessage() : base() {
		}

		//
		// Properties
		//

		/// <summary>
		/// PluginId is a unique and persistent identifier that lets this code
		/// identify a particular plugin so that it can access persisted data and
		/// reinitialized the application data for that plugin.
		/// </summary>
		public Guid PluginId {
			get; set;
		}

		/// <summary>
		/// State is one of PluginState that indicates what edit the user is concerned
		/// with at this moment. The plugin would appreciate PluginSettingsMessage being
		/// sent back out to the UI when this happens to ensure the UI is entirely
		/// consistent with the internal state of the plugin and the plugin will then
		/// know how to validate and reimport things.
		/// </summary>
		public PluginState State {
			get; set;
		}

		/// <summary>
		/// CourseId applies to importing to a specific course for syncing.
		/// </summary>
		public Guid CourseId {
			// Used for roster import into a specific course.
			get; set;
		}
	}
}
