/*
 * Shows modal GTK file chooser dialogs parented to the host's GUI anchor window and passes the
 * outcome to a callback. BrowseForFolder reports through a response object that carries the path
 * and a cancelled flag. BrowseForFile passes only a string, which is empty when the dialog is
 * dismissed. Both block in Run until the user answers, take the dialog title from the resolved
 * ResourceManager, and destroy the dialog once Run returns.
 */
using Gtk;
using garviNo.Cornerstone.Configuration;
using System.Collections.Generic;
using System;

namespace garviNo.FlowUtils.Services
{
	public class LinuxFileUtils : IFileUtils
	{
		public LinuxFileUtils ()
		{
		}

		/// <summary>
		/// Any response other than Ok, including closing the window, yields a null path with
		/// ClosedOrCancelled set.
		/// </summary>
		public void BrowseForFolder(BrowseForFileConfig dialogConfig, System.Action<BrowseForFileResponseObj> callback)
		{
			var resMgr = ApplicationContainer.Instance.ResolveConcrete<System.Resources.ResourceManager>();
			Window parentWindow = (Gtk.Window)ApplicationContainer.
				Instance.ResolveConcrete<IPlatformHost>().
				PlatformGUIAnchor;

			// The title given here is replaced by the localized string assigned just below.
			FileChooserDialog fc = new FileChooserDialog("title",
				                 parentWindow,
				                 FileChooserAction.SelectFolder);

			fc.Title = resMgr.GetString("native_dialog_select_folder");
			fc.Modal = true;
			fc.TransientFor = parentWindow;

			fc.AddButton(Gtk.Stock.Cancel, ResponseType.Cancel);
			fc.AddButton(Gtk.Stock.Open, ResponseType.Ok);

			BrowseForFileResponseObj response = new BrowseForFileResponseObj();

			if (fc.Run() == (int)ResponseType.Ok) {
				response.FilePath = fc.Filename;
				response.ClosedOrCancelled = false;
			} else {
				response.FilePath = null;
				response.ClosedOrCancelled = true;
			}

			// Destroying before the callback means the dialog is already gone when the caller acts
			// on the response.
			fc.Destroy();

			callback (response);


		}

		/// <summary>
		/// Builds one GTK filter per entry of the config's filter list, then switches the dialog to
		/// Save or Open mode. In Save mode the callback gets the chosen path with the first filter
		/// type appended as an extension. When the dialog is cancelled it gets an empty string.
		/// </summary>
		public void BrowseForFile(BrowseForFileConfig dialogConfig, Action<string> callback)
		{
			var resMgr = ApplicationContainer.Instance.ResolveConcrete<System.Resources.ResourceManager>();

			Window parentWindow = (Gtk.Window)ApplicationContainer.
			                                        Instance.ResolveConcrete<IPlatformHost>().
			                                        PlatformGUIAnchor;

			FileChooserDialog fc = new FileChooserDialog("title",
                   parentWindow,
				                  FileChooserAction.Open);


			fc.Title = dialogConfig.IsSave ? resMgr.GetString("content_editor_button_save") : resMgr.GetString("sr_save_results_message_title");
			fc.Modal = true;

			FileFilter Filter = null;


			// The first entry also supplies the save suffix, so Save mode relies on the list
			// holding at least one entry.
			List<FlowDomain.FlowFileFilterType.FlowFileFilterTypes> filteredTypes = dialogConfig.FilterType.filterTypes;

			foreach (FlowDomain.FlowFileFilterType.FlowFileFilterTypes filterType in filteredTypes)
			{
				Filter = new FileFilter();
				// An allImages or allRoster entry becomes a grouped filter whose patterns come
				// from every entry after index 0. For a list of allImages followed by types A and
				// B, this gives one filter matching *.A and *.B, plus separate A and B filters
				// from the default branch.
				switch (filterType) {
				case FlowDomain.FlowFileFilterType.FlowFileFilterTypes.allImages:
						Filter.Name = resMgr.GetString("all_images_filter");
						for (int j = 1; j < filteredTypes.Count; j++)
						Filter.AddPattern("*." + filteredTypes [j].ToString());
					break;
				case FlowDomain.FlowFileFilterType.FlowFileFilterTypes.allRoster:
					Filter.Name = resMgr.GetString("roster_archives_file_filter");
					for (int j = 1; j < filteredTypes.Count; j++)
						Filter.AddPattern("*." + filteredTypes [j].ToString());
					break;
				default:
					Filter.Name = filterType.ToString();
					Filter.AddPattern ("*." + filterType.ToString ());
						break;
				}

				fc.AddFilter(Filter);
			}
			string suffix = String.Empty;
			
			BrowseForFileResponseObj response = new BrowseForFileResponseObj();
			
			fc.AddButton(Gtk.Stock.Cancel, ResponseType.Cancel);
			
			// Action is set after construction, so one dialog serves both modes; in Save mode the
			// suffix is the enum name of the first filter entry.
			if (dialogConfig.IsSave) {
				fc.Action = FileChooserAction.Save;
				fc.AddButton(Gtk.Stock.Save, ResponseType.Ok);
				suffix = dialogConfig.FilterType.filterTypes[0].ToString();
				response.IsSaved = true;
			} else {
				fc.Action = FileChooserAction.Open;
				fc.AddButton(Gtk.Stock.Open, ResponseType.Ok);							
			} 			
			
			if (fc.Run() == (int)ResponseType.Ok) {
				response.FilePath = fc.Filename;
				if(dialogConfig.IsSave && !response.FilePath.EndsWith("." + suffix)){
					// The extension is added only when the chosen name does not already end with
					// it, so a.png stays a.png.
					response.FilePath = response.FilePath + "." + suffix;
				}
				response.ClosedOrCancelled = false;
				// Only the path reaches the caller; the response object's flags stay inside this
				// method.
				callback(response.FilePath);
			} else {
				response.FilePath = null;
				response.ClosedOrCancelled = true;
				// Cancellation is signalled by an empty string rather than null.
				callback(string.Empty);
			}
			
			fc.Destroy ();

		}
	}
}
