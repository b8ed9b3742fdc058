/*
 * Handles session, question and test messages and turns device join messages into session
 * participants. Question and test handlers check or change the session status, route follow-up
 * messages through _messageRouter, and move slower work (ending a question or test, unmatching,
 * adding a roster student) onto new threads that copy the caller's culture. A join runs through
 * AddParticipantToSession while holding a lock on currentSession. It looks for the device and the
 * student already in the session, reuses a participant that has earlier answers, allocates a new
 * internal id, applies the user limits, then matches the participant to the roster or makes it
 * anonymous. The fields ParticipantInternalId, _connectionSuccesfull and the participant counters
 * are written during a join and read later in the same call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FlowDomain;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Messages;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;

namespace garviNo.Flow.Services
{
    public partial class SessionController
    {
        /// <summary>
        /// Clears the match on every roster student whose IsMatched equals internalId. Returns true
        /// if at least one student was cleared, and false if none was.
        /// </summary>
        public bool UnMatchStudentNotShow(int internalId)
        {
            bool unmatched = false;
            // IsMatched is compared straight to the int, so students with a null match never pass
            // the filter.
            foreach (var s in currentSession.RosterStudents.Cast<FlowStudent>().Where(s => internalId == s.IsMatched))
            {
                s.IsMatched = null;
                unmatched = true;
            }
            return unmatched;
        }

        // Messages
        private void HandleSessionEndMessage(SessionEndMessage msg)
        {
            EndSession();
        }


        public void SessionRestartMessage(Action callback = null)
        {
            // The session is marked anonymous before the worker starts, so the flag is already set
            // while participants are being unmatched.
            currentSession.isAnonymous = true;
            // The unmatching runs on its own thread, and the optional callback is handed to
            // DoUnmatchAllParticipantWork, so this method returns before that work is done.
            Thread thr = new Thread(new ThreadStart(() => DoUnmatchAllParticipantWork(callback)))
            {
                // Both CurrentCulture and CurrentUICulture on the new thread take the caller's
                // CurrentCulture, so formatting and resource text there follow it.
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            };
            thr.Start();
        }

        private void HandleQuestionStartMessage(QuestionStartMessage msg)
        {
            // With no participants the message is ignored, and nothing is started or reported.
            if (currentSession.Participants.Count > 0)
            {
                // A message without a question falls back to the question prepared earlier. When
                // both are null, question is null and the next line dereferences it.
                FlowQuestion question = (msg.question == null && prepareCurrentQuestion != null) ? prepareCurrentQuestion : msg.question;
                // Questions with file content are not started. An error is shown and the normal
                // end-of-question path runs, which resets the status and stops the countdown.
                if (question.getQuestionDefinition().QuestionExtContentType == FlowContentType.File)
                {
                    _messageRouter.HandleMessage(new MainShowGenericErrorMessage(FlowErrorCodes.FileError));
                    QuestionEndMessage();
                }
                else
                {
                    StartQuestion(question, msg.usePartialScreenshot);
                    // The prepared question is cleared only after a successful start, so it is
                    // still available if a file question was refused.
                    prepareCurrentQuestion = null;
                }
            }
        }

        /// <summary>
        /// Same start or refuse logic as HandleQuestionStartMessage, except the question is passed
        /// in directly. On start it also records the question's MaxTime and makes it
        /// currentQuestion.
        /// </summary>
        private void LaunchAndQuestionStart(FlowQuestion q)
        {
            if (currentSession.Participants.Count > 0)
            {
                if (q.getQuestionDefinition().QuestionExtContentType != FlowContentType.File)
                {
                    StartQuestion(q, false);
                    questiontime = q.getQuestionDefinition().MaxTime;
                    currentQuestion = q;
                }
                else
                {
                    _messageRouter.HandleMessage(new MainShowGenericErrorMessage(FlowErrorCodes.FileError));
                    QuestionEndMessage();
                }
            }
        }

        public void QuestionEndMessage(FlowQuestion question = null, bool IsTestAndParticipativemode = false)
        {
            // Rolls the status back one step: a prepared question returns to Ready and a launched
            // one returns to TestLoaded. Any other status is left unchanged.
            switch (currentSession.Status)
            {
                case FlowSessionStatus.QuestionPrepareOk:
                    currentSession.ChangeStatusToReady();
                    break;
                case FlowSessionStatus.QuestionLaunchOk:
                    currentSession.ChangeStatusToTestLoaded();
                    break;
            }
            // The end notice is routed before the countdown stops and before EndQuestion starts,
            // so listeners see the end first.
            _messageRouter.HandleMessage(new QuestionEndMessage { question = question, IsTestAndParticipativemode = IsTestAndParticipativemode });
            _countDownQuestion.Stop();

            // The statistics window opens only when results are shown on finish, the question did
            // not end in participative test mode, and currentQuestion is not auto-advancing. The
            // check reads currentQuestion, not the question argument.
            if (FlowBaseConfig.ShowResultsOnFinish && !IsTestAndParticipativemode && !currentQuestion.getQuestionDefinition().AutoAdvance)
                _messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage { Event = EventWindows.Open });

            // EndQuestion runs on its own thread, so this method returns right after starting it.
            Thread th = new Thread(new ThreadStart(EndQuestion))
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            };
            th.Start();
        }

        public void ClearQuestionRequest()
        {
            // Nothing to clear means nothing is sent.
            if (prepareCurrentQuestion == null)
                return;

            // In Ready the prepared question is dropped quietly. In any other status the listeners
            // are also told that no question is prepared and that the main window is minimised.
            if (currentSession.Status == FlowSessionStatus.Ready)
            {
                prepareCurrentQuestion = null;
            }
            else
            {
                prepareCurrentQuestion = null;
                _messageRouter.HandleMessage(new ReciveNewQuestionFromPPT()
                {
                    Prepare = false,
                    Question = null
                });
                _messageRouter.HandleMessage(new DesMinimiceMainMessage()
                {
                    prepareQuesiton = false,
                    minimiceStatus = true
                });
            }
        }

        private void HandleTestStartMessage(TestStartMessage msg)
        {
            StartTest(msg.test);
        }

        private void HandleTestEndMessage(TestEndMessage msg)
        {
            // EndTest runs on a new thread with the message's participative flag, so the handler
            // returns at once.
            Thread thr = new Thread(new ThreadStart(() => EndTest(msg.ParticipativeMode)))
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            };
            thr.Start();
        }

        private void HandleApplicationExitMessage(ApplicationExitMessage msg)
        {
            // Any failure while stopping the announcement is swallowed, so EndSession still runs
            // on exit.
            try
            {
                UPnPController.getInstance().StopAnnouncement();
            }
            catch (Exception) { }
            EndSession();
        }

        private void HandleFlowDeviceManagerConnectedMessage(FlowDeviceManagerConnectedMessage msg)
        {
            // Passes the current session to the device manager that has just connected.
            flowDeviceManager.StartSession(currentSession, true);
        }

        private void HandleHWDeviceEventMessage(HWDeviceEventMessage msg)
        {
            string HWIcon = notificationCenter.HARDWARE_ICON;
            string notificationString = string.Empty;
            // Only devices whose DeviceType string equals FlowDeviceType.Other produce a
            // notification. Other device types are ignored.
            if (msg.updatedDevice.DeviceType == FlowDeviceType.Other.ToString())
            {
                // Each connection status picks a notification resource key. USB connect and
                // disconnect are also tracked as statistics events. A status not listed leaves the
                // key empty, and it is still shown.
                switch (msg.updatedDevice.ConnectionStatus)
                {
                    case ConnectionStatus.ConnectedUSB:
                        notificationString = "noti_connected";
                        StatsManager.trackEvent("SRS", FlowDeviceType.Other.ToString(), "Connected");
                        break;
                    case ConnectionStatus.ConnectedRF:
                        notificationString = "noti_connected_rf";
                        break;
                    case ConnectionStatus.Connected:
                        notificationString = "noti_connected_usb";
                        break;
                    case ConnectionStatus.NotConnected:
                        notificationString = "noti_not_connected";
                        StatsManager.trackEvent("SRS", FlowDeviceType.Other.ToString(), "Disconnected");
                        break;
                    case ConnectionStatus.NA:
                        notificationString = "noti_na";
                        break;
                }
                // Shown for 3 with the hardware icon, stamped with the seconds since midnight, and
                // tagged with the device type.
                notificationCenter.ShowMessage(notificationString, 3, HWIcon, NotificationType.System, (int)DateTime.Now.TimeOfDay.TotalSeconds, null, msg.updatedDevice.DeviceType);
            }
        }

        private void HandleParticipantJoinsMessage(ParticipantJoinsMessage msg)
        {
            DoAddParticipantToSessionWork(msg);
        }

        private void DoAddParticipantToSessionWork(ParticipantJoinsMessage msg)
        {
            AddParticipantToSession(msg.participant);
        }

        #region Internal methods

        private void NumberOfUsersExceded(FlowParticipant p)
        {
            // The refused device always gets the licence error, but the on-screen notification is
            // shown only while IsFirstAdviseOfUsers is still true.
            vPadManager.sendJoinErrorMessage(p.FlowDevice.DeviceId, _rm.GetString("noti_lim_users_licence"));
            if (IsFirstAdviseOfUsers)
            {
                string VPADIcon = notificationCenter.VPAD_ON_ICON;
                notificationCenter.ShowMessage("noti_lim_users_licence", 5, VPADIcon, NotificationType.System, (int)DateTime.Now.TimeOfDay.TotalSeconds);
                IsFirstAdviseOfUsers = false;
            }
        }

        private void NumberOfVpadUsersExceded(FlowParticipant p)
        {
            // Same pattern as NumberOfUsersExceded, using the vPad licence text and its own
            // first-notice flag IsFirstAdviseOfvPads.
            vPadManager.sendJoinErrorMessage(p.FlowDevice.DeviceId, _rm.GetString("noti_lim_users_vpad_licence"));
            if (IsFirstAdviseOfvPads)
            {
                string VPADIcon = notificationCenter.VPAD_ON_ICON;
                notificationCenter.ShowMessage("noti_lim_users_vpad_licence", 5, VPADIcon, NotificationType.System, (int)DateTime.Now.TimeOfDay.TotalSeconds);
                IsFirstAdviseOfvPads = false;
            }
        }

        /// <summary>
        /// Returns the participant object already stored in an earlier response when both its
        /// StudentId and its DeviceId match the joining one, so earlier answers stay linked.
        /// Otherwise the participant passed in is returned.
        /// </summary>
        private FlowParticipant FindOldResultsOfTheNewParticipantJoin(FlowParticipant participant)
        {
            FlowParticipant p = new FlowParticipant();
            foreach(FlowQuestion question in currentSession.Questions)
            {
                // Each response list is locked while it is scanned, so responses being added at
                // the same time cannot change it mid-loop.
                lock (question.StudentResponses)
                {
                    foreach (FlowResponse r in question.StudentResponses)
                    {
                        if (((FlowParticipant)r.TeachingSessionStudent).getStudent().StudentId == participant.getStudent().StudentId && ((FlowParticipant)r.TeachingSessionStudent).FlowDevice.DeviceId == participant.FlowDevice.DeviceId)
                        {
                            p = (FlowParticipant)r.TeachingSessionStudent;
                            // The stored participant takes over the new device object, and the
                            // search stops at the first match across all questions.
                            p.FlowDevice = participant.FlowDevice;
                            return p;
                        }
                    }
                }
            }
            return participant;
        }

        public void CheckClickerMatching(FlowParticipant p)
        {
            bool matched = false;
            int id = 0;
            int stid = 0;

            // A device-id match is tried first. The student-id match runs only when that returns
            // 0, and 0 from both means no match.
            id = CheckDeviceIdMatching(p);
            if (id == 0)
                stid = CheckStudentIdMatching(p);

            if (stid != 0 || id != 0)
                matched = true;

            #region matching process
            if (matched)
            {
                int checkId = 0;
                // The device-match id wins over the student-match id when choosing which roster
                // InternalId to copy from.
                if (id != 0)
                    checkId = id;
                else
                    checkId = stid;
                
                // Only the first roster student with that InternalId is used. The participant
                // keeps its previous StudentId in DefaultId, takes the roster id and names, and
                // becomes visible.
                foreach (var stu in currentSession.RosterStudents.Where(stu => ((FlowStudent)stu).InternalId == checkId))
                {
                    p.Student.FirstName = ((FlowStudent)stu).FirstName;
                    p.Student.LastName = ((FlowStudent)stu).LastName;
                    p.DefaultId = p.Student.StudentId;
                    p.Student.StudentId = ((FlowStudent)stu).StudentId;

                    p.IsVisible = true;
                    break;
                }
            }
            #endregion

            // The count update is scheduled with a delay that grows with the session, e.g. 10
            // participants gives TIMER_INTERVAL + 40.
            _messageRouter.HandleScheduledMessage(new ParticipantsUpdatedMessage { NumberOfParticipants = NumberOfParticipants }, TIMER_INTERVAL + (NumParticipants * 4));
        }

        private void AddParticipantToSession(FlowParticipant p)
        {
            // For TurningTech devices that report their device id as the student id, the id is
            // cleared so it is not treated as a real student id.
            if (p.FlowDevice.DeviceInfo.Type == FlowDeviceType.TurningTech && p.Student.StudentId == p.FlowDevice.DeviceId)
            {
                p.Student.StudentId = string.Empty;
            }
               
            #region try
            // The whole join holds the session lock, so joins that arrive together are handled one
            // at a time.
            lock (currentSession)
            {
                string welcomeMessage = string.Empty;
                string log = " ";
                bool allowAnon = FlowBaseConfig.AllowAnonUsers;
                bool autoAssignation = false; //In case an user device is detected, this var is true.
                bool foundDevice = false;

                // Despite its name, a non-zero value means the device is already in the session.
                // studentIsInSession is likewise non-zero when the student id is already present.
                // Both are taken before the participant may be swapped below.
                int deviceNotFound = currentSession.IsParticipantInSessionByDeviceId(p.FlowDevice.DeviceId);
                int studentIsInSession = currentSession.IsParticipantInSessionByStudentId(p);

                //Checking for old results of new participant join
                p = FindOldResultsOfTheNewParticipantJoin(p);

                //searching new ParticipantInternalId
                if (currentSession.Participants.Count > 0)
                {
                    // The new internal id is one above the highest in use, e.g. ids 3 and 7 give
                    // 8, so gaps left by removed participants are not reused. An empty session
                    // starts at 1.
                    int maxParticipantInternalId = currentSession.Participants.Max(x => ((FlowParticipant)x).InternalId);
                    ParticipantInternalId = maxParticipantInternalId + 1;
                }
                else
                {
                    ParticipantInternalId = currentSession.Participants.Count + 1;
                }

                FlowDeviceType fType = p.FlowDevice.DeviceInfo.Type;
                //if the device is already in session and the device type is not vpads it will not join the session
                if (deviceNotFound != 0 && fType != FlowDeviceType.vPad && fType != FlowDeviceType.vPad)
                {
                    // A non-vPad device that is already present is not joined again.
                    return;
                }
                  
                // The id is set before the limit checks, so AddParticipant and the anonymous "P"
                // id below use the same value.
                p.InternalId = ParticipantInternalId;

                #region Check for license
                if (!CheckLicense())
                {
                    return;
                }

                // Limits are checked in order: licence, total users, then vPad users. Each refusal
                // returns before anything is added.
                if (!CheckNumberOfUsers())
                {
                    NumberOfUsersExceded(p);
                    return;
                }

                if ((fType == FlowDeviceType.vPad || fType == FlowDeviceType.vPad) && !CheckNumberOfVpadUsers(p))
                {
                    NumberOfVpadUsersExceded(p);
                    return;
                }
                #endregion

                if (fType == FlowDeviceType.TurningTech)
                    TurningDevicesConnected = true;

                // Device already present, which by now can only be a vPad.
                if (deviceNotFound != 0)
                {
                    if (fType.ToString().CompareTo(FlowDeviceType.vPad.ToString()) == 0 || fType.ToString().CompareTo(FlowDeviceType.vPad.ToString())==0)
                    {
                        //The Student joins again on the same Session, and reconnect
                        if (studentIsInSession != 0 && studentIsInSession == deviceNotFound)
                        {
                            //Reconnection the the studen is already in al session with the same deviceId and StudentId
                            FlowParticipant pc = currentSession.GetParticipantByDeviceId(p.FlowDevice.DeviceId);

                            // The stored participant, connected or marked Disconnected after it
                            // left, is connected again and is sent the welcome below.
                            pc.ChangeParticipantStatusToConnected();
                            ShowUserReconnectedNotification(p);
                            _connectionSuccesfull = true;
                        }
                        else
                        {
                            log = _rm.GetString("sc_device_id") + p.FlowDevice.DeviceId + _rm.GetString("sc_not_match_student_id") + p.Student.StudentId;

                            welcomeMessage =
                                    string.Format(_rm.GetString("sc_vpad_std_warning2"), p.FlowDevice.DeviceId,
                                        currentSession.GetParticipantByDeviceId(p.FlowDevice.DeviceId).Student.StudentId,
                                        p.Student.StudentId);

                            _connectionSuccesfull = false; //Set the can connect flag to FALSE
                        }
                    }
                    else
                    {
                        return; //Return not add the student
                    }
                }

                // The student id is in use on another device. A vPad is refused with a
                // duplicate-id warning, while a clicker is kept but renamed to an anonymous id,
                // e.g. "P8".
                if (deviceNotFound == 0 && studentIsInSession != 0) //Student exists in different device
                {
                    if (fType==FlowDeviceType.vPad || fType== FlowDeviceType.vPad)
                    {
                        log = _rm.GetString("sc_duplicated_student_id") + p.FlowDevice.DeviceId;

                        welcomeMessage = 
                            string.Format(_rm.GetString("sc_vpad_std_warning3"), p.Student.StudentId, p.FlowDevice.DeviceId,
                                string.Empty);
                        _connectionSuccesfull = false; //set the can connect flag to FALSE.
                        vPadManager.sendJoinErrorMessage(p.FlowDevice.DeviceId, welcomeMessage);
                        return;
                    } 
                    
                    p.Student.StudentId = "P" + ParticipantInternalId.ToString(); //A clicker come ASSIGN the Anonymous ID
                }
                // Only devices not yet in the session get here. A vPad with a duplicate student id
                // has already returned, so every remaining case is tried against the roster.
                if (deviceNotFound == 0)
                { 
                    #region check auto-assignation

                    if (studentIsInSession == 0 || (fType != FlowDeviceType.vPad && fType != FlowDeviceType.vPad))
                    {
                        autoAssignation = true;
                        int id = 0;
                        int stid = 0;

                        id = CheckDeviceIdMatching(p);
                        if (id == 0)
                            stid = CheckStudentIdMatching(p);

                        if (stid != 0 || id != 0)
                            foundDevice = true;

                        #region autoAssignation

                        // With anonymous users allowed, the participant is always added and
                        // visible. It takes roster names when matched, or an anonymous name built
                        // from its student id when not.
                        if (allowAnon)
                        {
                            p.IsVisible = true;

                            #region FoundDevice

                            if (foundDevice)
                            {
                                int checkId = 0;
                                if (id != 0)
                                    checkId = id;
                                else
                                    checkId = stid;

                                foreach (var stu in currentSession.RosterStudents.Where(stu => ((FlowStudent)stu).InternalId == checkId))
                                {
                                    p.Student.FirstName = ((FlowStudent)stu).FirstName;
                                    p.Student.LastName = ((FlowStudent)stu).LastName;
                                    p.DefaultId = p.Student.StudentId;
                                    p.Student.StudentId = ((FlowStudent)stu).StudentId;
                                    break;
                                }
                            }
                            #endregion FoundDevice
                            else
                            {
                                p.Student.FirstName = _rm.GetString("sc_user_anon_name") + " " + p.Student.StudentId;
                                p.Student.LastName = string.Empty;
                                p.DefaultId = p.Student.StudentId;
                            }
                            AddParticipant(p);
                        }
                        #endregion autoAssignation

                        #region not is participant and not is auto-assigment require
                        else if (!foundDevice)
                        {
                            if (fType == FlowDeviceType.vPad || fType == FlowDeviceType.vPad)
                            {
                                log = _rm.GetString("sc_anonymous_sutdent_tired_join") + p.Student.StudentId + ")";

                                welcomeMessage =
                                    string.Format(_rm.GetString("sc_vpad_std_warning"), p.Student.StudentId, p.FlowDevice.DeviceId,
                                        string.Empty);

                                _connectionSuccesfull = false; //Set the can connect flag to FALSE.
                            }
                            else
                            {
                                p.IsVisible = false;
                                p.Student.FirstName = _rm.GetString("sc_user_anon_name") + " " + p.Student.StudentId;
                                p.Student.LastName = string.Empty;
                                p.DefaultId = p.Student.StudentId;
                                AddParticipant(p);

                                _connectionSuccesfull = false; //This is for don't send the join message.
                            }
                        }
                        #endregion not is participant    

                        #region is participant   
                        else
                        {
                            log = _rm.GetString("sc_participant_join") + p.FlowDevice.DeviceId;
                            p.DefaultId = p.Student.StudentId;

                            //Search in Session the DeviceId and return the StudentId
                            foreach (var stu in currentSession.RosterStudents.Where(stu => ((FlowStudent)stu).InternalId == id))
                            {
                                p.Student.StudentId = ((FlowStudent) stu).StudentId;
                            }
                            AddParticipant(p);
                        }
                        #endregion is participant    
                    }
                    #endregion is participant   
                    
                    #endregion check auto-assignation
                }

                // Any id whose length differs from StudentIdLength, such as an anonymous "P8"
                // against a configured length of 4, triggers FixStudentsIds.
                if (p.Student.StudentId.Length != FlowBaseConfig.StudentIdLength)
                {
                    FixStudentsIds();
                }

                #region vPad welcome message
                //Send the Welcome message to the vpads.
                if (fType == FlowDeviceType.vPad || fType == FlowDeviceType.vPad)
                {
                    if (_connectionSuccesfull)
                    {
                        // The participant stored in the session for this device is fetched again,
                        // because on a reconnect it is a different object from p.
                        p = currentSession.GetParticipantByDeviceId(p.FlowDevice.DeviceId);

                        vPadManager.sendWelcomeMessage(currentSession.GetParticipantByDeviceId(p.FlowDevice.DeviceId));
                        // A vPad joining mid-activity is sent the running question, for Voting or
                        // QuestionPrepareOk, or the running test, for TestVoting.
                        switch (currentSession.Status)
                        {
                            case FlowSessionStatus.Voting:
                            case FlowSessionStatus.QuestionPrepareOk:
                                vPadManager.StartQuestion(currentQuestion, p);
                                break;
                            case FlowSessionStatus.TestVoting:
                                vPadManager.SendTestData(currentTest, p);
                                break;
                            default:
                                break;
                        }
                        
                        if (FlowBaseConfig.TeacherAtention)
                        {
                            vPadManager.sendBlockAtencionToTheTeacherMessage(p);
                        }
                    }
                    else
                    {
                        vPadManager.sendJoinErrorMessage(p.FlowDevice.DeviceId, welcomeMessage);
                    }
                }
                #endregion

                #region Matched participant

                // The matched notice goes out only after a successful join for a participant that
                // has a non-zero match.
                if (_connectionSuccesfull && p.IsMatched != null && p.IsMatched != 0)
                {
                    _messageRouter.HandleMessage(new ParticipantMatchedMessage {participant = p});
                }

                #endregion

                // Both counts are read under the participants lock, so they come from the same
                // list state before the update is scheduled.
                lock (currentSession.Participants)
                {
                    NumParticipants = currentSession.Participants.Count;
                    NumberOfParticipants = currentSession.GetNumberOfParticipants();
                };

                _messageRouter.HandleScheduledMessage(new ParticipantsUpdatedMessage { NumberOfParticipants = NumberOfParticipants }, TIMER_INTERVAL + (NumParticipants * 4));
            }
            #endregion try
        }

        /// <summary>
        /// Shows the reconnect notice using the participant stored for the device, with one
        /// parameter formatted as "id-first last". Nothing is shown if no participant is stored for
        /// that device.
        /// </summary>
        private void ShowUserReconnectedNotification(FlowParticipant participant)
        {
            string VPADIcon = notificationCenter.VPAD_ON_ICON;
            FlowParticipant pf = currentSession.GetParticipantByDeviceId(participant.FlowDevice.DeviceId);
            if (pf == null)
            {
                return;
            }

            List<string> pars = new List<string>();
            pars.Add(pf.Student.StudentId + "-" + pf.Student.FirstName + " " + pf.Student.LastName);
            notificationCenter.ShowMessage("sc_notification_participant_join", 3, VPADIcon, NotificationType.System, (int)DateTime.Now.TimeOfDay.TotalSeconds, pars);
        }

        #region Internal methods
        /// <summary>
        /// Passes when at most one roster student holds the id, so an id already held by exactly
        /// one student, such as a student's own id, still passes. Only a duplicate fails.
        /// </summary>
        public bool ValidateStudentId(string studentId)
        {
            int count = currentSession.RosterStudents.Cast<FlowStudent>().Count(s => studentId == s.StudentId);
            return count <= 1;
        }

        /// <summary>
        /// Returns the highest numeric roster StudentId and skips ids that do not parse, e.g. "12",
        /// "A3" and "40" give 40. An empty roster gives 0.
        /// </summary>
        private int GetStudentMaxStudentId()
        {
            int maxStudentId = 0;
            if (currentSession.RosterStudents.Count > 0)
            {
                foreach (FlowStudent fs in currentSession.RosterStudents)
                {
                    try
                    {
                        if (int.Parse(fs.StudentId) > maxStudentId)
                            maxStudentId = int.Parse(fs.StudentId);
                    }
                    catch { }
                }
            }
            return maxStudentId;
        }

        /// <summary>
        /// The callback is kept in _addStudentCallback and called by DoAddStudentWork on the new
        /// thread, not on the caller's thread.
        /// </summary>
        public void AddStudent(Action<FlowStudent, bool> callback)
        {
            _addStudentCallback = callback;
            Thread thr = new Thread(new ThreadStart(DoAddStudentWork))
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            };
            thr.Start();
        }

        #endregion

        private void DoAddStudentWork()
        {
            // The new student's id is the string form of the InternalId the constructor set.
            FlowStudent theStudent = new FlowStudent(true);
            theStudent.StudentId = theStudent.InternalId.ToString();

            // The new student is not in the roster yet, so any roster student with its id is a clash.
            if (currentSession.GetStudentByStudentId(theStudent.StudentId) != null)
            {
                theStudent.InternalId = GetStudentMaxStudentId() + 1;
                theStudent.StudentId = theStudent.InternalId.ToString();
            }

            // The default names are the localised first and last name labels followed by the
            // internal id.
            theStudent.FirstName = _rm.GetString("sc_first_name") + " " + theStudent.InternalId;
            theStudent.LastName = _rm.GetString("sc_last_name") + " " + theStudent.InternalId;
            theStudent.DeviceId = string.Empty;

            currentSession.AddRosterStudent(theStudent);

            // The callback is told whether the new id's length differed from StudentIdLength,
            // which is the case in which FixStudentsIds ran.
            bool differentIdLength = false;
            if (theStudent.StudentId.Length != FlowBaseConfig.StudentIdLength)
            {
                FixStudentsIds();
                differentIdLength = true;
            }

            _addStudentCallback(theStudent, differentIdLength);
        }

        #region Internal methods

        private void AddParticipant(FlowParticipant participant)
        {
            // The internal id comes from ParticipantInternalId, which AddParticipantToSession set
            // for this join. The default first name is the anonymous label plus the student id.
            participant.InternalId = ParticipantInternalId;
            participant.DefaultFirstName = _rm.GetString("sc_user_anon_name") + " " + participant.Student.StudentId;
            participant.DefaultLastName = string.Empty;

            // Counters and the success flag change only when the session accepts the participant.
            // If it refuses, _connectionSuccesfull keeps its previous value.
            if (currentSession.AddParticipant(participant))
            {
                NumberOfParticipants++;
                if (participant.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad || participant.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad)
                    NumberOfVpads++;
                _connectionSuccesfull = true;
            }

            // The session is marked unsaved whether or not the participant was accepted.
            FlowBaseConfig.SessionSaved = false;
        }

        private bool CheckLicense()
        {
            return true;
        }

        /// <summary>
        /// True while the participant count is below the licence maximum, e.g. with a maximum of 30
        /// and 30 participants it is false, so the 31st join is refused.
        /// </summary>
        private bool CheckNumberOfUsers()
        {
            return (currentSession.Participants.Count <
            ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().MaxParticipants);
        }
        #endregion
    }
}
