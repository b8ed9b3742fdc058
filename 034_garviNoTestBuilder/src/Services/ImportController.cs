/*
 * Runs two kinds of file flows: loading a whole test from a .fll or PPT file, and importing a .fll
 * or PPT file into the event windows. Each action opens a file browser through IFileUtils. Its
 * callback starts an import through ImportFlowTestUtils or IImportPPTUtils, whose Ok or Ko
 * callback either hands the test on or posts loading, popup, window and error messages through the
 * shared static router. The load flow keeps the caller's callback and the chosen path in instance
 * fields. LoadTest or LoadTestAction must therefore run before their Ok callbacks fire, and a
 * second load on the same instance replaces both values.
 */
using System;
using FlowDomain;
using FlowDomainDTO.Services;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder.Messages;
using System.Resources;
using System.Reflection;

namespace garviNo.TestBuilder.Services
{
    /// <summary>
    /// Business logic for Import Test
    /// </summary>
    public class ImportController
    {
        /// <summary>
        /// Shared by all instances and created on first use of the type; it supplies the localized
        /// browse-window titles from the TestBuilderBase assembly.
        /// </summary>
        public static ResourceManager rm = new ResourceManager(@"garviNo.TestBuilder.Locale.lstrings", Assembly.Load("TestBuilderBase"));
        /// <summary>
        /// Resolved once when the type initializes, so IMessageRouter must already be registered in
        /// the container before ImportController is first touched.
        /// </summary>
        public static IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

        /// <summary>
        /// Loads from a known path without browsing and without showing a loading mask. If the path
        /// is not .fll and PPT import is disabled, neither importer runs and the callback is never
        /// invoked.
        /// </summary>
        public void LoadTest(Action<FlowTestDefinition, string> callback, string filePath)
        {
            finalCallback = callback;
            _filePath = filePath;
            // EndsWith here is case-sensitive, so "test.FLL" takes the PPT branch rather than the
            // flow importer.
            if (filePath.EndsWith(".fll"))
            {
                ImportFlowTestUtils.ImportFromFlowTest(filePath, this.LoadTest_LoadTestCallback_Ok, this.LoadTest_LoadTestCallback_Ko);
            }
            else if (TBGlobalConfig.ImportFromPPTAvailable)
            {
                // Passes false as the last argument, as the browse-driven load does; the
                // ImportFromPPTAction flow passes true.
                ApplicationContainer.Instance.ResolveConcrete<IImportPPTUtils>().ImportFromPPT(filePath, this.LoadFromPPT_LoadTestCallback_Ok, this.LoadFromPPT_LoadTestCallback_Ko, false);
            }
        }

