using System;
using System.Collections.Generic;

using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework
{
	/// <summary>
	/// This is meant for sending plugin settings between C# assemblies, not to
	/// be used directly with the javascript UI. This is indirectly used by the javascript
	/// UI through a different set of messages that have stringified versions of everything
	/// so they can be encoded in JSON easier.
	/// </summary>
	public class PluginSettingsMessage : Message
	{
		//
		// Predefined constants
		//
		public enum PluginSettingsAction {
			/// <summary>
			/// Get asks for the current values, and Set applies the values from the UI. The manager
			/// also uses Set to push values out to the UI.
			/// </summary>
			Get,
			Set,
			/// <summary>
			/// Result is not handled by the plugin manager. It logs a message with this action as
			/// unsupported.
			/// </summary>
			Result,
		}

		//
		// Constructors
		//
		public PluginSettingsMessage() : base() {
			// Starts with an empty list, so callers can add fields without a null check.
			Fields = new List<PluginDataField>();
		}

		//
		// Properties
		//

		/// <summary>
		/// Plugin ID determines which plugin whose settings are being
		/// requested or applied.
		/// </summary>
		public Guid PluginId {
			get; set;
		}
		/// <summary>
		/// List of field specifications where type can be used
		/// to decide what UI field to generate for the respective
		/// label. When supplying data to change in the fields,
		/// Value can be initialized to data of the appropriate type.
		/// </summary>
		public List<PluginDataField> Fields {
			get; set;
		}
		/// <summary>
		/// When sending this message to a plugin through the systemwide MessageRouter,
		/// the action will be either Get (for requesting settings from the plugin)
		/// or Set (for applying the state of the settings in UI to the plugin
		/// instance).
		/// </summary>
		public PluginSettingsAction Action {
			get; set;
		}
		/// <summary>
		/// True if plugin is currently active.
		/// </summary>
		public bool IsActive {
			get; set;
		}
		/// <summary>
		/// Result message from testing plugin for validity.
		/// </summary>
		public string Results {
			get; set;
		}
	}
}
