/*
 * Keeps the lesson (test definition) being edited and drives its commands: new, load, save, close,
 * help, and adding, removing, reordering or importing questions. Commands that could drop unsaved
 * work send a popup through the message router with an Ok and a Ko callback, and the real action
 * runs in the Ok callback. Loading goes through ImportController, which calls one of the load
 * callbacks with the new definition and its path. Saving first asks IFileUtils for a path when
 * none is known, then translates the definition to a DTO and writes it as XML. After question
 * edits, test-model orders, QuestionOrder positions, internal ids and the time-review flag are
 * rebuilt from the current question list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Globalization;

using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

using FlowDomain;
using FlowDomainDTO;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils;

using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.ViewModels;

using System.IO;
using System.Diagnostics;



namespace garviNo.TestBuilder.Services
{
    /// <summary>
    /// Edits one test definition at a time; every public command reads or replaces the shared
    /// _testDefinition and the isSaved, _filePath and internalCount fields.
    /// </summary>
    public class MainController
    {
        /// <summary>
        /// Static fields are resolved once, when the class is first used, so the container must
        /// already hold these services by then.
        /// </summary>
        public static IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        public static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof (MainController));
        /// <summary>
        /// Localized strings come from the "lstrings" resources in the TestBuilderBase assembly;
        /// all popup titles, messages and default names below are looked up here.
        /// </summary>
        public static ResourceManager rm = new ResourceManager("garviNo.TestBuilder.Locale.lstrings", Assembly.Load("TestBuilderBase"));

        /// <summary>
        /// Replaced as a whole by load callbacks and initTestDefinition, so references to the old
        /// object held elsewhere stop tracking the current lesson.
        /// </summary>
        private FlowTestDefinition _testDefinition = new FlowTestDefinition();
        private FlowTestDefinitionTranslator TDtranslator;

        /// <summary>
        /// Empty or null means the lesson has no file yet, which makes SaveTest open a save dialog
        /// instead of writing directly.
        /// </summary>
        private string _filePath;

        /// <summary>
        /// Dirty flag: false means changes may be lost, and New, Load and Close then ask for
        /// confirmation before acting.
        /// </summary>
        private bool isSaved;

        /// <summary>
        /// Set by DoReviewTestTime; true when the questions need more time than the lesson allows.
        /// </summary>
        public bool ReviewTestTime;

        /// <summary>
        /// True once a lesson was loaded from a file or its properties were saved through
        /// SaveTestPropertiesHandler; newTestDefinition clears it.
        /// </summary>
        private bool _testPropsEdited;
        /// <summary>
        /// Set from outside and read by SaveTestPropertiesHandler to pick Save As over a plain
        /// Save.
        /// </summary>
        public bool IsSaveAs;


        public MainController()
        {
            // Registers this instance in the container as the singleton, so later resolutions of
            // MainController return this object.
            ApplicationContainer.Instance.RegisterInstanceAsSingleton(this);
            this.TDtranslator = new FlowTestDefinitionTranslator();
        }

        // internal project utils
        int internalCount = 1;


        
        public List<FlowQuestionDefinition> getQuestionDefinitionList()
        {
            return _testDefinition.QuestionDefinitions;
        }

        public FlowTestDefinition GetTestDefinition()
        {
            return _testDefinition;
        }


        public string FilePath
        {
            get { return _filePath; }
        }

        public void SetNotSaved()
        {
            this.isSaved = false;
        }


        public void DoReviewTestTime()
        {
            TimeSpan questionsTime = _testDefinition.GetTotalTime();
            // Compares GetTotalTime with the lesson limit; for example, a total of 5:30 against
            // the default 5:00 sets ReviewTestTime to true, and an equal total leaves it false.
            this.ReviewTestTime = (questionsTime > _testDefinition.Time) ? true : false;
        }

        
        public bool TestPropsEdited
        {
            get { return _testPropsEdited; }
        }

        #region COMMANDS

        public void NewTest()
        {
            // With unsaved changes a confirm popup is shown and NewTest_Ok runs only if the user
            // accepts; otherwise the new lesson is created at once.
            if (!isSaved)
            {
                string title = rm.GetString("main_close_message_title");
                string msg = string.Format(rm.GetString("main_confirm_unsafe_new_message"), _testDefinition.Title);

                messageRouter.HandleMessage(new ShowPopupMessage(msg, title, NewTest_Ok, NewTest_Ko, TBPopupViewModel.PopupMessageTypes.MESSAGE));
            }
            else
                NewTest_Ok();
        }

        public void NewTest_Ok()
        {
            // newTestDefinition marks the lesson unsaved, but the flag is set back to true at the
            // end, so a fresh lesson counts as saved until it is edited.
            newTestDefinition();
            messageRouter.HandleMessage(new TestDefLoadedMessage());
            messageRouter.HandleMessage(new HidePopupMessage());
            messageRouter.HandleMessage(new RefreshTBTitleMessage());

            isSaved = true;
        }

        public void NewTest_Ko()
        {
            messageRouter.HandleMessage(new HidePopupMessage());
        }


        public void Close()
        {
            string title = rm.GetString("main_close_message_title");
            string msg = rm.GetString("main_confirm_close_message");

            // The popup is shown in both cases; only the message changes to name the unsaved
            // lesson.
            if (!isSaved)
            {
                title = rm.GetString("main_close_message_title");
                msg = string.Format(rm.GetString("main_confirm_unsafe_close_message"), _testDefinition.Title);
            }

            messageRouter.HandleMessage(new ShowPopupMessage(msg, title, CloseApplication_Ok, CloseApplication_Ko, TBPopupViewModel.PopupMessageTypes.MESSAGE));
        }

        public void CloseApplication_Ok()
        {
            // The temp folder is deleted before the close message is sent.
            ReleaseTempResources();
            messageRouter.HandleMessage(new EventWindowsMainWindowMessage(EventWindows.Close));
        }

        public void CloseApplication_Ko()
        {
            messageRouter.HandleMessage(new HidePopupMessage());
        }

        
        public void LoadTest()
        {
            if (!isSaved)
            {
                string title = rm.GetString("main_close_message_title");
                string msg = string.Format(rm.GetString("main_confirm_unsafe_load_message"), _testDefinition.Title);

                messageRouter.HandleMessage(new ShowPopupMessage(msg, title, LoadTest_Ok, LoadTest_Ko, TBPopupViewModel.PopupMessageTypes.MESSAGE));
            }
            else
                LoadTest_Ok();

        }

        public void LoadTest_Ok()
        {
            // Opening and reading the file is left to ImportController; on success it calls
            // LoadTestFile_LoadCallback with the definition and its path.
            ApplicationContainer.Instance.ResolveConcrete<ImportController>().LoadTestAction(LoadTestFile_LoadCallback);
        }

        public void LoadTest_Ko()
        {
            messageRouter.HandleMessage(new HidePopupMessage());
        }


        public void SaveTest()
        {
            // Without a known path the save dialog is opened; with one, the file is overwritten
            // directly through the same callback the dialog uses.
            if (string.IsNullOrEmpty(_filePath))
                _callFileUtilsSaveFile();
            else
                SaveTestFile_BrowseFileCallback(_filePath);
        }


        public void SaveTestAs()
        {
            _callFileUtilsSaveFile();
        }


        public void AddQuestion()
        {
            log.Debug("Init add question MainController");
            FlowQuestionDefinition defQD = getDefaultQuestionDefinition();
            // Count is read before Add, so the new question takes the last 0-based position.
            defQD.QuestionOrder = _testDefinition.QuestionDefinitions.Count;
            _testDefinition.QuestionDefinitions.Add(defQD);
            // getDefaultQuestionDefinition does not advance the counter itself, so it is bumped
            // here to keep the next new question's ids distinct.
            internalCount++;
            isSaved = false;
            log.Debug("MainController question added to TDef");

            _recalculateTestModels();
            log.Debug("MainController recalculate Tmodels Done");

            this.DoReviewTestTime();
            log.Debug("MainController ReviewTestTime done");
        }

        public bool RemoveQuestion(int questionIndex, Guid questionGuid)
        {
            // The lesson is marked unsaved and models are recalculated even when the index is out
            // of range and nothing is removed.
            isSaved = false;
            bool result = false;

            if (questionIndex < _testDefinition.QuestionDefinitions.Count)
            {
                FlowQuestionDefinition questionToRemove = _testDefinition.QuestionDefinitions[questionIndex];

                Guid modelGuid = questionToRemove.Id;
                // The index alone is not trusted: if the question there has a different Guid, the
                // whole list is searched and the last match wins. If no question has that Guid,
                // the one at the index is still removed.
                if (modelGuid.CompareTo(questionGuid) != 0)
                {
                    foreach (FlowQuestionDefinition q in _testDefinition.QuestionDefinitions)
                    {
                        if (q.Id.CompareTo(questionGuid) != 0)
                            continue;

                        questionToRemove = q;
                    }
                }

                result = _testDefinition.QuestionDefinitions.Remove(questionToRemove);
            }

            // Test models are regenerated for the new count before QuestionOrder values are
            // renumbered to close the gap.
            _recalculateTestModels();
            this.DoReviewTestTime();

            _updateQuestionOrder();

            return result;
        }

        public void OpenContentEditor(FlowQuestionDefinition questionDefinition)
        {
            log.Debug("send message to open ContentEditor");
            // The main window is locked before the editor is opened.
            messageRouter.HandleMessage(new LockUnlockMainWindowMessage(true));
            messageRouter.HandleMessage(new EventWindowsContentEditorMessage(EventWindows.Open, questionDefinition));
            log.Debug("message to open ContentEditor SENT");
        }


        public void ImportImage(Action<string> callback)
        {
            FlowFileFilterType imgFilters = new FlowFileFilterType();

            imgFilters.setFileFilterTypes(FlowFileFilterType.FlowFileFilterTypeGroup.images);
            string title = rm.GetString("main_import_image_bff_windowtitle");

            BrowseForFileConfig config = new BrowseForFileConfig("Load Images", String.Empty, imgFilters, false, string.Empty);

            // The chosen file path, if any, is passed straight to the caller's callback.
            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(config, callback);
        }


        public void StartHomeworkUpload(FlowHomework homework, string urlToConnect = "")
        {
            // The message carries the current lesson definition along with the homework and the
            // URL, which is empty unless one is given.
            StartUploadHomeworkMessage message = new StartUploadHomeworkMessage(homework, _testDefinition, urlToConnect);
            messageRouter.HandleMessage(message);
            
            // Records the number of questions uploaded as the event label.
            StatsManager.trackEvent("Homework", "Upload", _testDefinition.QuestionDefinitions.Count.ToString());
        }


        public void ImportQuestions(List<FlowQuestionDefinition> questions)
        {
            foreach (FlowQuestionDefinition q in questions)
            {
                // Imported questions are appended after the existing ones, keeping their incoming
                // ids and order values until the renumbering below.
                this._testDefinition.QuestionDefinitions.Add(q);
            }

            // Internal ids are rewritten to 1..n across the whole list, which also moves
            // internalCount to n+1.
            updateQuestionInternalIds();

            messageRouter.HandleMessage(new TestQuestionsChangedMessage());
            _recalculateTestModels();
            this.DoReviewTestTime();
            _updateQuestionOrder();

            StatsManager.trackEvent("Import", "Questions", "OK");
        }


        #region HELP

        public void Help()
        {
            string urlhelp = null;
            string openingPath = null;

            // The help folder is found next to the first module of the executing assembly.
            openingPath = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            urlhelp = Path.GetDirectoryName(openingPath);

            // -- LOCALIZE FILE SElECTION
            string CN = (System.Globalization.CultureInfo.CurrentUICulture).TwoLetterISOLanguageName;
            // The guide name uses the two-letter UI language; for a Spanish UI it looks for
            // HelpUserGuide/user_guide_es.pdf.
            string filepath = urlhelp + Path.DirectorySeparatorChar + "HelpUserGuide" + Path.DirectorySeparatorChar + "user_guide_" + CN + ".pdf";

            log.Debug("Open Help file: Locatioin --> " + filepath);
            // When the localized guide is missing, the default user_guide.pdf is used; its
            // existence is not checked.
            if (!File.Exists(filepath))
            {
                filepath = urlhelp + Path.DirectorySeparatorChar + "HelpUserGuide" + Path.DirectorySeparatorChar + "user_guide.pdf";
                log.Debug("Open Help file: Default file, selected locale not available");
            }
            else
            {
                log.Debug("Open Help file: Locatioin --> FILE EXISTS");
            }
            // -- END LOCALIZE FILE SElECTION

            string openingFilePath = filepath; 

            PlatformID pm = Environment.OSVersion.Platform;
            // The copy step requires both the platform ID and Platform.isMac to say Mac.
            if ((pm == PlatformID.MacOSX && Cornerstone.Utility.Platform.isMac) || (pm == PlatformID.Unix && Cornerstone.Utility.Platform.isMac))
            {
                string pdfFileCpyMac = TBGlobalConfig.temp_folder + "guide.pdf";

                // The guide is copied into the temp folder as guide.pdf, overwriting an earlier
                // copy, and that copy is opened instead; the folder is removed by
                // ReleaseTempResources on close.
                File.Copy(filepath, pdfFileCpyMac, true);
                openingFilePath = pdfFileCpyMac;
            }

            OpenUrl(openingFilePath);
        }

        /// <summary>
        /// Opens a file or URL with the platform's default handler; failures are logged and, for
        /// errors reaching the outer catch, reported to the user as a generic error.
        /// </summary>
        private static void OpenUrl(string url)
        {
            try
            {
                log.Debug("OpenURL: Process.Start using path --> " + url);

                Process proc;
                switch (Environment.OSVersion.Platform)
                {
                    case PlatformID.Win32S:
                    case PlatformID.Win32Windows:
                    case PlatformID.Win32NT:
                    case PlatformID.WinCE:

                        // On Windows the path goes to Process.Start directly.
                        proc = Process.Start(url);
                        break;

                    case PlatformID.Unix:
                    case PlatformID.MacOSX:

                        if (Cornerstone.Utility.Platform.isMac)
                        {
                            // On Mac the path is handed to the "open" command without the shell.
                            proc = Process.Start(new ProcessStartInfo("open", url) { UseShellExecute = false });
                        }
                        else
                        {
                            // On other Unix systems each opener is tried only if starting the
                            // previous one threw: xdg-open, gnome-open, gvfs-open, kde-open, then
                            // exo-open. If all fail, only log entries are written and no error
                            // popup is sent.
                            try
                            {
                                proc = Process.Start(new ProcessStartInfo("xdg-open", url) { UseShellExecute = false });
                            }
                            catch (Exception sie)
                            {
                                log.Error("OpenURL LUNIX: UNABLE TO CALL PROCESS.START using xdg-open Excpt--> " + sie.ToString());
                                try
                                {
                                    proc = Process.Start(new ProcessStartInfo("gnome-open", url) { UseShellExecute = false });
                                }
                                catch (Exception)
                                {
                                    log.Error("OpenURL LUNIX: UNABLE TO CALL PROCESS.START using gnome-open Excpt--> " + sie.ToString());
                                    try
                                    {
                                        proc = Process.Start(new ProcessStartInfo("gvfs-open", url) { UseShellExecute = false });
                                    }
                                    catch (Exception)
                                    {
                                        log.Error("OpenURL LUNIX: UNABLE TO CALL PROCESS.START using gvfs-open Excpt--> " + sie.ToString());
                                        try
                                        {
                                            proc = Process.Start(new ProcessStartInfo("kde-open", url) { UseShellExecute = false });
                                        }
                                        catch(Exception)
                                        {
                                            log.Error("OpenURL LUNIX: UNABLE TO CALL PROCESS.START using kde-open Excpt--> " + sie.ToString());
                                            try
                                            {
                                                proc = Process.Start(new ProcessStartInfo("exo-open", url) { UseShellExecute = false });
                                            }
                                            catch (Exception)
                                            {
                                                log.Error("OpenURL LUNIX: UNABLE TO CALL PROCESS.START using exo-open Excpt--> " + sie.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;

                    default:

                        // Unlisted platforms fall back to Process.Start.
                        proc = Process.Start(url);
                        break;
                }
            }
            catch (Exception e)
            {
                log.Error("OpenURL: UNABLE TO CALL PROCESS.START using path & ProcessStartInfo --> " + url);
                log.Error("Stack trace --> ", e);
                messageRouter.HandleMessage(new ShowGenericErrorMessage(FlowErrorCodes.Exception));
            }
        }


        #endregion

        public void ChangeQuestionOrder(int newIndex, FlowQuestionDefinition selected)
        {
            // newIndex applies to the list after removal; moving the first of [a, b, c] to index 2
            // gives [b, c, a].
            _testDefinition.QuestionDefinitions.Remove(selected);
            _testDefinition.QuestionDefinitions.Insert(newIndex, selected);

            // Only QuestionOrder is renumbered here; test models and the saved flag are left as
            // they are.
            _updateQuestionOrder();
        }
        #endregion


        #region CALLBACK FUNCTIONS
        public void LoadTestFile_LoadCallback(FlowTestDefinition test, string filePath)
        {
            // The loaded definition replaces the current one entirely and its path becomes the
            // save target.
            _testDefinition = test;
            _filePath = filePath;

            // Internal ids are rebuilt as 1..n and internalCount moves to n+1; QuestionOrder
            // values are kept as loaded.
            updateQuestionInternalIds();

            messageRouter.HandleMessage(new TestDefLoadedMessage());
            messageRouter.HandleMessage(new HidePopupMessage());
            messageRouter.HandleMessage(new RefreshTBTitleMessage());
            
            // A load with a path counts as saved and as having edited properties; an empty path
            // leaves both false.
            isSaved = string.IsNullOrEmpty(_filePath) ? false : true;
            _testPropsEdited = (string.IsNullOrEmpty(filePath)) ? false : true;

            this.DoReviewTestTime();
        }

        /// <summary>
        /// Same as LoadTestFile_LoadCallback but used for the file given on the command line at
        /// startup: it also renumbers QuestionOrder, ends the loading state and sends
        /// TestInitializedMessage.
        /// </summary>
        public void InitLoadTestFile_LoadCallback(FlowTestDefinition test, string filePath)
        {
            _testDefinition = test;
            _filePath = filePath;
            updateQuestionInternalIds();
            _updateQuestionOrder();

            messageRouter.HandleMessage(new TestDefLoadedMessage());
            messageRouter.HandleMessage(new HidePopupMessage());
            messageRouter.HandleMessage(new RefreshTBTitleMessage());

            isSaved = string.IsNullOrEmpty(_filePath) ? false : true;
            _testPropsEdited = (string.IsNullOrEmpty(_filePath)) ? false : true;
            // Matches the value updateQuestionInternalIds already left, so the next new question
            // gets id n+1.
            internalCount = _testDefinition.QuestionDefinitions.Count + 1;

            DoReviewTestTime();

            // Clears the flag LoadInitTest set before starting the load.
            TBGlobalConfig.IsLoadingFile = false;
            messageRouter.HandleMessage(new TestInitializedMessage());
        }

        public void SaveTestFile_BrowseFileCallback(string responseFile)
        {
            // An empty response means the dialog was cancelled, and nothing is saved or tracked.
            if (!string.IsNullOrEmpty(responseFile))
            {
                // The path is stored before writing, so it stays the save target even if the write
                // below fails.
                _filePath = responseFile;
                _testDefinition.Source = FlowTestSource.TestBuilderTestFile;
                // The definition is marked as a Test Builder file before translation, so the
                // stored DTO carries that source.
                FlowTestDefinitionDTO tdDTO = TDtranslator.StoreEntity(_testDefinition);

                try
                {
                    MemoryStream mem = tdDTO.ToXMLMemoryStream(tdDTO);
                    BaseFileUtils.SaveMemoryStreamToFile(mem, _filePath);

                    string msg = rm.GetString("main_save_test_info_saved_file");
                    string title = rm.GetString("main_save_test_info_title");
                        
                    messageRouter.HandleMessage(new ShowPopupMessage(msg, title, HideMainPopupAfterSave, null, TBPopupViewModel.PopupMessageTypes.CONFIRM));
                    // The lesson is marked saved only after the write succeeds; any of the errors
                    // below leaves it unsaved and shows an error popup.
                    isSaved = true;

                }
                catch (UnauthorizedAccessException)
                {
                    messageRouter.HandleMessage(new ShowGenericErrorMessage(FlowErrorCodes.UnauthorizedAccessException));
                }
                catch (IOException)
                {
                    messageRouter.HandleMessage(new ShowGenericErrorMessage(FlowErrorCodes.FileError));
                }
                catch (Exception)
                {
                    messageRouter.HandleMessage(new ShowGenericErrorMessage(FlowErrorCodes.Exception));
                }

                // The statistics event is sent after either a successful or a failed write.
                StatsManager.trackEvent("Lesson", "Saved", "OK");
            }
        }


        public void SaveTestPropertiesHandler(bool isSaveTestOperation)
        {
            // Any properties change marks the lesson unsaved and edited, and the time check is
            // redone, since the time limit may have changed.
            isSaved = false;
            _testPropsEdited = true;
            DoReviewTestTime();

            if (isSaveTestOperation)
            {
                if (IsSaveAs)
                    SaveTestAs();
                else
                    SaveTest();
            }
        }

        #endregion


        #region INIT TEST FUNCTIONS
        public void LoadInitTest()
        {
            // With a file path on the command line, loading runs through ImportController and
            // finishes in InitLoadTestFile_LoadCallback; the loading mask stays up until then.
            if (TBGlobalConfig.HasCommandLineArgs)
            {
                TBGlobalConfig.IsLoadingFile = true;

                messageRouter.HandleMessage(new ShowLoadingMaskMessage());

                log.Debug("Load Init test with args: " + TBGlobalConfig.CommandLineFilePath);
                ApplicationContainer.Instance.ResolveConcrete<ImportController>().LoadTest(InitLoadTestFile_LoadCallback, TBGlobalConfig.CommandLineFilePath);
            }
            else
            {
                log.Debug("Load Init test WITHOUT ARGS");
                // Without arguments a default lesson with one question is built; that question
                // took id 1, so the counter moves to 2.
                initTestDefinition();

                internalCount++;

                messageRouter.HandleMessage(new TestInitializedMessage());
                messageRouter.HandleMessage(new TestDefLoadedMessage());

                // The untouched default lesson counts as saved so closing or replacing it needs no
                // confirmation.
                isSaved = true;
            }
        }

        /// <summary>
        /// Clears the file path and both flags before building a default lesson, so the next save
        /// opens the save dialog.
        /// </summary>
        public void newTestDefinition()
        {
            _filePath = string.Empty;
            isSaved = false;
            _testPropsEdited = false;
            initTestDefinition();
        }
        
        private void initTestDefinition()
        {
            _testDefinition = new FlowTestDefinition();

            setDefaultTestDefValues();

            // The list must exist before getDefaultQuestionDefinition runs, because it reads the
            // question count to build the stem.
            _testDefinition.QuestionDefinitions = new List<FlowQuestionDefinition>();

            FlowQuestionDefinition defQD = getDefaultQuestionDefinition();
            // The default question gets position 0 and, with an empty list, a stem ending in 1.
            defQD.QuestionOrder = 0;
            _testDefinition.QuestionDefinitions.Add(defQD);
        }


        private void setDefaultTestDefValues()
        {
            _testDefinition.Title = rm.GetString("main_bb_new_Lesson");
            _testDefinition.ShuffleQuestions = false;

            _testDefinition.Source = FlowTestSource.Unknown;
            // Each new lesson gets a fresh Guid string as its TestId.
            _testDefinition.TestId = Guid.NewGuid().ToString();
            _testDefinition.ExternalTestId = string.Empty;
            _testDefinition.Description = string.Empty;
            _testDefinition.Author = string.Empty;

            // The default time limit is five minutes.
            _testDefinition.Time = new TimeSpan(0, 5, 0);
            _testDefinition.CreationDate = DateTime.Now;
            // An empty model list makes _recalculateTestModels skip its work until models are
            // added.
            _testDefinition.TestModels = new List<FlowTestModel>();
        }
        
        /// <summary>
        /// Builds a multiple-choice question with 30 seconds, value 1, letter labels and two
        /// answers A and B, neither marked correct. Ids come from internalCount, which callers
        /// advance.
        /// </summary>
        private FlowQuestionDefinition getDefaultQuestionDefinition()
        {
            FlowQuestionDefinition defQD = new FlowQuestionDefinition();

            defQD.InternalId = internalCount.ToString(System.Globalization.CultureInfo.CurrentCulture);
            defQD.ExternalId = internalCount.ToString(System.Globalization.CultureInfo.CurrentCulture);

            // The stem number is the count plus one; with three questions already present it ends
            // in 4.
            defQD.Stem = rm.GetString("main_qprops_default_title") + " " + (_testDefinition.QuestionDefinitions.Count + 1);
            defQD.QuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType.MultipleChoice;
            defQD.MaxTime = new TimeSpan(0, 0, 30);
            defQD.Value = 1;
            defQD.UseLetters = true;

            FlowAnswer ans = new FlowAnswer()
            {
                DisplayValue = "A",
                Answer = "A",
                InternalId = "1",
                CreatedTime = DateTime.Now,
                PercentValue = 0,
                IsCorrect = false
            };

            defQD.Answers.Add(ans);

            ans = new FlowAnswer()
            {
                DisplayValue = "B",
                Answer = "B",
                InternalId = "2",
                CreatedTime = DateTime.Now,
                PercentValue = 0,
                IsCorrect = false
            };
            defQD.Answers.Add(ans);

            defQD.QuestionContent = string.Empty;
            defQD.QuestionContentType = FlowContentType.Unknown;
            defQD.QuestionExtContent = String.Empty;
            defQD.QuestionExtContentType = FlowContentType.Unknown;


            return defQD;
        }

        #endregion

        #region CALLBACKS
        /// <summary>
        /// Ok callback for the save confirmation: closes the popup and refreshes the window title.
        /// </summary>
        public void HideMainPopupAfterSave()
        {
            messageRouter.HandleMessage(new HidePopupMessage());
            messageRouter.HandleMessage(new RefreshTBTitleMessage());
        }

        #endregion

        #region PRIVATE & HELPER METHODS
        private void _callFileUtilsSaveFile()
        {
            FlowFileFilterType filters = new FlowFileFilterType();

            // Only the fll file type is offered in the save dialog.
            filters.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.fll);
            string title = rm.GetString("main_save_test_bff_window_title");
            string fileName = this._getSuggestedFileName();

            // The dialog's result goes to SaveTestFile_BrowseFileCallback, which ignores an empty
            // response.
            BrowseForFileConfig config = new BrowseForFileConfig(title, fileName, filters, true, string.Empty);

            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(config, SaveTestFile_BrowseFileCallback);
        }

        /// <summary>
        /// Suggests the lesson title as the file name, or a timestamped "LessonDefinition_" name
        /// when the title is empty.
        /// </summary>
        private string _getSuggestedFileName()
        {
            string delimited_ds = null;
            delimited_ds = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();

            // Slashes become dashes, colons become semicolons and spaces become underscores in the
            // local short date and time.
            delimited_ds = delimited_ds.Replace("/", "-").Replace(":", ";").Replace(" ", "_");

            string default_filename = "LessonDefinition_" + delimited_ds;
            string result_f = (string.IsNullOrEmpty(_testDefinition.Title)) ? default_filename : _testDefinition.Title;

            return result_f;
        }


        private void _recalculateTestModels()
        {
            // Lessons with no test models, or a null list, are left unchanged.
            if (_testDefinition.TestModels != null && _testDefinition.TestModels.Count > 0)
            {
                foreach (FlowTestModel tm in _testDefinition.TestModels)
                {
                    // Each model gets its own new order from GenerateRandomOrder over positions 0
                    // to count-1, replacing its previous order.
                    tm.QuestionOrder = _testDefinition.GenerateRandomOrder(0, _testDefinition.QuestionDefinitions.Count - 1).ToList();
                }
            }
        }

        /// <summary>
        /// Sets QuestionOrder to each question's 0-based position in the list.
        /// </summary>
        private void _updateQuestionOrder()
        {
            int qOrder = 0;

            foreach (FlowQuestionDefinition q in _testDefinition.QuestionDefinitions)
            {
                q.QuestionOrder = qOrder;
                qOrder++;
            }
        }

        /// <summary>
        /// Renumbers internal ids to "1", "2", "3" for three questions and leaves internalCount at
        /// 4.
        /// </summary>
        private void updateQuestionInternalIds()
        {
            internalCount = 1;

            foreach (FlowQuestionDefinition q in _testDefinition.QuestionDefinitions)
            {
                q.InternalId = internalCount.ToString(System.Globalization.CultureInfo.CurrentCulture);
                internalCount++;
            }
        }

        /// <summary>
        /// Deletes the temp folder and everything in it; any error is swallowed so closing
        /// continues.
        /// </summary>
        private void ReleaseTempResources()
        {
            try
            {
                if (Directory.Exists(TBGlobalConfig.temp_folder))
                    Directory.Delete(TBGlobalConfig.temp_folder, true);
            }
            catch (Exception) { }
        }

        #endregion
    }
}
