using System;
using System.IO;

namespace garviNo.Cornerstone.Configuration
{
	/// <summary>
	/// Defines interface to a platform-specific class for finding
	/// various needed paths and filenames.  Most platforms will have
	/// (and need) an implementation of this interface.
	/// </summary>
	public interface IPlatformPathManager
	{
		void InitializePaths();

        string BinariesPath { get; }

		string ResourcesPath { get; }
		
		string DefaultDataPath { get; }

		/// <summary>
		/// Names the temporary content file used for ExamView data on this platform.
		/// </summary>
		string ExamViewTempContentFilename { get; }

		string GetDataFilename(string filename);

		string GetResourceFilename(string filename);

		/// <summary>
		/// Builds a per-id file name in the given data subdirectory, with the given extension.
		/// </summary>
		string GetUniqueDataFilename(string dataSubdirectory, Guid id, string extension);

		string GetDataPath(string dataSubdirectory);

		/// <summary>
		/// Open a File-Open dialog window for the user to pick a file to add
		/// into the application.
		/// </summary>
		/// <param name="title"></param>
		/// <param name="filterType"></param>
		/// <param name="fileSelectedAction">will be called with filename selected by user</param>
		void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction);

		/// <summary>
		/// This overload also takes an action to run when the dialog is closed or cancelled without
		/// a file.
		/// </summary>
		void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction, Action closeOrCancelAction);

		string GetMetaCommandsFilename(Guid metaCommandsId);

		/// <summary>
		/// deleteRootDirectory chooses whether the directory itself is removed or only what it
		/// contains.
		/// </summary>
		void RecurseDeleteFiles(string directory, bool deleteRootDirectory);
	}

	public enum BrowseForFileFilterType
	{
		ExamView,
		Favorites,
		AnswerKeyTests,
		StudentImport,
		ExportCsv
	}
}
