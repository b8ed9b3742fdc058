/*
 * Exports the session as a test file, starts, ends and times questions, and loads and starts tests
 * for the session controller. A question starts on the UI thread in StartQuestion, which checks
 * type capability and session status and may fill in content from a screenshot or content viewer.
 * It then appends the question to the session and hands it through the shared _questionToStart
 * field to DoStartQuestionWork on a worker thread, which sends it to devices, sets the voting
 * status and starts the countdown. EndQuestion reverses the status, tells the devices, may
 * autosave, then runs any prepared or auto-advance follow-up. Test loading goes browse dialog,
 * import callback, TestLoaded status; StartTest then clones each definition into a session
 * question before starting its own worker thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Diagnostics;
using System.ComponentModel;
using System.Timers;
using System.Globalization;



using Timer = System.Timers.Timer;

using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;

using FlowDomain;
using FlowDomainDTO;
using FlowDomainDTO.Services;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using garviNo.Desktop;

namespace garviNo.Flow.Services
{
    /// <summary>
    /// A container and business class to store what the session is currently doing.  Each Application
    /// that instantiates this class has its own SessionController instance.
    /// </summary>
    public partial class SessionController
    {
        #region New test export work method
        /*****************************************************************************
         * Creates a new export work to avoid slow ui. -> DoExportTest
         *****************************************************************************
         * THIS METHOD SHOULD INVOVLE ALL THE WORK UNTIL THE IMPORT UI WINDOWS IS CLOSED
        *****************************************************************************/
        public void DoExportSessionAsTestWork(String FilePath)
        {

            // The test metadata fields are copied onto the DTO and then reset before the write is
            // attempted, so they are cleared whether or not the file is saved.
            FlowTestDefinitionTranslator ft = new FlowTestDefinitionTranslator();
            this._testDefinition.Source = FlowTestSource.Session;
            FlowTestDefinitionDTO testDef = ft.StoreEntity(this._testDefinition);
            testDef.Author = testAuthor;
            testDef.Title = testName;
            // Only whole seconds are kept: a test time of 10 minutes 30.7 seconds is stored as
            // 630.
            testDef.Time = (int)testTime.TotalSeconds;
            testDef.CreationDate = System.DateTime.Now.ToString();
            testDef.Description = testDescription;
            testDef.TestId = testId;
            // Resetting here leaves the next export starting from empty metadata and a zero
            // TimeSpan.
            testAuthor = String.Empty;
            testName = String.Empty;
            testId = String.Empty;
            testDescription = String.Empty;
            testTime = new TimeSpan();

            // Only the serialization and file write are inside this try; the translation and
            // metadata copy above run before it and are outside this error mapping.
            try
            {

                // Serialize XML Session.
               
                MemoryStream XmlSessionMemoryStream = testDef.ToXMLMemoryStream(testDef);

                // Save to file.
                BaseFileUtils.SaveMemoryStreamToFile(XmlSessionMemoryStream, FilePath);
                // The statistics event is sent only after the file write returns without throwing.
                StatsManager.trackEvent("Export", "Session", "Flow test");

                // The callback only fires when the thread that recorded lastOperationThreadIdTest
                // is the one running this export; called from any other thread, the result is
                // dropped without notifying anyone.
                if (this.lastOperationThreadIdTest == Thread.CurrentThread.ManagedThreadId &&
                    this._endTestExportCallback != null)
                {
                    // false means no error, paired with FlowErrorCodes.None.
                    this._endTestExportCallback(false, FlowErrorCodes.None);
                }

            }
            catch (UnauthorizedAccessException)
            {
                // The catch blocks go from most specific to most general, so access-denied and IO
                // failures get their own codes before the catch-all.
                if (this.lastOperationThreadIdTest == Thread.CurrentThread.ManagedThreadId &&
                    this._endTestExportCallback != null)
                {
                    this._endTestExportCallback(true, FlowErrorCodes.UnauthorizedAccessException);
                }
            }
            catch (IOException)
            {
                if (this.lastOperationThreadIdTest == Thread.CurrentThread.ManagedThreadId &&
                    this._endTestExportCallback != null)
                {
                    // Every IOException, not only a missing file, is reported to the callback as
                    // FILE_NOT_FOUND.
                    this._endTestExportCallback(true, FlowErrorCodes.FILE_NOT_FOUND);
                }
            }
            catch (Exception)
            {
                if (this.lastOperationThreadIdTest == Thread.CurrentThread.ManagedThreadId &&
                    this._endTestExportCallback != null)
                {
                    // Any other failure in serialization or saving ends up here with the generic
                    // Exception code.
                    this._endTestExportCallback(true, FlowErrorCodes.Exception);
                }
            }

        }
        #endregion


        #region DataChecks

        #region Device Capable Check
        /*****************************************************************************
         * Calling a check for non-capable devices
         *****************************************************************************/
        private void CheckConstructedCapableDevices()
        {
            // The loop ends on the first participant whose device type is not Other, whatever the
            // checks below decide, so at most one notification is shown per call.
            foreach (FlowParticipant participant in currentSession.Participants)
            {
                // Participants with device type Other are skipped and never trigger a
                // notification.
                if (participant.FlowDevice.DeviceInfo.Type == FlowDeviceType.Other || participant.FlowDevice.DeviceInfo.Type == FlowDeviceType.Other)
                    continue;

                string WARN_ICON = notificationCenter.WARN_ICON;

                // While a test is loaded or being voted, the warning is shown only if the current
                // test contains a constructed question.
                if (currentSession.Status == FlowSessionStatus.TestLoaded || currentSession.Status == FlowSessionStatus.TestVoting || currentSession.Status == FlowSessionStatus.TestQuestionVoting)
                {
                    //If a test is stopped, in progress or paused
                    if (currentTest.HasAnyConstructed())
                    {
                        // The notification is shown for 3 units with the warning icon, stamped
                        // with the number of seconds since midnight.
                        notificationCenter.ShowMessage("notify_non_capable_devices_connected_for_constructed", 3, WARN_ICON, NotificationType.System, (int)DateTime.Now.TimeOfDay.TotalSeconds);
                        break;
                    }
                }

                // In Voting or Ready status the question-level warning is shown without checking
                // any test content.
                if (currentSession.Status == FlowSessionStatus.Voting || currentSession.Status == FlowSessionStatus.Ready)
                {
                    notificationCenter.ShowMessage("notify_non_capable_devices_connected_for_constructed_Question", 3, WARN_ICON, NotificationType.System, (int)DateTime.Now.TimeOfDay.TotalSeconds);
                    break;
                }

                //Has a non-capable device, so we stop the search loop and display the notification
                break;

            }

        }
        #endregion

        #endregion

        #region Question Control
        /// <summary>
        /// Starts a question only from Ready or TestLoaded status; usePartialScreenshot is only
        /// relevant to impromptu questions that still need image content.
        /// </summary>
        private void StartQuestion(FlowQuestion question, bool usePartialScreenshot)
        {
            Log.Debug("Starting question..");

            // ReviewCapabilities returns true when the question type is disabled, which cancels
            // the start here without any message.
            if (ReviewCapabilities(question))
                return;

            //Only while the session is active or a test is stopped you
            //should be able to start a question.
            if (currentSession.Status == FlowSessionStatus.Ready ||
                currentSession.Status == FlowSessionStatus.TestLoaded)
            {
                // The pages window is told to move to the sending page before any content is
                // captured or devices contacted.
                _messageRouter.HandleMessage(new GotoPageWindowsSendingMessage { source = question.QuestionSource });

                // Countdown state is reset per question: questiontime starts at the definition's
                // MaxTime and elapsedTime at zero.
                questiontime = question.getQuestionDefinition().MaxTime;
                elapsedTime = new TimeSpan();
                // currentQuestion is set before the question is added to the session, so
                // EndQuestion can end it even if the start later stops.
                currentQuestion = question;
                //Impromptu questions capture their content first, test bank questions get the default constructed image
                //and the other sources are completed as tag questions before being attached to the session.
                switch (question.QuestionSource)
                {
                    case FlowQuestionSource.impromptu:
                        {
                            // The impromptu path finishes the start itself, possibly later from a
                            // screenshot callback, so this method must return rather than fall
                            // through to ContinueStartRegularQuestion.
                            ContinueStartImpromptuQuestion(question, usePartialScreenshot);
                            return;
                        }
                    case FlowQuestionSource.PPT:
                    case FlowQuestionSource.Tag:
                    case FlowQuestionSource.QuestionBank:
                    case FlowQuestionSource.WORKSPACE:
                        {
                            // PPT, tag, question bank and workspace questions get their content
                            // from a video frame or the content viewer before being started.
                            question = CompleteTagQuestion(question);
                            break;
                        }
                    case FlowQuestionSource.Test:
                        {
                            // A test multiple choice question with no content is given the default
                            // constructed image so devices always have an image to show.
                            if (question.getQuestionDefinition().QuestionType == QuestionType.MultipleChoice &&
                               string.IsNullOrEmpty(question.getQuestionDefinition().QuestionExtContent))
                            {
                                question.getQuestionDefinition().QuestionExtContent = FlowBaseConfig.DefaultConstructedImage;
                                question.getQuestionDefinition().QuestionExtContentType = FlowContentType.Image;
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                // Reached by every source except impromptu, including unlisted sources, which
                // start with their content unchanged.
                ContinueStartRegularQuestion(question);
            }
            else
            {
                Log.Debug("ERROR: Cant start question..");
            }
        }

        private void ContinueStartRegularQuestion(FlowQuestion question)
        {
            // Question numbers are 1-based and follow the session order: with 3 questions already
            // in the session, this one becomes number 4.
            question.QuestionNumber = currentSession.Questions.Count + 1;
            currentSession.Questions.Add(question);
            // Marking the session unsaved means a later autosave or export sees the new question.
            FlowBaseConfig.SessionSaved = false;
            // Start work.
            _questionToStart = question;
            // The device work runs off the UI thread; the question is passed through
            // _questionToStart, which must be set before Start is called.
            new Thread(DoStartQuestionWork)
            {
                // Both the thread's culture and UI culture are taken from the caller's
                // CurrentCulture.
                CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture
            }.Start();


        }

        #region Start Question Work
        /*****************************************************************************
         * Creates a new start question work to avoid slow ui. -> DoStartQuestion
         *****************************************************************************
         * THIS METHOD SHOULD INVOVLE ALL THE WORK UNTIL THE SCREEN JUST BEFORE THE QUESTION APPEARS
         *****************************************************************************/
        private void DoStartQuestionWork()
        {
            // The session is held in an operation-in-progress status while devices are contacted,
            // then put back to the status it had before.
            currentSession.ChangeStatusToOperationInProgess();
            // Time to send to all devices.
            vPadManager.StartQuestion(_questionToStart);
            // The question goes to the vPad manager first and then to the device manager, both
            // before any voting status is set.
            flowDeviceManager.StartQuestion(_questionToStart);
            currentSession.ChangeStatusToPreviousStatus();

            //test bank questions change the session status to test question voting, the rest to voting.
            switch (_questionToStart.QuestionSource)
            {
                case FlowQuestionSource.PPT:
                case FlowQuestionSource.Tag:
                case FlowQuestionSource.QuestionBank:
                case FlowQuestionSource.WORKSPACE:
                case FlowQuestionSource.impromptu:
                    {
                        // Non-test sources, impromptu included, move the session to Voting, which
                        // EndQuestion later turns back into Ready.
                        currentSession.ChangeStatusToVoting();
                        break;
                    }
                case FlowQuestionSource.Test:
                    {
                        // Test questions use TestQuestionVoting, which EndQuestion turns back into
                        // TestLoaded and which keeps the window from auto-minimizing below.
                        currentSession.ChangeStatusToTestQuestionVoting();
                        break;
                    }

                default:
                    {
                        // Unlisted sources keep the restored previous status.
                        break;
                    }
            }

            _messageRouter.HandleMessage(new QuestionSendAllDevicesMessage { source = _questionToStart.QuestionSource });

            //Auto-Minimize Window (Android talk)
            if (FlowBaseConfig.Auto_Minimize_Ui == true && FlowBaseConfig.TouchMode == false && currentSession.Status != FlowSessionStatus.TestQuestionVoting)
            {
                // The main window is minimized only with auto-minimize on, touch mode off and a
                // non-test question, and only once voting has started.
                _messageRouter.HandleMessage(new MinimiceMainMessage { aplicationStatus = FlowSessionStatus.Voting.ToString() });
            }

            //question's ready
            _messageRouter.HandleMessage(new QuestionStatisticsUpdatedMessage(_questionToStart));

            Log.Debug("Question started");

            // The statistics event is wrapped so that a failure while building its labels cannot
            // stop the countdown from starting below.
            try
            {
                StatsManager.trackEvent(_questionToStart.QuestionSource.ToString(), _questionToStart.getQuestionDefinition().QuestionType.ToString(),
                _questionToStart.getQuestionDefinition().Answers.Count.ToString());
            }
            catch (Exception)
            {

            }

            // The countdown starts last, after the devices have the question and the status is
            // set, so the first tick sees a running question.
            _countDownQuestion.Start();

        }


        #endregion


        /// <summary>
        /// New content is captured only when the impromptu question expects an image and has none
        /// yet; otherwise it goes straight to the regular start.
        /// </summary>
        private void ContinueStartImpromptuQuestion(FlowQuestion question, bool usePartialScreenshot)
        {
            if (question.getQuestionDefinition().QuestionExtContentType == FlowContentType.Image &&
                    question.getQuestionDefinition().QuestionExtContent == null)
            {
                // we don't have the content yet, so we take a screenshot
                _messageRouter.HandleMessage(new HideAndShowMainFormMessage { show = false, comesFromPartialScreenshot = usePartialScreenshot });

                // The main form is hidden first so the captured video frame does not show this
                // application's window.
                IVideoFeedSource videoFeed = ApplicationContainer.Instance.ResolveConcrete<IVideoFeedSource>();
                Log.Debug("ContinueStartImpromptuQuestion -> CaptureVideoFrame (thread=" + Thread.CurrentThread.ManagedThreadId + ")");

                Bitmap capture = videoFeed.CaptureVideoFrame();

                // Random file names are drawn again until one is unused in the temp folder, so an
                // existing capture is never overwritten.
                string tempFile = string.Format("{0}{1}.png", FlowBaseConfig.temp_folder, Path.GetRandomFileName());
                while (File.Exists(tempFile))
                    tempFile = string.Format("{0}{1}.png", FlowBaseConfig.temp_folder, Path.GetRandomFileName());

                capture.Save(tempFile);

                // The question is kept in a field because the partial screenshot callbacks receive
                // only the file name, or nothing on cancel.
                _currentStartingImpromptuQuestion = question;

                // take a screenshot the user selected
                if (usePartialScreenshot)
                    _messageRouter.HandleMessage(new PartialScreenshotRequestedMessage(tempFile,
                        ImpromptuQuestionScreenshotReady,
                        ImpromptuQuestionScreenshotCanceled));
                else
                    ImpromptuQuestionScreenshotReady(tempFile);
            }
            else
            {
                // we already have the content, continue with start work
                ContinueStartRegularQuestion(question);
            }
        }

        /// <summary>
        /// On cancel the form is shown again and the question is never added to the session or sent
        /// to devices.
        /// </summary>
        private void ImpromptuQuestionScreenshotCanceled()
        {
            _messageRouter.HandleMessage(new HideAndShowMainFormMessage { show = true });
            _messageRouter.HandleMessage(new ImpromptuQuestionStartCanceled());
        }

        /// <summary>
        /// Stores both the file path and its Base64 copy, so the image stays available to the
        /// question even without the temp file.
        /// </summary>
        private void ImpromptuQuestionScreenshotReady(string captureFileName)
        {
            _currentStartingImpromptuQuestion.getQuestionDefinition().QuestionExtContent = captureFileName;
            _currentStartingImpromptuQuestion.getQuestionDefinition().questionEmbedded = BaseImageUtils.FilenameToBase64(_currentStartingImpromptuQuestion.getQuestionDefinition().QuestionExtContent);
            _messageRouter.HandleMessage(new HideAndShowMainFormMessage { show = true });

            //continue with normal start work
            ContinueStartRegularQuestion(_currentStartingImpromptuQuestion);
        }


        /// <summary>
        /// Fills in a question's content before it starts: image questions get a fresh video frame,
        /// the rest open the content viewer on their definition.
        /// </summary>
        private FlowQuestion CompleteTagQuestion(FlowQuestion question)
        {
            // qd refers to the same definition object the steps below change, so setting it back
            // later keeps these changes.
            FlowQuestionDefinition qd = question.getQuestionDefinition();

            if (question.getQuestionDefinition().QuestionExtContentType == FlowContentType.Image)
            {
                _messageRouter.HandleMessage(new HideAndShowMainFormMessage { show = false });
                Bitmap capture = null;
                IVideoFeedSource videoFeed = ApplicationContainer.Instance.ResolveConcrete<IVideoFeedSource>();
                Log.Debug("CompleteTagQuestion -> CaptureVideoFrame (thread=" + Thread.CurrentThread.ManagedThreadId + ")");
                capture = videoFeed.CaptureVideoFrame();
                // The temp name is built by plain concatenation, so temp_folder has to end with a
                // path separator for the file to land inside it.
                string tempFile = FlowBaseConfig.temp_folder + Path.GetRandomFileName() + ".png";

                while (File.Exists(tempFile))
                {
                    tempFile = FlowBaseConfig.temp_folder + Path.GetRandomFileName() + ".png";
                }

                capture.Save(tempFile);
                qd.QuestionExtContent = tempFile;
                qd.questionEmbedded = BaseImageUtils.FilenameToBase64(tempFile);

            }

            else
            {

                // Non-image questions open the content viewer for the definition instead of taking
                // a capture.
                _messageRouter.HandleMessage(new EventWindowsContentViewerMessage
                {
                    quest = question.getQuestionDefinition(),
                    Event = EventWindows.Open

                });
            }
            // The main form is shown again on both branches, including when it was not hidden.
            _messageRouter.HandleMessage(new HideAndShowMainFormMessage { show = true });
            // This number is the same as the one ContinueStartRegularQuestion sets next, because
            // the question has not been added yet.
            question.QuestionNumber = currentSession.Questions.Count + 1;
            question.setQuestionDefinition(qd);
            _messageRouter.HandleMessage(new StartTagQuestionMessage());
            
            
            return question;
        }

        #endregion

        #region End Question
        /// <summary>
        /// Ends the current question: the session status reverts, devices are told, the session may
        /// be autosaved and follow-up actions run.
        /// </summary>
        private void EndQuestion()
        {
            // Check.
            FlowQuestion fq = currentQuestion;

            // With no current question there is nothing to end, so the status and devices stay as
            // they are.
            if (fq == null)
                return;

            // Status is reverted before the devices are told: Voting goes back to Ready and any
            // test voting status to TestLoaded.
            if (currentSession.Status == FlowSessionStatus.Voting)
                currentSession.Status = FlowSessionStatus.Ready;

            if (currentSession.Status == FlowSessionStatus.TestQuestionVoting || currentSession.Status == FlowSessionStatus.TestVoting)
                currentSession.Status = FlowSessionStatus.TestLoaded;

            Log.Debug("Ending question..");

            // send message to vpad
            vPadManager.EndQuestion(fq);
            flowDeviceManager.EndQuestion(fq);
            Log.Debug("Ending question finished!");

            // Autosave is skipped while a test is loaded, so test questions only reach disk
            // through other saves.
            if (FlowBaseConfig.Auto_Save_Enabled && currentSession.Status != FlowSessionStatus.TestLoaded)
            {
                // Locking the questions list keeps it from changing while AutoSaveSession runs.
                lock (currentSession.Questions)
                    AutoSaveSession();
            }

            _messageRouter.HandleMessage(new QuestionEndProcessMessage());
            // Follow-up actions run only after the end-process message has been sent.
            ActionsAfterQuestionEnd(fq);

        }

        /// <summary>
        /// A prepared question takes priority over auto-advance: when one exists the ended
        /// question's AutoAdvance is ignored.
        /// </summary>
        public void ActionsAfterQuestionEnd(FlowQuestion question)
        {
            if (prepareCurrentQuestion != null)
            {
                //When a question is prepared it has the status READY, but 
                //the question ends and it should't be READY anymore
                this.currentSession.Status = FlowSessionStatus.Ready;
                //When a question is prepared it could have auto-start or not
                if (prepareCurrentQuestion.getQuestionDefinition().AutoStart)
                {
                    //Check if the question was already answered
                    if (AlreadyAsked(prepareCurrentQuestion.getQuestionDefinition().Stem))
                    {
                        _messageRouter.HandleMessage(new SetMinimizedPrepareQuestionMessage() { question = prepareCurrentQuestion });
                    }
                    else
                    {
                        // Starting goes through a message rather than a direct StartQuestion call.
                        _messageRouter.HandleMessage(new QuestionStartMessage() { question = prepareCurrentQuestion });
                    }

                }
                else
                {
                    _messageRouter.HandleMessage(new SetMinimizedPrepareQuestionMessage() { question = prepareCurrentQuestion });
                }

            }


            //When From powerpoint
            else if (question != null && question.getQuestionDefinition() != null && question.getQuestionDefinition().AutoAdvance)
            {
                
                switch (question.QuestionSource)
                {
                    case FlowQuestionSource.PPT:
                        // PowerPoint is brought to the foreground only when the office
                        // capabilities include PPT import; the 400 ms sleep follows only that
                        // activation.
                        if (ApplicationContainer.Instance.ResolveConcrete<IOfficeUtils>().GetOfficeCapabilities().Contains(FlowCapabilities.ImportFromPPT))
                        {
                            ApplicationContainer.Instance.ResolveConcrete<IOfficeUtils>()
                                .SetForegroudWidowActiveAplication("POWERPNT");
                            Thread.Sleep(400);
                        }
                        break;
                    case FlowQuestionSource.WORKSPACE:
                        // Workspace questions move the workspace to its next page; other sources
                        // do nothing on auto-advance.
                        ApplicationContainer.Instance.ResolveConcrete<WorkspaceController>()
                                .AdvanceWorkspacePage();
                        break;
                    default: break;
                }
            }
        }

        #region Graphic QuestionStatUpdate
        /*****************************************************************************
         * This function has the proper visual timer update
         *****************************************************************************/
        public void UpdateQuestionStats(Object source, ElapsedEventArgs e)
        {
            // The countdown runs under the configured language: a code of two characters or fewer
            // is first looked up in fromAmbiguougToDisambiguated to get a full culture name.
            string currentCultureCountDown = FlowBaseConfig.IsoLenguage;
            if(currentCultureCountDown.Length <= 2)
            {
                currentCultureCountDown = LocalizationUtils.fromAmbiguougToDisambiguated[ FlowBaseConfig.IsoLenguage];
            }
            // This method sets the culture of whichever thread calls it on each run.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(currentCultureCountDown);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(currentCultureCountDown);

            // While TeacherAtention is set the tick is skipped entirely: neither counter moves and
            // no update is sent.
            if (FlowBaseConfig.TeacherAtention)
                return;

            // During test voting the shared test clock is counted down and shown as the question
            // time, so every question in the test shares one remaining time.
            if (currentSession.Status == FlowSessionStatus.TestVoting)
            {
                testTime = testTime - segundo;
                elapsedTime = elapsedTime + segundo;
                questiontime = testTime;
            }
            else
            {
                // For a single question, each tick takes segundo off the remaining time and adds
                // it to the elapsed time.
                questiontime = questiontime - segundo;
                elapsedTime = elapsedTime + segundo;
            }
            //Send message to show the question with the timeClock updated
            _messageRouter.HandleMessage(new QuestionStatsUpdateMessage { question = currentQuestion, launchTime = questiontime, elapsedTime = elapsedTime });

        }
        #endregion

        #endregion

        #region Clear 
        /*****************************************************************************
         * This function is for clearing the session questions
         *****************************************************************************/
        public void ClearQuestions()
        {
            // The session is marked unsaved after clearing so the cleared state is not treated as
            // an already saved session.
            currentSession.RemoveAllQuestions();
            // to avoid reloading of a exported session
            FlowBaseConfig.SessionSaved = false;
        }
        #endregion

        #region Review Capabilities
        /// <summary>
        /// Returns true when the question cannot start because its type is disabled in Capability;
        /// only constructed, multiple select, numeric and short answer types are checked.
        /// </summary>
        public Boolean ReviewCapabilities(FlowQuestion question)
        {
            switch (question.getQuestionDefinition().QuestionType)
            {
                case QuestionType.ConstructedResponse:
                    if (!Capability.CoQuestions)
                    {
                        return true;
                    }
                    else
                    {
                        // Constructed questions that are allowed also run the device check, which
                        // may only warn; it never blocks the start.
                        CheckConstructedCapableDevices();
                    }
                    break;
                case QuestionType.MultipleSelect:
                    if (!Capability.MaQuestions)
                    {
                        return true;
                    }
                    break;
                case QuestionType.Numeric:
                    if (!Capability.NuQuestions)
                    {
                        return true;
                    }
                    break;
                case QuestionType.ShortAnswer:
                    if (!Capability.StQuestions)
                    {
                        return true;
                    }
                    break;
                default:
                    {
                        // Unlisted question types are always allowed.
                        return false;
                    }
            }
            return false;
        }
        #endregion

        #region Message Handlers
        /*****************************************************************************
         * the "brain" handling response messages (example: SessionController)
         *****************************************************************************/
        public void HandleDeleteResultsMessage(DeleteResultsMessage msg)
        {
            // Does the same thing as ClearQuestions, for a delete-results message.
            currentSession.RemoveAllQuestions();
            // to avoid reloading of a exported session
            FlowBaseConfig.SessionSaved = false;
        }

        public void HandleQuestionStatisticsUpdateEditQuestionMessage(QuestionStatisticsUpdateEditQuestionMessage msg)
        {
            // An edited question replaces currentQuestion only while voting; in other statuses the
            // edit is ignored here.
            if (currentSession.Status == FlowSessionStatus.Voting)
                this.currentQuestion = msg.updatedQuestion;
        }

        public void HandleTestLoadMessage(TestLoadMessage msg)
        {
            // The file dialog shows PowerPoint filters only when PPT import is available; the fll
            // filter is always added.
            FlowFileFilterType fft = new FlowFileFilterType();
            string windowTitle = this._rm.GetString("main_load_test_bff_window_title");

            fft.filterTypes = new List<FlowFileFilterType.FlowFileFilterTypes>();

            if (FlowBaseConfig.ImportFromPPTAvailable)
            {
                fft.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.ppt);
                fft.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.pptFull);
            }
            
            fft.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.fll);

            BrowseForFileConfig bffc = new BrowseForFileConfig(windowTitle, String.Empty, fft, false, String.Empty);

            // Windows stay blocked until ImportFrom_BrowseFileCallback runs, which unblocks them
            // first thing.
            this.BlockWindows();
            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(bffc, this.ImportFrom_BrowseFileCallback);
        }

        public void ImportFrom_BrowseFileCallback(String responseFile)
        {
            this.UnblockWindows();

            // A cancelled dialog returns null or empty, so nothing is loaded and the spinner is
            // not opened.
            if (String.IsNullOrEmpty(responseFile)) return;

            _messageRouter.HandleMessage(new OpenClosePopPupSpinnerLoadingTestMessage { Open = true });

            // The extension is matched as a substring anywhere in the path, and the PowerPoint
            // check runs first, so a path containing ".ppt" anywhere goes to PowerPoint import.
            if (responseFile.Contains(".xppt") || responseFile.Contains(".ppt"))
            {
                // The false argument is passed through to the PPT importer together with the OK
                // and KO callbacks.
                ApplicationContainer.Instance.ResolveConcrete<IImportPPTUtils>().ImportFromPPT(responseFile,
                                                            this.ImportFromPPT_LoadTestCallback_Ok,
                                                            this.ImportFromPPT_LoadTestCallback_Ko,false);
            }

            else if (responseFile.Contains(".fll"))
            {
               this.LoadTestFile(responseFile);
            }
        }



        public void ImportFromPPT_LoadTestCallback_Ok(FlowTestDefinition testDefinition)
        {
            // The PowerPoint import gets the current time as its creation date before its images
            // are prepared.
            testDefinition.CreationDate = System.DateTime.Now;
            prepareEmbeddedResources(testDefinition);
            // Status becomes TestLoaded before the test is announced, so StartTest accepts it when
            // the test window starts it.
            currentSession.ChangeStatusToTestLoaded();
            _messageRouter.HandleMessage(new TestReadyMessage { test = testDefinition });
            _messageRouter.HandleMessage(new EventWindowsTestMessage { Event = EventWindows.Open });
            _messageRouter.HandleMessage(new OpenClosePopPupSpinnerLoadingTestMessage { Open = false });   
        }

        public void ImportFromPPT_LoadTestCallback_Ko(FlowErrorCodes errorCode)
        {
            // Both failure paths close the spinner before showing the error.
            _messageRouter.HandleMessage(new OpenClosePopPupSpinnerLoadingTestMessage { Open = false });
            _messageRouter.HandleMessage(new MainShowGenericErrorMessage(errorCode));
        }

        /// <summary>
        /// This method launches the importation of the test file from the xml file
        /// used for flowtest 3.0
        /// </summary>
        /// <param name="filePath">FLL file path</param>
        public void LoadTestFile(string filePath)
        {
            // The import finishes through one of the two callbacks below, which close the spinner
            // the browse callback opened.
            ImportFlowTestUtils.ImportFromFlowTest(filePath, this.LoadTestFileCallback_ok, this.LoadTestFileCallback_ko);
        }

        /// <summary>
        /// OK callback for import flowll processss
        /// </summary>
        /// <param name="newLoadedTest">Result of flowll file importation</param>
        public void LoadTestFileCallback_ok(FlowTestDefinition newLoadedTest)
        {
            // Embedded images are written to temp files before the test is stored in loadedTest
            // and announced.
            prepareEmbeddedResources(newLoadedTest);
            this.loadedTest = newLoadedTest;
            this.currentSession.ChangeStatusToTestLoaded();
            _messageRouter.HandleMessage(new TestReadyMessage { test = newLoadedTest }); 
            _messageRouter.HandleMessage(new EventWindowsTestMessage { Event = EventWindows.Open });
            _messageRouter.HandleMessage(new OpenClosePopPupSpinnerLoadingTestMessage { Open = false });
        }

        /// <summary>
        /// KO callback for import flowll process
        /// </summary>
        /// <param name="errorCode">Error from FlowErrorCodes</param>
        public void LoadTestFileCallback_ko(FlowErrorCodes errorCode)
        {
            _messageRouter.HandleMessage(new OpenClosePopPupSpinnerLoadingTestMessage { Open = false });
            _messageRouter.HandleMessage(new MainShowGenericErrorMessage(errorCode));
        }

        /// <summary>
        /// Gives each image question a temp file made from its Base64 content, replacing
        /// QuestionExtContent with that path.
        /// </summary>
        private void prepareEmbeddedResources(FlowTestDefinition td)
        {

            foreach (FlowQuestionDefinition qd in td.QuestionDefinitions)
            {
                // Image questions without embedded data keep their existing QuestionExtContent.
                if (qd.QuestionExtContentType == FlowContentType.Image && qd.questionEmbedded != null)
                {
                    qd.QuestionExtContent = BaseImageUtils.Base64ToTempImageFile(qd.questionEmbedded, FlowBaseConfig.temp_folder);
                }

            }
        }
        #endregion

        #region Testing

        /// <summary>
        /// Starts a loaded test: each definition is cloned into a new session question, images and
        /// videos are prepared, and device work runs on a new thread.
        /// </summary>
        private void StartTest(FlowTestDefinition test)
        {
            // A test can only start from TestLoaded status; otherwise a warning is shown and
            // nothing changes.
            if (currentSession.Status != FlowSessionStatus.TestLoaded)
            {
                notificationCenter.ShowMessage("sc_notification_can_start_test", 3, notificationCenter.WARN_ICON, NotificationType.System, (int)DateTime.Now.TimeOfDay.TotalSeconds);
                return;
            }

            currentSession.ChangeStatusToTestVoting();

            // set test time
            testTime = test.Time;
            elapsedTime = new TimeSpan();

            _messageRouter.HandleMessage(new ShowSendingToDevicesMessage());

            // handle image qdef thing
            List<string> internalIds = new List<string>();
            string buffer = null;
            // currentTest is rebuilt from clones, so the loaded definition itself is never changed
            // by the preparation below.
            currentTest = new FlowTestDefinition();
            foreach (FlowQuestionDefinition qd in test.QuestionDefinitions)
            {
                FlowQuestion q = new FlowQuestion();
                q.TestId = test.TestId;
                q.QuestionSource = FlowQuestionSource.Test;
                FlowQuestionDefinition qdAux = new FlowQuestionDefinition();
                // Changes go to the clone qdAux, while the checks below read the original qd.
                qdAux = qd.Clone();
                // prepare only one image for several questions
                if (qd.QuestionType == QuestionType.MultipleChoice &&
                    string.IsNullOrEmpty(qd.QuestionExtContent))
                {
                    qdAux.QuestionExtContent = FlowBaseConfig.DefaultConstructedImage;
                    qdAux.QuestionExtContentType = FlowContentType.Image;
                }

                // A valid remote image URL is downloaded into tempImageFile; QuestionExtContent
                // keeps the URL.
                if (qd.QuestionExtContentType == FlowContentType.ImageURL && //if has url image
                    !string.IsNullOrWhiteSpace(qd.QuestionExtContent) && URLUtils.IsValidURLUsingRegEx(qd.QuestionExtContent) //if the url is a valid remote direction
               )
                {
                    qdAux.tempImageFile = BaseImageUtils.UrlRemoteImageToTempImageFile(qd.QuestionExtContent); //download it in case it wasnt already oustside the questiondefinition
                }
                // An embedded image is turned into a file only when the original definition has no
                // tempImageFile yet.
                if (qd.QuestionExtContentType == FlowContentType.Image && //if has image
                   !string.IsNullOrEmpty(qd.questionEmbedded) && //with embedded image
                   string.IsNullOrEmpty(qd.tempImageFile) //and also without the url vesion, we still need the url the most, so we will override it
                   )
                {
                    string embeddedFileName = BaseImageUtils.Base64ToTempImageFile(qd.questionEmbedded);
                    qdAux.QuestionExtContent = Path.GetFullPath(embeddedFileName);//it even checks that it exists
                    // Once the image is on disk its Base64 copy is dropped from the clone.
                    qdAux.questionEmbedded = null; //no need for encrypted embedded file
                }


                if (qd.QuestionExtContentType == FlowContentType.VideoURL)
                {
                    // Only content containing "http" is reduced to its YouTube ID; other video
                    // content is kept as is.
                    if (qd.QuestionExtContent != null && qd.QuestionExtContent.Contains("http"))
                    {
                        qdAux.QuestionExtContent = URLUtils.GetYouTubeID(qd.QuestionExtContent);
                    }
                }

                q.setQuestionDefinition(qdAux);

                // Questions are numbered after those already in the session: with 2 existing
                // questions, a three-question test gets numbers 3, 4 and 5.
                q.QuestionNumber = currentSession.Questions.Count + 1;
                internalIds.Add(q.getQuestionDefinition().InternalId);
                currentTest.QuestionDefinitions.Add(qdAux);
                currentSession.Questions.Add(q);

                // buffer collects the question types in order as a comma-separated list, for
                // example "MultipleChoice, Numeric", for the statistics event.
                if (buffer == null)
                    buffer = q.getQuestionDefinition().QuestionType.ToString();
                else
                    buffer += ", " + q.getQuestionDefinition().QuestionType.ToString();
            }

            // The test's metadata and options are copied by hand, as the new currentTest starts
            // empty.
            currentTest.TestId = test.TestId;
            currentTest.Author = test.Author;
            currentTest.Source = test.Source;
            currentTest.Description = test.Description;
            currentTest.Time = test.Time;
            currentTest.Title = test.Title;
            currentTest.TestModels = test.TestModels;
            currentTest.ShuffleQuestions = test.ShuffleQuestions;
          
            FlowBaseConfig.SessionSaved = false;
            StatsManager.trackEvent("Test", "Start", buffer);
            // The internal IDs are kept in a field for the start work thread, in the same order as
            // the questions.
            _internalIdsForDM = internalIds;
            currentSession.prepareNewTestStats(currentTest);

            // Test statistics are set up before the worker thread starts, which again copies the
            // caller's CurrentCulture into both culture settings.
            new Thread(DoStartTestWork) { CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture, CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture }.Start();
        }
        #endregion

    }
}
