using System;

using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.PluginFramework
{
    /// <summary>
    /// All plugins need to implement this interface.
    /// </summary>
    public interface IPlugin
    {
		//
		// Properties
		//

		/// <summary>
		/// Manifest describes the plugin, including its logos, to the UI.
		/// </summary>
		PluginManifest Manifest {
			// Its logos must be non-null, because they are saved during loading.
			get;
		}

		/// <summary>
		/// Id is a unique and persistent identifier that lets this code
		/// identify a particular plugin so that it can access persisted data and
		/// reinitialized the application data for that plugin.
		/// </summary>
		Guid Id {
			// Must stay the same across runs, because settings and logo file names are built from
			// it.
			get;
		}

		/// <summary>
		/// UserSettings provides a protocol for reading and writing
		/// user validated settings in a consistent format so that the
		/// plugin framework can handle all serialization and deserialization
		/// routines.
		/// </summary>
		PluginUserSettings UserSettings {
			// Replaced by the framework when saved settings are read at load time.
			get; set;
		}

		/// <summary>
		/// Save any options in the context of importing a course roster.
		/// </summary>
		PluginImportRosterOptions ImportRosterOptions {
			// May be null. The options handler then reports a failure instead of using it.
			get; set;
		}

		/// <summary>
		/// Save any options in the context of importing a test.
		/// </summary>
		PluginImportTestOptions ImportTestOptions {
			get; set;
		}

		/// <summary>
		/// Called in order to valid the UserSettings state, presumably because
		/// user selectons have been made in the context of exercising those
		/// settings, and correctness of those selections is being verified.
		/// </summary>
		void ValidateSettings();

		/// <summary>
		/// Display a textual status from the plugin to the user.
		/// </summary>
		void ShowStatus(string status);

		/// <summary>
		/// Synchronize the course roster with the partner.
		/// </summary>
		void SyncRoster(ICourse course);

		/// <summary>
		///  Get the identifier of the current self-paced test
		/// </summary>
		string GetSelectedTestIdentifier();

		/// <summary>
		/// Import the selected test into the session database,
		/// resulting in the generation of an answer key file as well as a
		/// roster data file.
		/// </summary>
		void ImportSelectedTest(IAnswerKey answerKeyTest);

		/// <summary>
		/// Export the test through messages sent to UI.
		/// </summary>
		void ExportTest(ITeachingSession test);

		/// <summary>
		/// An array of capabilities supported by the plugin.
		/// </summary>
		PluginCapability[] Capabilities {
			// Checked with Contains, for example for SyncRoster before a roster sync.
			get;
		}

		/// <summary>
		/// Called for each OneOfMany and ManyOfMany field after an options Get, so the plugin can
		/// fill in the choices.
		/// </summary>
		void HandleFieldChoicesChanged(string fieldName,
			PluginOptionsContext context, PluginOptions optionsContainer,
				UIType uiType);
	}
}
