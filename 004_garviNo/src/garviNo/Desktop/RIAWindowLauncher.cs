using System;
using System.IO;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop.Messages;
using garviNo.Messaging;
using SteamPunkMessaging;

namespace garviNo.Desktop
{
    /// <summary>
    /// This class monitors for the existence of the admin.ei file to launch the garviNo Admin window,
    /// and for the tag.ei file to show the tagging widget.
    /// </summary>
    public class RIAWindowLauncher : IWindowLauncher
    {
        #region Constants

        /// <summary>
        /// The watcher filters on these exact names, so renaming either one changes which
        /// temp-folder file triggers the launch.
        /// </summary>
        private const string AdminFileName = "admin.ei";
        private const string TaggingWidgetFileName = "tag.ei";

        #endregion

        #region Fields

        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(RIAWindowLauncher));
        /// <summary>
        /// Both watchers are static, so every instance shares them, and calling InitWindowLaunchers
        /// twice adds a second Created handler that launches the window twice per file.
        /// </summary>
        private static readonly FileSystemWatcher adminWatcher = new FileSystemWatcher();
        private static readonly FileSystemWatcher taggingWidgetWatcher = new FileSystemWatcher();

        #endregion

        public RIAWindowLauncher()
        {
        }

        public void InitWindowLaunchers()
        {
            log.Debug("Initializing window launchers");
            InitAdminWatcher();
            InitTaggingWidgetWatcher();

            // Class management requests arrive through the message router rather than a trigger
            // file, and they open the same admin window as admin.ei does.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<LaunchAdminClassManagementMessage>(this.HandleLaunchAdminClassManagementMessage);

            log.Debug("Initializing window launchers - finished");
        }

        #region Initialization

        private void InitAdminWatcher()
        {
            // Both the watcher and the handlers build the path from Path.GetTempPath(), so the
            // folder being watched and the folder being cleaned must stay the same.
            adminWatcher.Path = Path.GetTempPath();
            adminWatcher.Filter = AdminFileName;
            // Only Created is handled, so overwriting an existing admin.ei does not launch the
            // window; the handler deletes the file so the next request creates it fresh.
            adminWatcher.Created += HandleAdminLaunch;
            adminWatcher.EnableRaisingEvents = true;
        }

        private void InitTaggingWidgetWatcher()
        {
            taggingWidgetWatcher.Path = Path.GetTempPath();
            taggingWidgetWatcher.Filter = TaggingWidgetFileName;
            taggingWidgetWatcher.Created += HandleTaggingWidgetLaunch;
            taggingWidgetWatcher.EnableRaisingEvents = true;
        }

        #endregion

        /// <summary>
        /// Event handler for the FileSystemWatcher's events
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void HandleAdminLaunch(object source, FileSystemEventArgs e)
        {
            // The path is rebuilt here rather than taken from e.FullPath; this works only because
            // the watcher filters on this exact name in this folder.
            string AdminFilePath = Path.Combine(Path.GetTempPath(), AdminFileName);

            log.Debug("Launching admin panel.");

            // The window is shown before the file is deleted, so a failed delete still leaves the
            // request honored; the file is simply left behind.
            ApplicationContainer.Instance.ResolveConcrete<RIAWindowManagerBase>().ShowWindow(RIAWindow.Admin);
            ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>().SendMessage(MessageTransceiver.AdminDestination, new ShowAdminWindowMessage());

            // Now that we've honored the request to open the admin.ei delete it so the window is not opened infinitely
            try
            {
                if (File.Exists(AdminFilePath))
                {
                    // Give the OS time to release the lock on the file before it's quickly deleted
                    System.Threading.Thread.Sleep(200);
                    File.Delete(AdminFilePath);
                }
            }
            catch (IOException ex)
            {
                log.Error("There was an IO error while launching the admin page.", ex);

                // This is a single immediate retry with no delay after the first attempt failed;
                // if it also fails, the exception from the first attempt is the one logged.
                try
                {
                    if (File.Exists(AdminFilePath))
                    {
                        File.Delete(AdminFilePath);
                        log.Debug("The second attempt to delete the file: " + AdminFilePath + " was successful.");
                    }
                }
                catch (Exception)
                {
                    log.Error("Another attempt to delete the file: " + AdminFilePath + " failed also.", ex);
                }

            }
            catch (Exception ex)
            {
                log.Error("There was an error while launching the admin page.", ex);
            }
        }

        /// <summary>
        /// Event Handler for the FileSystemWatcher's events
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void HandleTaggingWidgetLaunch(object source, FileSystemEventArgs e)
        {
            string TaggingWidgetFilePath = Path.Combine(Path.GetTempPath(), TaggingWidgetFileName);

            log.Debug("Launching tagging widget.");
            // Unlike the admin launch, this only sends a message, and IsVisible is always true, so
            // a trigger file can show the widget but never hide it.
            ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>().SendMessage(MessageTransceiver.MainDestination, new ToggleTaggingMessage { IsVisible = true });

            //Now that we've honored the request to open the tag.ei delete it so that the window is not opened infinitely.
            try
            {
                if (File.Exists(TaggingWidgetFilePath))
                {
                    // Give the OS time to release the lock on the file before it's quickly deleted
                    System.Threading.Thread.Sleep(200);
                    File.Delete(TaggingWidgetFilePath);
                }
            }
            catch (IOException ex)
            {
                log.Error("There was an IO error while launching the tagging widget.", ex);

                // This mirrors the admin retry: one immediate second delete, and if it fails, the
                // first exception is logged.
                try
                {
                    if (File.Exists(TaggingWidgetFilePath))
                    {
                        File.Delete(TaggingWidgetFilePath);
                        log.Debug("The second attempt to delete the file: " + TaggingWidgetFilePath + " was successful.");
                    }
                }
                catch (Exception)
                {
                    log.Error("Another attempt to delete the file: " + TaggingWidgetFilePath + " failed also.", ex);
                }
            }
            catch (Exception ex)
            {
                log.Error("There was an error while launching the tagging widget.", ex);
            }
        }


        /// <summary>
        /// Shows the garviNo Admin Window and sends the class management command to FLEX
        /// </summary>
        /// <param name="adminClassMsg"></param>
        public void HandleLaunchAdminClassManagementMessage(LaunchAdminClassManagementMessage adminClassMsg)
        {
            log.Debug("Handling message to launch admin class management");
            ApplicationContainer.Instance.ResolveConcrete<RIAWindowManagerBase>().ShowWindow(RIAWindow.Admin);
            ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>().SendMessage(MessageTransceiver.AdminDestination, new ShowAdminWindowMessage());
            // The order matters: the window is shown and told to display before the class
            // management command is forwarded to the admin destination.
            ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>().SendMessage(MessageTransceiver.AdminDestination, new LaunchAdminClassManagementMessage());
        }
    }
}
