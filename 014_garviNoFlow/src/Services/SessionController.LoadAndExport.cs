/*
 * Loads saved and downloaded homework sessions into the controller and runs the save-dialog flows
 * for HTML, Excel and test exports, alongside a few message handlers. Each dialog flow blocks
 * windows, opens a browse dialog and hands a callback that unblocks them, treats an empty path as
 * cancel, then starts a worker thread carrying the caller's culture. Loads deserialize a DTO
 * through FlowSessionTranslator, renumber questions, rebind responses to participants, install the
 * session and then either hand off to the vPad or device managers or call doLoadSessionOperations.
 * The flags isloadSession and isHomeworkLoad, and the export callbacks kept in fields, connect
 * each start step to its later step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;
using FlowDomain;
using FlowDomainDTO;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using System.Linq;

namespace garviNo.Flow.Services
{
    public partial class SessionController
    {
        /// <summary>
        /// Handles the chosen load file; a null or empty path counts as a cancel and only posts
        /// ImpromptuQuestionStartCanceled.
        /// </summary>
        private void LoadSessionBrowseFileCallback(string responseFile)
        {
            // Unblocking comes before the cancel check so that both the cancel and the success
            // paths release the windows.
            UnblockWindows();

            if (string.IsNullOrEmpty(responseFile))
            {
                _messageRouter.HandleMessage(new ImpromptuQuestionStartCanceled());
                return;
            }

            using (FileStream fs = new FileStream(responseFile, FileMode.Open, FileAccess.Read))
            {
                // The file is read straight into the MemoryStream's internal buffer after sizing
                // it to the file length, so the stream position stays at 0 for the deserializer.
                // The FileStream is disposed when the using block ends, but mStream lives on in
                // the worker.
                MemoryStream mStream = new MemoryStream();
                mStream.SetLength(fs.Length);
                fs.Read(mStream.GetBuffer(), 0, (int)fs.Length);

                //// this will execute the loadsession on a separate thread, thus freeing up the main thread so that the activation window can execute
                System.Threading.Thread t = new Thread(() =>
                {
                    doLoadSessionWork(mStream);
                });
                // The worker takes the caller's CurrentCulture for both its CurrentCulture and its
                // CurrentUICulture.
                t.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                t.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                t.Start();
            }
        }

        /// <summary>
        /// Runs on the worker thread that LoadSessionBrowseFileCallback starts, and only that
        /// thread uses the stream.
        /// </summary>
        private void doLoadSessionWork(MemoryStream mStream)
        {
            // Closes all event windows first and then moves to the sending page, flagged as a
            // session load.
            _messageRouter.HandleMessage(new EventwindowsCloseAllWindowsMessage());

            _messageRouter.HandleMessage(new GotoPageWindowsSendingMessage() { loadSession = true});

            FlowBaseConfig.AllowAnonUsers = true;

            FlowSession session = null;

            //// this is needed to set the question numbers and anwer internal ids
            int questionNumber = 1;
            int internalId = 1;
            // Both counts are read from the session that is still registered, before the loaded
            // one replaces it. They therefore reflect the previous session's participants and
            // decide which managers get LoadSession at the end.
            int numberOfParticipantsWithVpad = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetNumberOfParticipantsWithVpad();
            int numberOfParticipantsNoVpad = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetNumberOfParticipantsNoVpad();

            var translator = new FlowSessionTranslator();
            // Deserialization runs on this worker and ends before the check below. On any
            // failure the session stays null and the method returns after showing the error.
            new Action(() =>
            {
                try
                {
                    FlowSessionDTO dto = FlowBaseDTO.MemoryStreamToFlowEntity<FlowSessionDTO>(mStream);
                    session = translator.RestoreEntity(dto);
                }
                catch (Exception)
                {
                    // On a failed read, the participant list is refreshed, the view returns to the
                    // launch page and a file error is shown.
                    _messageRouter.HandleMessage(new LoadsessionAndRefreshParticipantsListMessage());
                    _messageRouter.HandleMessage(new BacktoQuestionLaunchPage());
                    _messageRouter.HandleMessage(new MainShowGenericErrorMessage(FlowErrorCodes.FileError));
                }
            }).Invoke();

            if (session == null)
            {
                return;
            }

            // Questions are renumbered 1..n in file order, and randomizedAnswers starts at false
            // again for each question.
            foreach (FlowQuestion q in session.Questions)
            {
                q.QuestionNumber = questionNumber;
                questionNumber++;
                bool randomizedAnswers = false;
                foreach (FlowResponse resp in q.StudentResponses)
                {
                    // Each response is pointed at the session's own participant with the same
                    // StudentId and then re-registered, so the per-participant responses refer to
                    // the loaded participant objects.
                    resp.TeachingSessionStudent = session.GetParticipantByStudentId(resp.TeachingSessionStudent.Student.StudentId);
                    //// set the response refering the participant correct in the particpants dictionary
                    q.AddOrUpdateResponseByStudent((FlowParticipant)resp.TeachingSessionStudent, resp.Response, resp.TimeToResponse, false, ref randomizedAnswers);
                }
                // internalId is never incremented inside the answer loop, so every answer of a
                // question gets the same id: "0" for TrueFalse and "1" for any other type. For
                // example, a TrueFalse question with two answers gets "0","0", and a following
                // choice question gets "1" for each answer. The reset after the loop restores 1
                // for the next question.
                if (q.getQuestionDefinition().QuestionType == QuestionType.TrueFalse)
                {
                    internalId = 0;
                }
                foreach (FlowAnswer a in q.getQuestionDefinition().Answers)
                {
                    a.InternalId = internalId.ToString();
                }
                internalId = 1;
            }

            // Both matching checks run after responses are rebound and before the participant
            // count is recorded.
            CheckMatchingByDeviceId();
            CheckMatchingByStudentId();

            NumberOfParticipants = session.Participants.Count;
            session.setlastNumberOfParticipants(NumberOfParticipants);

            // The session is set on the container-resolved controller and on this instance.
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession = session;
            currentSession = session;
            // Stays true until doLoadSessionOperations consumes it.
            isloadSession = true;
            currentSession.Status = FlowSessionStatus.Ready;
            FlowBaseConfig.SessionSaved = false;
            _messageRouter.HandleMessage(new LoadsessionAndRefreshParticipantsListMessage());

            // Here doLoadSessionOperations runs directly only when the previous session had no
            // participants without a vPad.
            if (numberOfParticipantsWithVpad > 0)
            {
                vPadManager.LoadSession();
            }
            if (numberOfParticipantsNoVpad > 0)
            {
                flowDeviceManager.LoadSession();
            }
            else
            {
                doLoadSessionOperations();
            }

        }

        /// <summary>
        /// Homework counterpart of doLoadSessionWork, run on the thread that
        /// HandleSessionLoadHomeWorkMessage starts. It caps and anonymizes participants, normalizes
        /// question content and drops unusable responses before installing the session.
        /// </summary>
        private void doLoadHomeworkWork(MemoryStream mStream)
        {
            _messageRouter.HandleMessage(new EventwindowsCloseAllWindowsMessage());

            FlowBaseConfig.AllowAnonUsers = true;

            FlowSessionTranslator translator = new FlowSessionTranslator();
            FlowSession session = null;

            //// this is needed to set the question numbers and anwer internal ids
            int questionNumber = 1;
            int internalId = 1;
            // As in doLoadSessionWork, these counts come from the session being replaced, not the
            // homework file.
            int numberOfParticipantsWithVpad = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetNumberOfParticipantsWithVpad();
            int numberOfParticipantsNoVpad = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetNumberOfParticipantsNoVpad();

            try
            {
                FlowSessionDTO dto = FlowBaseDTO.MemoryStreamToFlowEntity<FlowSessionDTO>(mStream);
                session = translator.RestoreEntity(dto);
            }
            catch (Exception)
            {
                _messageRouter.HandleMessage(new LoadsessionAndRefreshParticipantsListMessage());
                _messageRouter.HandleMessage(new BacktoQuestionLaunchPage());
                _messageRouter.HandleMessage(new MainShowGenericErrorMessage(FlowErrorCodes.FileError));
            }
            // After a deserialization error, session is still null and nothing further changes.
            if (session == null)
            {
                return;
            }
            int mymax = ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().MaxHomeworkDownloads;
            // Keeps the smaller of the licence limit and the file's participant count. With a
            // limit of 30 and 45 participants in the file, the first 30 are kept; with a limit of
            // 50, all 45 are kept.
            int maxnewgroup = mymax < session.Participants.Count ? mymax : session.Participants.Count;

            List<ITeachingSessionStudent> newparticipants = new List<ITeachingSessionStudent>();
            // Kept participants get 1-based InternalIds in file order and are marked anonymous and
            // visible.
            for (int accum = 0; accum < maxnewgroup; accum++)
            {
                ((FlowParticipant)session.Participants[accum]).InternalId = accum + 1;
                ((FlowParticipant)session.Participants[accum]).IsAnonymous = true;
                ((FlowParticipant)session.Participants[accum]).IsVisible = true;

                //// Check if any other participant has the same device id
                foreach (ITeachingSessionStudent part in newparticipants.Where(part => ((FlowParticipant)part).FlowDevice.DeviceId == ((FlowParticipant)session.Participants[accum]).FlowDevice.DeviceId))
                {
                    //// Join device id and student id
                    ((FlowParticipant)session.Participants[accum]).FlowDevice.DeviceId += " " + ((FlowParticipant)session.Participants[accum]).getStudent().StudentId;
                }
                // A participant whose DeviceId equals that of an earlier kept one gets its
                // StudentId appended. For example, two participants on device "A" with students
                // "s1" and "s2" end up as "A" and "A s2".
                newparticipants.Add(session.Participants[accum]);
            }

            // Reports the number of kept participants, not the number in the file.
            StatsManager.trackEvent("Homework", "Download", newparticipants.Count.ToString());

            //// set the new participants
            session.Participants = newparticipants;

            foreach (FlowQuestion q in session.Questions)
            {
                //// Question Images
                FlowQuestionDefinition qq = q.getQuestionDefinition();
                // Content and stem are both passed through URLUtils.DecodeEncodeForVpad before any
                // other checks.
                qq.QuestionContent = URLUtils.DecodeEncodeForVpad(qq.QuestionContent);
                qq.Stem = URLUtils.DecodeEncodeForVpad(qq.Stem);

                q.QuestionNumber = questionNumber;
                questionNumber++;

                // An image hosted on the selected homework server is downloaded to a temporary
                // local file and marked as image content. A question without one may carry no
                // content at all (a test file leaves an empty one out).
                if (qq.QuestionExtContent != null && qq.QuestionExtContent.StartsWith(FlowBaseConfig.SelectedHomeWorkServerUrl))
                {
                    qq.QuestionExtContent = BaseImageUtils.UrlRemoteImageToTempImageFile(qq.QuestionExtContent);
                    qq.QuestionExtContentType = FlowContentType.Image;
                }

                /// If is a constructed question and no image, we set a blank one for the window
                if (qq.QuestionType == QuestionType.ConstructedResponse && String.IsNullOrEmpty(qq.QuestionExtContent))
                {
                    qq.QuestionExtContent = FlowBaseConfig.DefaultConstructedImage;
                    qq.QuestionExtContentType = FlowContentType.Image;
                }
                // Unlike a normal load, answers here get sequential ids starting at 0, or at 1 for
                // Numeric questions. A four-answer choice question gets "0".."3", and a two-answer
                // Numeric question gets "1","2".
                internalId = 0;
                if (qq.QuestionType == QuestionType.Numeric)
                {
                    internalId = 1;
                }
                foreach (FlowAnswer a in qq.Answers)
                {
                    a.InternalId = internalId.ToString();
                    internalId++;
                }

                // Rebinds each response to the kept participant with the same StudentId. A
                // response whose student was cut by the licence cap keeps its old participant and
                // is removed in the next pass. Teacher comments are cleared on all responses.
                foreach (FlowResponse resp in q.StudentResponses)
                {
                    //// set the response refering the participant correct in the particpants dictionary
                    foreach (FlowParticipant part in session.Participants.Cast<FlowParticipant>().Where(newpart => ((FlowParticipant)resp.TeachingSessionStudent).getStudent().StudentId == newpart.getStudent().StudentId))
                    {
                        resp.TeachingSessionStudent = part;
                    }
                    resp.TeacherComment = String.Empty;
                }
            }

            // Declared once, so unlike a normal load the flag carries across all questions.
            bool randomizedAnswers = false;

            foreach (FlowQuestion q in session.Questions)
            {
                //// if a participant is present in a response but not in the download list
                List<FlowResponse> removeResponses = new List<FlowResponse>();

                // This pass drops responses from students outside the kept list, and responses
                // with neither an answer nor a comment. It re-registers the rest.
                foreach (FlowResponse resp in q.StudentResponses)
                {
                    string studentId = ((FlowParticipant)resp.TeachingSessionStudent).getStudent().StudentId;

                    if (!_checkParticipant(studentId, session.Participants))
                    {
                        ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SessionController)).Debug("removed participant response studentId-> " + studentId);
                        removeResponses.Add(resp);
                        continue;
                    }

                    if (string.IsNullOrEmpty(resp.Response) && string.IsNullOrEmpty(resp.Comment))
                    {
                        ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SessionController)).Debug("removed participant response studentId-> " + studentId);
                        removeResponses.Add(resp);
                        continue;
                    }
                    if (q.getQuestionDefinition().QuestionType == QuestionType.TrueFalse)
                    {
                        // TrueFalse answers are upper-cased before being re-registered.
                        resp.Response = resp.Response.ToUpper();
                    }

                    q.AddOrUpdateResponseByStudent((FlowParticipant)resp.TeachingSessionStudent, resp.Response, resp.TimeToResponse, false, ref randomizedAnswers);

                }


                // The removals are collected and applied only after the loop, so StudentResponses
                // is not changed while it is being enumerated.
                if (removeResponses.Count <= 0) continue;

                foreach (FlowResponse rsp in removeResponses)
                {
                    q.StudentResponses.Remove(rsp);
                }
            }

            isloadSession = true;
            // Both flags are set so that doLoadSessionOperations knows it is finishing a homework
            // load.
            isHomeworkLoad = true;

            NumberOfParticipants = session.Participants.Count;
            session.setlastNumberOfParticipants(NumberOfParticipants);
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession = session;
            currentSession = session;
            _messageRouter.HandleMessage(new LoadsessionAndRefreshParticipantsListMessage());

            currentSession.Status = FlowSessionStatus.Ready;
            FlowBaseConfig.SessionSaved = false;

            // Same hand-off as a normal load: the device manager runs if there were participants
            // without a vPad, and otherwise doLoadSessionOperations runs here.
            if (numberOfParticipantsWithVpad > 0)
            {
                vPadManager.LoadSession();
            }
            if (numberOfParticipantsNoVpad > 0)
            {
                flowDeviceManager.LoadSession();
            }
            else
            {
                doLoadSessionOperations();
            }

        }

        /// <summary>
        /// Check if the participant is present in the session
        /// </summary>
        /// <param name="studentId"></param>
        /// <param name="participants"></param>
        /// <returns></returns>
        private bool _checkParticipant(string studentId, List<ITeachingSessionStudent> participants)
        {
            // Returns false for an empty list. Equality uses string.CompareTo, which is
            // culture-sensitive and follows the culture copied onto the worker thread.
            return participants.Cast<FlowParticipant>().Any(participant => participant.getStudent().StudentId.CompareTo(studentId) == 0);
        }

        /// <summary>
        /// Finishes a load after the managers have run. The isloadSession guard makes every call
        /// after the first one for the same load do nothing.
        /// </summary>
        public void doLoadSessionOperations()
        {
            if (!isloadSession)
            {
                return;
            }

            isloadSession = false;

            // Returns to the launch page and tells it whether the load was homework.
            _messageRouter.HandleMessage(new BacktoQuestionLaunchPage() { IsHomeworkLoad = isHomeworkLoad });
            if (isHomeworkLoad)
            {
                int max = ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().MaxHomeworkDownloads;
                // For example, a licence limit of 10 with a threshold of 20 shows the advice with
                // 10 and the already capped participant count.
                if (max < FlowBaseConfig.ShowHwAdviceOnLimitLowerThan) //if you cannot load the whole session
                {
                    _messageRouter.HandleMessage(new ShowHomeworkLimitAdviceMessage(max, this.currentSession.Participants.Count));
                }
                // Cleared so that a later normal load is not treated as homework.
                isHomeworkLoad = false;
            }
            else
            {
                _messageRouter.HandleMessage(new EventWindowsSessionManagement() { Event = EventWindows.None }); //para resetear el estado CR103
            }
        }

        #region Auto-Save Handlers

        /// <summary>
        /// Serializes currentSession to an XML stream, keeps it in _tmpString and writes it to the
        /// auto-save folder. The file name depends only on the session's creation time to the
        /// minute, so each auto-save of a session overwrites the same file.
        /// </summary>
        private void AutoSaveSession()
        {
            FlowFileFilterType filterExt = new FlowFileFilterType();
            filterExt.filterTypes = new List<FlowFileFilterType.FlowFileFilterTypes>();
            filterExt.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.fls);
            var translator = new FlowSessionTranslator();
            FlowSessionDTO dto = translator.StoreEntity(currentSession);
            _tmpString = dto.ToXMLMemoryStream(dto);
            string file = FlowBaseConfig.Auto_Save_Folder + System.IO.Path.DirectorySeparatorChar + "Flow_" + currentSession.CreatedTime.ToString("yyyy-MM-dd_HH-mm") + ".fls";
            garviNo.FlowUtils.Services.BaseFileUtils.SaveMemoryStreamToFile(_tmpString, file);
        }

        #endregion

        #region VPad Message Handling

        private void HandleVpadSessionInfoMessage(VpadSessionInfoMessage msg)
        {
            // A null or empty vPad id is shown as "---".
            VpadSessionId = string.IsNullOrEmpty(msg.vPadId) ? "---" : msg.vPadId;
        }
        #endregion

        #region DM Message Handling

        private void HandleDmSessionInfoMessage(DmSessionInfoMessage msg)
        {
            // The raw channel is stored on the session, even when empty. Only the displayed
            // DMChannel falls back to the localized no-channel text.
            currentSession.Channel = msg.Channel;
            DMChannel = string.IsNullOrEmpty(msg.Channel) ? _rm.GetString("mainvm_dm_no_channel") : msg.Channel;
            if (msg.ChannelsAndDevices != null)
            {
                // One tracking event is sent per reported channel/device key.
                foreach (var dev in msg.ChannelsAndDevices)
                {
                    //Track
                    StatsManager.trackEvent("SRS", "Receiver", dev.Key);
                }
            }
        }
        #endregion

        #region focus vpad

        private void HandleTeacherAttentionMessage(TeacherAttentionMessage msg)
        {
            // The vPads are notified first, and then the global TeacherAtention flag is set to
            // match.
            if (msg.blockVpads)
            {
                vPadManager.sendBlockAtencionToTheTeacherMessage();
                FlowBaseConfig.TeacherAtention = true;
            }
            else
            {
                vPadManager.sendUnblockAtencionToTheTeacherMessage();
                FlowBaseConfig.TeacherAtention = false;
            }
        }

        #endregion

        /// <summary>
        /// Runs doLoadHomeworkWork on a worker thread carrying the caller's culture. SessionSaved
        /// is cleared before the thread starts.
        /// </summary>
        public void HandleSessionLoadHomeWorkMessage(SessionLoadHomeWorkMessage msg)
        {
            //// this will execute the loadsession on a separate thread, thus freeing up the main thread so that the activation window can execute
            Thread t = new Thread(() =>
            {
                doLoadHomeworkWork(msg.HomeWorkSession);
            });
            FlowBaseConfig.SessionSaved = false;
            t.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            t.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            t.Start();
        }

        private void HandleCancelProcessMessage(CancelProcessMessage msg)
        {
            // After the last export operation is cancelled, both thread-id markers go back to -1.
            ExportManager.cancelLastOperation();

            lastOperationThreadIdTest = -1;
            lastOperationThreadSaveSession = -1;
        }

        #region Export Methods

        /// <summary>
        /// Answers an Export Message.  Initiates the process of exporting the session to an Html file, by first 
        /// calling a Browse For File Save dialog.  The Browse For File callback starts the actual ExportSessionToHtml
        /// Method in the ExportManager, which ultimately performs the export operations.
        /// </summary>
        public void ExportToHTML(IExport exporter, Action callback, Action aceptcallback)
        {
            // These fields hold whatever the most recent export call set. The browse callback and
            // the worker read them later.
            _exporter = exporter;
            _aceptExportCallback = aceptcallback;
            _endHTMLExportCallback = callback;

            FlowFileFilterType filterExt = new FlowFileFilterType { filterTypes = new List<FlowFileFilterType.FlowFileFilterTypes> { FlowFileFilterType.FlowFileFilterTypes.html } };

            string bHtml_window_title = _rm.GetString("main_exportfile_bHtml_window_title");
            BrowseForFileConfig fileConfig = new BrowseForFileConfig(bHtml_window_title, string.Empty, filterExt, true, string.Empty);

            //// this is needed so that the Application Thread that triggers the Windows method call does not timeout
            BlockWindows();

            // BlockWindows runs before the dialog opens, and ExportToHTMLBrowseFileCallback
            // unblocks the windows when it runs.
            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(fileConfig, ExportToHTMLBrowseFileCallback);
        }

        /// <summary>
        /// Callback to Browse For The file Method
        /// </summary>
        /// <param name="responseFile"></param>
        private void ExportToHTMLBrowseFileCallback(string responseFile)
        {
            UnblockWindows();

            // On cancel, the accept callback is not run; it runs only after a path has been
            // chosen.
            if (string.IsNullOrEmpty(responseFile))
            {
                _messageRouter.HandleMessage(new CloseOrCancelledExportActionMessage());
                return;
            }
            if (_aceptExportCallback != null)
            {
                _aceptExportCallback();
            }
            //// this will execute the Export on a separate thread, thus freeing up the main thread so that the activation window can execute
            Thread thread = new Thread(() =>
            {
                doExportToHtmlWork(responseFile);
            });
            thread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            thread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            thread.Start();
        }

        /// <summary>
        /// Runs on the worker. Tracking and the file-saved message are posted only after
        /// ExportSessionToHtml returns.
        /// </summary>
        public void doExportToHtmlWork(string responseFile)
        {
            //// handle the Application Thread Message
            ExportManager.ExportSessionToHtml(_exporter, _endHTMLExportCallback, responseFile);
            StatsManager.trackEvent("Export", "Session", "HTML");
            _messageRouter.HandleMessage(new SendQuestionOpenFileSavedMessage { file = responseFile });
        }

        /// <summary>
        /// Starts exporting the session results to an Excel file, by first calling a Browse For File Save dialog.
        /// </summary>
        public void ExportSessionResultsToExcel(IExport exporter, Action callback, Action aceptExportCallback)
        {
            // Same pattern as ExportToHTML, but the end callback goes to _endExcelExportCallback.
            _exporter = exporter;
            _endExcelExportCallback = callback;
            _aceptExportCallback = aceptExportCallback;

            FlowFileFilterType filterExt = new FlowFileFilterType { filterTypes = new List<FlowFileFilterType.FlowFileFilterTypes> { FlowFileFilterType.FlowFileFilterTypes.xlsx } };

            string window_title = _rm.GetString("main_exportfile_bExcel_window_title");
            BrowseForFileConfig fileConfig = new BrowseForFileConfig(window_title, string.Empty, filterExt, true, string.Empty);
            BlockWindows();

            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(fileConfig, ExportSessionResultsToExcelBrowseFileCallback);
        }

        private void ExportSessionResultsToExcelBrowseFileCallback(string responseFile)
        {
            UnblockWindows();

            // As with HTML, a cancel posts CloseOrCancelledExportActionMessage and skips the
            // accept callback.
            if (string.IsNullOrEmpty(responseFile))
            {
                _messageRouter.HandleMessage(new CloseOrCancelledExportActionMessage());
                return;
            }

            if (_aceptExportCallback != null)
            {
                _aceptExportCallback();
            }

            //// this will execute the Export on a separate thread, thus freeing up the main thread so that the activation window can execute
            Thread thread = new Thread(() =>
            {
                doExportToExcelWork(responseFile);
            });
            thread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            thread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            thread.Start();
        }

        public void doExportToExcelWork(string responseFile)
        {
            // Tracking and the file-saved message follow the return of ExportSessionToExcel.
            ExportManager.ExportSessionToExcel(_exporter, _endExcelExportCallback, responseFile);
            StatsManager.trackEvent("Export", "Session", "XSLX");
            _messageRouter.HandleMessage(new SendQuestionOpenFileSavedMessage { file = responseFile });
        }
        #endregion

        #region Export Test Messaging

        /// <summary>
        /// Starts saving the questions of the session as a test, by first calling a Browse For File Save dialog.
        /// </summary>
        public void SessionExportTestFlowMessage(string Author, string Title, TimeSpan Time, string Description, string TestId, Action<bool, FlowErrorCodes> callback, Action aceptExportCallback)
        {
            _endTestExportCallback = callback;
            _aceptExportCallback = aceptExportCallback;
            // The test definition is taken from the session's questions before the dialog opens.
            // GetSuggestedFileName reads its Title, so this order is required.
            _testDefinition = currentSession.GetTestDefinitionFromQuestionsInSession();

            FlowFileFilterType responseFilterExt = new FlowFileFilterType();
            responseFilterExt.filterTypes.Add(FlowFileFilterType.FlowFileFilterTypes.fll);
            string bff_title = _rm.GetString("main_save_test_bff_window_title");
            string suggestedName = GetSuggestedFileName();
            BrowseForFileConfig responseBrowseConfig = new BrowseForFileConfig(bff_title, suggestedName, responseFilterExt, true, string.Empty);
            // The test metadata stays in fields until the save work runs, and the cancel path
            // clears it.
            testAuthor = Author;
            testName = Title;
            testTime = Time;
            testDescription = Description;
            testId = TestId;
            BlockWindows();

            ApplicationContainer.Instance.ResolveConcrete<IFileUtils>().BrowseForFile(responseBrowseConfig, SaveTestFileBrowseFileCallback);
        }

        private string GetSuggestedFileName()
        {
            string tempDate;
            // The culture's short date and time are joined, and then slashes become '-', colons
            // ';' and spaces '_'. For example, "a/b/c h:mm" becomes "a-b-c_h;mm".
            tempDate = (DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString()).Replace("/", "-").Replace(":",";").Replace(" ","_");

            var defaultname = "LessonDefinition_" + tempDate;
            var inserttestname = _testDefinition.Title + "_" + tempDate;
            // A null or empty title falls back to the "LessonDefinition_" prefix.
            return string.IsNullOrEmpty(_testDefinition.Title) ? defaultname : inserttestname;
        }

        public void SaveTestFileBrowseFileCallback(string responseFile)
        {
            UnblockWindows();
            // Unlike the HTML and Excel callbacks, this one runs the accept callback before the
            // cancel check, so it fires on cancel too.
            if (_aceptExportCallback != null)
            {
                _aceptExportCallback();
            }

            if (string.IsNullOrEmpty(responseFile))
            {
                _messageRouter.HandleMessage(new CloseOrCancelledExportActionMessage());
                testAuthor = string.Empty;
                testName = string.Empty;
                testId = string.Empty;
                testDescription = string.Empty;
                testTime = new TimeSpan();
                return;
            }

            //User Selected a Save File
            Thread t = new Thread(() =>
            {
                DoExportSessionAsTestWork(responseFile);
            });
            t.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            t.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            t.Start();
            // The worker's managed thread id is recorded after the thread starts;
            // HandleCancelProcessMessage resets it to -1.
            lastOperationThreadIdTest = t.ManagedThreadId;
        }

        #endregion
    }
}
