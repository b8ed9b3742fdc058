using System;
using System.IO;

namespace garviNo.Cornerstone.Configuration
{
	/// <summary>
	/// Common part of the platform path managers: the platform supplies the resources and default
	/// data folders and the file dialogs; file and folder names under them are built here.
	/// </summary>
	public abstract class PlatformPathManager : IPlatformPathManager
	{
		/// <summary>
		/// Command-line argument that moves the data folder, e.g. DataPath=/tmp/data.
		/// </summary>
		public const string CustomDataPathArgument = "DataPath=";

		public abstract string ResourcesPath { get; }

		public abstract string DefaultDataPath { get; }

		public abstract void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction);

		public abstract void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction, Action closeOrCancelAction);

		/// <summary>
		/// Builds the data folder (and so creates it) before anything reads or writes there.
		/// </summary>
		public virtual void InitializePaths()
		{
			GetDataPath(String.Empty);
		}

		public virtual string BinariesPath
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}

		public virtual string ExamViewTempContentFilename
		{
			get { return Path.Combine(GetDataPath("ExamViewTemp"), "content.html"); }
		}

		public virtual string GetDataFilename(string filename)
		{
			return Path.Combine(DefaultDataPath, filename);
		}

		public virtual string GetResourceFilename(string filename)
		{
			return Path.Combine(ResourcesPath, filename);
		}

		/// <summary>
		/// Named by the id without hyphens, as the student data model finds the screenshots.
		/// </summary>
		public virtual string GetUniqueDataFilename(string dataSubdirectory, Guid id, string extension)
		{
			return Path.Combine(GetDataPath(dataSubdirectory), id.ToString("N") + extension);
		}

		/// <summary>
		/// The subdirectory of the data folder, created when missing.
		/// </summary>
		public virtual string GetDataPath(string dataSubdirectory)
		{
			string path = String.IsNullOrEmpty(dataSubdirectory) ? DefaultDataPath : Path.Combine(DefaultDataPath, dataSubdirectory.Replace('\\', Path.DirectorySeparatorChar));
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}

		public virtual string GetMetaCommandsFilename(Guid metaCommandsId)
		{
			return GetUniqueDataFilename("MetaCommands", metaCommandsId, ".dat");
		}

		public virtual void RecurseDeleteFiles(string directory, bool deleteRootDirectory)
		{
			if (!Directory.Exists(directory))
			{
				return;
			}
			foreach (string file in Directory.GetFiles(directory))
			{
				File.Delete(file);
			}
			foreach (string subdirectory in Directory.GetDirectories(directory))
			{
				RecurseDeleteFiles(subdirectory, true);
			}
			if (deleteRootDirectory)
			{
				Directory.Delete(directory);
			}
		}

		/// <summary>
		/// The data folder given on the command line as DataPath=folder, or null when none is given.
		/// </summary>
		protected virtual string GetCustomDataPath()
		{
			foreach (string arg in Environment.GetCommandLineArgs())
			{
				if (arg.StartsWith(CustomDataPathArgument, StringComparison.OrdinalIgnoreCase) && arg.Length > CustomDataPathArgument.Length)
				{
					return Path.GetFullPath(arg.Substring(CustomDataPathArgument.Length));
				}
			}
			return null;
		}
	}
}