        /// <summary>
        /// PPT filter types are offered only when PPT import is enabled, while .fll is always
        /// offered.
        /// </summary>
        public void LoadTestAction(Action<FlowTestDefinition, string> callback)
        {
            finalCallback = callback;

            // building type of file to look for
            FlowFileFilterType fileFilterType = new FlowFileFilterType();
            if (TBGlobalConfig.ImportFromPPTAvailable)
            {
                fileFilterType.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.pptFull);
                fileFilterType.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.ppt);
            }
            fileFilterType.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.fll);

            // send message to fileUtils to start the process
            string windowTitle = rm.GetString("main_loadfile_bff_window_title");

            // build browse for file config
            BrowseForFileConfig fileBrowseConfig = new BrowseForFileConfig(windowTitle, string.Empty, fileFilterType, false, string.Empty);

            // execute browse for file command
            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(fileBrowseConfig, this.LoadTest_BrowseFileCallback);
        }

        /// <summary>
        /// An empty or null response ends the load by hiding the popup. Otherwise the path is
        /// stored so the Ok callback can report it. Any choice not ending in ".fll" goes to the PPT
        /// importer without re-checking ImportFromPPTAvailable.
        /// </summary>
        public void LoadTest_BrowseFileCallback(string responseFile)
        {
            if (!string.IsNullOrEmpty(responseFile))
            {
                _filePath = responseFile;
                //send message to launch a loading animation
                messageRouter.HandleMessage(new ShowLoadingMaskMessage());

                if (_filePath.EndsWith(".fll"))
                {
                    ImportFlowTestUtils.ImportFromFlowTest(_filePath, this.LoadTest_LoadTestCallback_Ok, this.LoadTest_LoadTestCallback_Ko);
                }
                else
                {
                    ApplicationContainer.Instance.ResolveConcrete<IImportPPTUtils>().ImportFromPPT(_filePath, this.LoadFromPPT_LoadTestCallback_Ok, this.LoadFromPPT_LoadTestCallback_Ko, false);
                }
            }
            else
            {
                messageRouter.HandleMessage(new HidePopupMessage());
            }
        }

        /// <summary>
        /// Sends no UI messages itself, so hiding the loading mask is left to whatever
        /// finalCallback does.
        /// </summary>
        public void LoadTest_LoadTestCallback_Ok(FlowTestDefinition testDefinition)
        {
            finalCallback(testDefinition, _filePath);
        }

        /// <summary>
        /// Three known codes are shown as they are; any other code is shown as FileError. For
        /// example, UnauthorizedAccessException keeps its own message, while an unlisted code falls
        /// to the default case and becomes FileError.
        /// </summary>
        public void LoadTest_LoadTestCallback_Ko(FlowErrorCodes errorCode)
        {
            //send message to close popup
            messageRouter.HandleMessage(new HidePopupMessage());
            switch (errorCode)
            {
                case FlowErrorCodes.FILE_NOT_FOUND:
                    messageRouter.HandleMessage(new ShowGenericErrorMessage(FlowErrorCodes.FILE_NOT_FOUND));
                    break;
                case FlowErrorCodes.FileError:
                    messageRouter.HandleMessage(new ShowGenericErrorMessage(FlowErrorCodes.FileError));
                    break;
                case FlowErrorCodes.UnauthorizedAccessException:
                    messageRouter.HandleMessage(new ShowGenericErrorMessage(FlowErrorCodes.UnauthorizedAccessException));
                    break;
                default:
                    messageRouter.HandleMessage(new ShowGenericErrorMessage(FlowErrorCodes.FileError));
                    break;
            }
        }

        /// <summary>
        /// Tests loaded from PPT reach the caller with an empty path rather than the PPT file's
        /// path.
        /// </summary>
        public void LoadFromPPT_LoadTestCallback_Ok(FlowTestDefinition testDefinition)
        {
            finalCallback(testDefinition, String.Empty);
        }

        /// <summary>
        /// Unlike the .fll failure handler, this shows the error code unchanged.
        /// </summary>
        public void LoadFromPPT_LoadTestCallback_Ko(FlowErrorCodes errorCode)
        {
            //send message to close popup
            messageRouter.HandleMessage(new HidePopupMessage());
            //show message
            messageRouter.HandleMessage(new ShowGenericErrorMessage(errorCode));
        }

        // change test file code
        public void ImportFromFlowAction()
        {
            // building type of file to look for
            FlowFileFilterType fileFilterType = new FlowFileFilterType();
            // Only .fll files are offered, whatever the PPT setting.
            fileFilterType.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.fll);
            //send message to fileUtils to start the process
            string windowTitle = rm.GetString("main_import_fll_bff_window_title");
            // build browse for file config
            BrowseForFileConfig fileBrowseConfig = new BrowseForFileConfig(windowTitle, string.Empty, fileFilterType, false, string.Empty);

            // execute browse for file command
            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(fileBrowseConfig, this.ImportFromFlow_BrowseFileCallback);
        }

        /// <summary>
        /// Cancelling unlocks the main window instead of hiding a popup. This flow never touches
        /// _filePath or finalCallback.
        /// </summary>
        public void ImportFromFlow_BrowseFileCallback(string responseFile)
        {
            if (!string.IsNullOrEmpty(responseFile))
            {
                //send message to launch a loading animation
                messageRouter.HandleMessage(new ShowLoadingMaskMessage());
                ImportFlowTestUtils.ImportFromFlowTest(responseFile, this.ImportFromFlow_LoadTestCallback_Ok, this.ImportFromFlow_LoadTestCallback_Ko);
            }
            else
            {
                //go back to event windows
                messageRouter.HandleMessage(new LockUnlockMainWindowMessage(false));
            }
        }

        /// <summary>
        /// The popup is hidden before the event windows open. The last argument is false here and
        /// true in the PPT import.
        /// </summary>
        public void ImportFromFlow_LoadTestCallback_Ok(FlowTestDefinition testDefinition)
        {
            //send message to close popup
            messageRouter.HandleMessage(new HidePopupMessage());
            //open ew windows with the loaded components
            messageRouter.HandleMessage(new EventWindowsImportMessage(EventWindows.Open, testDefinition, false));
        }

        /// <summary>
        /// Passes the error code through unchanged, with no mapping.
        /// </summary>
        public void ImportFromFlow_LoadTestCallback_Ko(FlowErrorCodes errorCode)
        {
            //send message to close popup
            messageRouter.HandleMessage(new HidePopupMessage());
            //show message
            messageRouter.HandleMessage(new ShowGenericErrorMessage(errorCode));
        }

        // change test file code
        public void ImportFromPPTAction()
        {
            // building type of file to look for
            FlowFileFilterType fileFilterType = new FlowFileFilterType();
            // Only the ppt filter is offered; pptFull, which the load dialog adds, is left out.
            fileFilterType.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.ppt);
            //send message to fileUtils to start the process
            string windowTitle = rm.GetString("main_import_ppt_bff_window_title");
            // build browse for file config
            BrowseForFileConfig fileBrowseConfig = new BrowseForFileConfig(windowTitle, string.Empty, fileFilterType, false, string.Empty);

            // execute browse for file command
            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(fileBrowseConfig, this.ImportFromPPT_BrowseFileCallback);
        }

        /// <summary>
        /// Follows the same shape as the .fll import callback. On cancel it unlocks the main window
        /// instead of hiding a popup.
        /// </summary>
        public void ImportFromPPT_BrowseFileCallback(string responseFile)
        {
            if (!string.IsNullOrEmpty(responseFile))
            {
                //send message to launch a loading animation
                messageRouter.HandleMessage(new ShowLoadingMaskMessage());
                // The logger is resolved on every call, and the two debug lines bracket the
                // importer's resolution and its call.
                ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(ImportController));
                log.Debug("resolve IImportUtils");
                // Passes true as the last argument, unlike the load flows, which pass false.
                ApplicationContainer.Instance.ResolveConcrete<IImportPPTUtils>().ImportFromPPT(responseFile, this.ImportFromPPT_LoadTestCallback_Ok, this.ImportFromPPT_LoadTestCallback_Ko, true);
                log.Debug("resolved IImportUtils");
            }
            else
            {
                //go back to event windows
                messageRouter.HandleMessage(new LockUnlockMainWindowMessage(false));
            }
        }

        /// <summary>
        /// Runs in the opposite order to the .fll import: the event windows open first, then the
        /// popup is hidden.
        /// </summary>
        public void ImportFromPPT_LoadTestCallback_Ok(FlowTestDefinition testDefinition)
        {
            //open ew windows with the loaded components
            messageRouter.HandleMessage(new EventWindowsImportMessage(EventWindows.Open, testDefinition, true));
            //send message to close popup
            messageRouter.HandleMessage(new HidePopupMessage());
        }

        /// <summary>
        /// Hides the popup and then shows the importer's error code unchanged.
        /// </summary>
        public void ImportFromPPT_LoadTestCallback_Ko(FlowErrorCodes errorCode)
        {
            //send message to close popup
            messageRouter.HandleMessage(new HidePopupMessage());
            //show message
            messageRouter.HandleMessage(new ShowGenericErrorMessage(errorCode));
        }

        /// <summary>
        /// Set by LoadTest and LoadTestAction and read only by the two load Ok callbacks. It stays
        /// null until one of those runs, so an Ok callback before that would throw.
        /// </summary>
        private Action<FlowTestDefinition, string> finalCallback;
        /// <summary>
        /// Written by LoadTest and the load browse callback and read by the .fll load Ok callback;
        /// the PPT load reports an empty string instead.
        /// </summary>
        private string _filePath;
    }
}
