/*
 * Runs the session controller's vPad assisted registration, self-registration, question launch and
 * prepare requests, and raise-hand notification history. Assisted registration shares
 * currentStudent, currentStudentIndex, _automaticRegistrySeconds and _isAssistedAutomaticMode with
 * a background loop thread that counts down one second per pass and moves to the next roster
 * student when the count reaches zero. Self-registration runs device commands on short-lived
 * threads and reports back through the single stored _callbackSelfRegistration. Question requests
 * are filtered by session status and question source and leave a pending question in
 * prepareCurrentQuestion until it is launched or cleared. Notification handlers add, remove and
 * renumber entries of HistoryNotificationsOfSession and send RiseHandMessage updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;
using garviNo.Flow.ViewModels;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using System.Threading;
using System.Windows;
using garviNo.Flow.Properties;
using System.IO.Ports;
using System.Linq.Expressions;
using Microsoft.Win32;
using Newtonsoft.Json;
using FlowDomain;

namespace garviNo.Flow.Services
{
    public partial class SessionController
    {
        #region Messages

        //validacion si puede responder o no basado en la licencia
        private bool CheckNumberOfVpadResponses(FlowQuestion q, string deviceId)
        {

            // Counts this question's responses that came from vPad devices, then allows an answer
            // while that count is below the license's MaxVpads. Example: with MaxVpads 30 and 30
            // vPad responses, a new device gets false, but a device that already has a response
            // still gets true.
            var totalResponses = 0;

            // The count is taken while holding the lock on StudentResponses, so it matches other
            // code that locks the same collection.
            lock (q.StudentResponses)
            {
                totalResponses = q.StudentResponses.Cast<FlowResponse>().Select(r => new { r, p = new FlowParticipant() })
                    .Select(a => (FlowParticipant)a.r.TeachingSessionStudent).Count(p => p.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad || p.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad);
            }
            
            // The license is resolved from the container on every call, so a license change takes
            // effect on the next response.
            if (totalResponses < (ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().MaxVpads))
            {
                return true; 
            }
       
            var res = q.GetResponseByDeviceId(deviceId);

            return res != null;
        }

        //se inicia el registro del VPad
        public void StartAssistedRegistration(Action<FlowParticipant> callbackUnmatch, Action<FlowStudent, FlowParticipant> callbackMatch)
        {
            // Both callbacks are kept in fields because matching happens later, when a
            // registration message arrives from a device.
            _unmatchParticipantCallback = callbackUnmatch;
            _matchParticipantCallback = callbackMatch;
            currentSession.ChangeStatusToAssistedRegistration();
            this._messageRouter.HandleMessage(new EventWindowsAssistedRegistryMessage() { Event = EventWindows.AssistedRegistryChange });
        }

        //registro del VPad termino
        public void EndAssistedRegistry()
        {
            // Sends the home event first, then returns the session to Ready, and finally stops the
            // automatic loop thread through EndRegistry.
            this._messageRouter.HandleMessage(new EventWindowsAssistedRegistryMessage() { Event = EventWindows.HomeButtonClicked });
            currentSession.ChangeStatusToReady();
            EndRegistry();
        }

        //guardamos el estudiante actual en el registro del VPad
        public void SetCurrentStudent(int index)
        {
            // Only currentStudent changes here; currentStudentIndex, which the automatic advance
            // increments, keeps its value.
            currentStudent = (FlowStudent)this.currentSession.RosterStudents[index];
        }

        //session controller web para realizar el mathmaking entre el participant y el student
        private void HandleParticipantRegistrationMessage (ParticipantRegistrationMessage msg)
        {
            // The device that sends the registration is matched to whichever student is current.
            // This requires a participant for msg.DeviceId and a currentStudent that has already
            // been set.
            MatchParticipant(currentSession.GetParticipantByDeviceId(msg.DeviceId).InternalId, currentStudent.InternalId, _matchParticipantCallback);
        }

        public void AssistedRegistryAutomaticStart()
        {
            PrepareAssistedRegistryThread();
        }


        //hilo que maneja el registro del VPad
        private void PrepareAssistedRegistryThread()
        {
            this._isAssistedAutomaticMode = true;
            // The configured time is divided by 1000 with integer division, for example 10000
            // gives 10 seconds and 2500 gives 2.
            this._automaticRegistrySeconds = FlowBaseConfig.AssistedRegistryAutoAdvanceTime / 1000;
            this._assistedRegistryThread = new Thread(this.DoAssistedRegistry);
            // The new thread copies the caller's culture, so the messages it sends are formatted
            // like those from the UI thread.
            this._assistedRegistryThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            this._assistedRegistryThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
            this._assistedRegistryThread.Start();
        }

        //mantiene vivo el proceso de registro con los VPad
        private void DoAssistedRegistry()
        {
            // Each pass sends the remaining seconds, decrements them, waits one second and then
            // tries to advance. With 10 seconds the ticks show 10 down to 1; after the tick that
            // shows 1 the counter reaches 0 and the student advances. The loop stops once the flag
            // is cleared, either at the end of the roster or by EndRegistry.
            while (this._isAssistedAutomaticMode)
            {
                this._messageRouter.HandleMessage(new AssistedRegistryTickMessage() { secondsLeft = _automaticRegistrySeconds });
                _automaticRegistrySeconds--;
                Thread.Sleep(1000);

                // A failure while advancing is logged, and the loop keeps ticking.
                try
                {
                    NextTickAssistedRegistry();
                }
                catch (Exception e) 
                {
                    Log.Error("Error while performing assisted registry", e);
                }
                
            }
        }

        //hilo de registro, sigue vivo en caso de haberse clickeado en siguiente o anterior
        public void ResetAssistedRegistry()
        {
            // Aborts the current loop thread if there is one, then starts a new thread whose
            // countdown starts again at the full configured time.
            try
            {
                if (this._assistedRegistryThread != null)
                    _assistedRegistryThread.Abort();
            }
            catch (ThreadAbortException ex)
            {
                PrepareAssistedRegistryThread();
            }

            PrepareAssistedRegistryThread();
        }

        /// <summary>
        /// obligamos a que se realice el next tick por registro..
        /// </summary>
        public void NextTickAssistedRegistry()
        {

            // Advancing happens only when the countdown is exactly zero. A call at any other
            // moment does nothing.
            if (_automaticRegistrySeconds != 0)
            {
                return; 
            }

            AssistedRegistryAutomaticNextStudent();
        }

        //determina cuando se le asigna automaticamente un estudiante siguiente al VPad en el registro
        public void AssistedRegistryAutomaticNextStudent()
        {
            // The index is incremented before it is used, so an index of 0 moves to the second
            // roster entry. Example: with 3 students and the index at 2, it becomes 3, the end
            // message is sent and the loop flag is cleared.
            currentStudentIndex++;
            // The countdown is reset whether or not another student remains.
            _automaticRegistrySeconds = FlowBaseConfig.AssistedRegistryAutoAdvanceTime / 1000;
            if (currentStudentIndex < this.currentSession.RosterStudents.Count)
            {
                currentStudent = (FlowStudent)this.currentSession.RosterStudents.ElementAt(currentStudentIndex);
                
                this._messageRouter.HandleMessage(new AssistedRegistryNextStudentMessage() { student = currentStudent});
            }
            else
            {
               
                this._messageRouter.HandleMessage(new AssistedRegistryAutomaticEndedMessage());
                this._isAssistedAutomaticMode = false;
            }
        }

        //cuando hago click donde finalizo registro... matamos el hilo
        public void EndRegistry()
        {
            // Clearing the flag ends the loop at its next check. Resetting the seconds lets a
            // later start count from the full time, and Abort ends the thread even during its
            // one-second sleep.
            this._isAssistedAutomaticMode = false;
            this._automaticRegistrySeconds = FlowBaseConfig.AssistedRegistryAutoAdvanceTime / 1000;
            try
            {
                if (this._assistedRegistryThread != null)
                    this._assistedRegistryThread.Abort();

            }
            catch (ThreadAbortException abortException)
            {
                
            }
        }

        //inicia el conteo de preguntas
        private void HandleRestartCountDownQuestionMessage(RestartCountDownQuestionMessage msg)
        {
            _countDownQuestion.Start();
        }

        // se agregan tiempo al contador
        private void HandleAddSecondsToCountMessage(AddSecondsToCountMessage msg)
        {
            // Added time goes to testTime during test voting and to questiontime in every other
            // status. The amount comes from the field add, not from msg.
            if (currentSession.Status == FlowSessionStatus.TestVoting)
            {
                testTime += add;
            }
            else
            {
                questiontime += add;
            }
        }

        #endregion
        #region Functions
        //mensaje que se maneja cuando el usuario clickea el boton de iniciar captura de token
        public void StartSelfRegistration(Action callback)
        {
            // Start and end share this one callback field, so a second request made before the
            // worker finishes replaces the pending callback.
            _callbackSelfRegistration = callback;

            #region Stats
            StatsManager.trackEvent("SRS", "SelfRegister", "Start");
            #endregion

            // The work runs on a new thread so the caller returns at once. The callback later runs
            // on that worker thread.
            new Thread(DoStartSelfRegistrationWork)
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            }.Start();
        }

        //mensaje de hilo para hacer el comando de registrar los vpads
        private void DoStartSelfRegistrationWork()
        {
            // The self-register command is sent only when the device manager is connected, but
            // student ids are fixed in either case.
            if (flowDeviceManager.isConnected)
            {
                flowDeviceManager.StartSelfRegister();
            }
            FixStudentsIds();
            
            // The worker waits 1.5 seconds before it reports back through the callback.
            Thread.Sleep(1500);
            _callbackSelfRegistration();
        }

        //mensaje que se maneja cuando el usuario clickea el boton de termino de captura de token
        public void EndSelfRegistration(Action callback)
        {
            _callbackSelfRegistration = callback;
            new Thread(DoEndSelfRegistrationWork)
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            }.Start();
        }

        //mensaje de hilo para hacer comando de termino de ragistro de vpad
        private void DoEndSelfRegistrationWork()
        {
            // Unlike the start path, the end command is sent without checking the connection.
            flowDeviceManager.EndSelfRegister(true);
            Thread.Sleep(1500);
            _callbackSelfRegistration();
        }
        //mensaje de reciba del token de estudiante y el  credential
        public void HandleSelfRegistryMessage(SelfRegistryMessage msg)
        {
            // A message from a device with no participant is ignored.
            FlowParticipant res = this.currentSession.GetParticipantByDeviceId(msg.DeviceId);
            if (res == null)
                return;

            // A message longer than one character replaces the participant's buffer. A single
            // character is appended through AddToBuffer, bounded by StudentIdLength, so an id
            // typed key by key builds up over several messages.
            if (msg.Msg.Length > 1)
            {

                res.MsgBuffer = msg.Msg;
            }
            else
            {
                res.AddToBuffer(msg.Msg, FlowBaseConfig.StudentIdLength);
            }

            // A participant count update is sent only when the matching check returns a nonzero
            // count.
            var count = CheckSelfRegisterMatching(res);

            if (count != 0)
                _messageRouter.HandleMessage(new ParticipantsUpdatedMessage() { NumberOfParticipants = this.currentSession.Participants.Count() });
        }

        //mensaje que se recibe de la url q cuando se lanza una pregunta
        public void event_urlQuestionLaunchRequest(UrlQuestionLaunchRequestMessage msg)
        {
            // With participants present, unsupported questions are dropped, Voting accepts only
            // Tag-sourced questions, and Waiting, End and TestVoting accept only Session-sourced
            // ones. Without participants, the only action is loading a Tag question into the
            // editor during voting.
            if (currentSession.Participants.Count > 0)
            {
                if (msg.question.getQuestionDefinition().QuestionType == QuestionType.Unsupported)
                {
                    return;
                }

                if (currentSession.Status == FlowSessionStatus.Voting && msg.question.QuestionSource != FlowQuestionSource.Tag)
                {
                    return;
                }

                if (currentSession.Status == FlowSessionStatus.Waiting || currentSession.Status == FlowSessionStatus.End || currentSession.Status == FlowSessionStatus.TestVoting)
                {
                    // This condition is true for every source except Session, so only Session
                    // questions pass these three statuses.
                    if (msg.question.QuestionSource == FlowQuestionSource.Tag || (msg.question.QuestionSource != FlowQuestionSource.Tag && msg.question.QuestionSource != FlowQuestionSource.Session))
                    {
                        return;
                    }
                }

                //asignamos id de la pregunta si es que esta viniendo nula en el caso de las que vienen desde el Flow desktop
                if (msg.question.getQuestionDefinition().InternalId == null)
                {
                    if (currentSession.Questions.Count == 0)
                        msg.question.getQuestionDefinition().InternalId = "1";
                    else
                        msg.question.getQuestionDefinition().InternalId = (currentSession.Questions.Max(question => int.Parse(((FlowQuestion)question).getQuestionDefinition().InternalId ?? "0")) + 1).ToString();
                }

                //Si se esta pregunto activamente, cargamos la pregunta en el PPT
                if (currentSession.Status == FlowSessionStatus.Voting && msg.question.QuestionSource == FlowQuestionSource.Tag)
                {
                    _messageRouter.HandleMessage(new SetInfoInQuestionTagEditor() { question = msg.question });
                }
                else  
                {
                    if (currentSession.Status == FlowSessionStatus.Ready)
                    {
                        try
                        {
                            // This first branch applies only when the source's text is null or
                            // empty; such questions go to the sending page and launch.
                            if (currentSession.Status == FlowSessionStatus.Ready && string.IsNullOrEmpty(msg.question.QuestionSource.ToString()))
                            {
                                _messageRouter.HandleMessage(new GotoPageWindowsSendingMessage());
                                LaunchAndQuestionStart(msg.question);
                            }
                            else
                            {
                                // A Session question launches only if no question with the same
                                // stem was asked. Otherwise it is stored in preparedQuestion and
                                // goes to the prepare path instead.
                                if (msg.question.QuestionSource == FlowQuestionSource.Session)
                                {
                                    if (!AlreadyAsked(msg.question.getQuestionDefinition().Stem))
                                    {
                                        
                                        _messageRouter.HandleMessage(new GotoPageWindowsSendingMessage());
                                        LaunchAndQuestionStart(msg.question);
                                    }
                                    else
                                    {
                                        preparedQuestion = msg.question;
                                        event_urlQuestionPrepareRequest(msg.question.QuestionSource.ToString(), msg.question);
                                    }
                                }
                                else
                                {
                                    // Questions from any other source launch without the page
                                    // change message.
                                    LaunchAndQuestionStart(msg.question);
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (currentSession.Status == FlowSessionStatus.StoppingForClass)
                    {
                        if (msg.question.QuestionSource == FlowQuestionSource.Session)
                        {
                            preparedQuestion = msg.question;
                            event_urlQuestionPrepareRequest(msg.question.QuestionSource.ToString(), msg.question);
                            return;
                        }
                    }
                }

            }
            else
            {

                //Si se esta pregunto activamente, cargamos la pregunta en el PPT
                if (currentSession.Status == FlowSessionStatus.Voting && msg.question.QuestionSource == FlowQuestionSource.Tag)
                {
                    _messageRouter.HandleMessage(new SetInfoInQuestionTagEditor() { question = msg.question });
                }

            }
        }

        //mensaje que se maneja cuando se prepara la pregunta del lado del PPT
        public void event_urlQuestionPrepareRequest(UrlQuestionPrepareRequestMessage msg)
        {
            // A prepare request from the presentation side needs participants and a status other
            // than Voting, Waiting, End or TestVoting.
            if (currentSession.Participants.Count > 0 && currentSession.Status != FlowSessionStatus.Voting &&
                currentSession.Status != FlowSessionStatus.Waiting && currentSession.Status != FlowSessionStatus.End &&
                currentSession.Status != FlowSessionStatus.TestVoting)
            {
                prepareCurrentQuestion = new FlowQuestion();

                // The pending question is stored before the answer-count check, so a rejected
                // question stays in prepareCurrentQuestion.
                prepareCurrentQuestion = msg.question;

                // Up to 10 answers are accepted; 11 or more show the too-many-options error and
                // stop here.
                if (msg.question != null && msg.question.getQuestionDefinition().Answers.Count > 10)
                {
                    _messageRouter.HandleMessage(new MainShowGenericErrorMessage(FlowErrorCodes.TooMuchOptions));
                    return;
                }
                

                // While stopping for class, the question is handed on for preparation, and the pad
                // is not shown.
                if (currentSession.Status == FlowSessionStatus.StoppingForClass)
                {
                    _messageRouter.HandleMessage(new ReciveNewQuestionFromPPT { Prepare = true, Question = prepareCurrentQuestion});
                    
                    return;
                }


                // The pad is shown only for a non-null question, but the minimize message below is
                // sent either way.
                if (msg.question != null)
                {
                    _messageRouter.HandleMessage(new ShowPadMessage() { show = true, SessionStatus = currentSession.Status });
                }
                    

                //tenemos que minimizar el flow
                _messageRouter.HandleMessage(new SetMinimizedPrepareQuestionMessage() { question = prepareCurrentQuestion });
                
                
            }
            
        }

        //mensaje que se maneja cuando se prepara la pregunta del lado del Flow
        public void event_urlQuestionPrepareRequest(string questionSource, FlowQuestion question)
        {
            // Follows the same steps as the message overload but checks only for participants, not
            // status. The launch handler calls it for already-asked questions and for questions
            // that arrive while stopping for class.
            if (currentSession.Participants.Count > 0)
            {
                prepareCurrentQuestion = new FlowQuestion();

                prepareCurrentQuestion = question;

                if (question != null && question.getQuestionDefinition().Answers.Count > 10)
                {
                    _messageRouter.HandleMessage(new MainShowGenericErrorMessage(FlowErrorCodes.TooMuchOptions));
                    return;
                }

                if (currentSession.Status == FlowSessionStatus.StoppingForClass)
                {
                    _messageRouter.HandleMessage(new ReciveNewQuestionFromPPT { Prepare = true, Question = prepareCurrentQuestion });
                    
                    return;
                }


                if (question != null)
                {
                    _messageRouter.HandleMessage(new ShowPadMessage() { show = true, SessionStatus = currentSession.Status });
                }


                //tenemos que minimizar el flow
                _messageRouter.HandleMessage(new SetMinimizedPrepareQuestionMessage() { question = prepareCurrentQuestion });
            }
        }

        //mensaje que se maneja cuando se cancela la preparacion de la pregunta
        public void event_urlClearRequestQuestionMessage(UrlClearRequestQuestionMessage msg)
        {
            // With nothing pending this does nothing. While stopping for class, the pending
            // question is dropped without any messages. In every other status the presentation
            // view is told and the main window is restored.
            if (prepareCurrentQuestion == null)
                return;

            if (currentSession.Status == FlowSessionStatus.StoppingForClass)
            {
                prepareCurrentQuestion = null;
                return;
            }
            prepareCurrentQuestion = null;
            _messageRouter.HandleMessage(new ReciveNewQuestionFromPPT { Prepare = false, Question = null });
            _messageRouter.HandleMessage(new DesMinimiceMainMessage() {prepareQuesiton = false, minimiceStatus = true});
            
        
        }

        //preguntamos si ya se realizo la pregunta
        private bool AlreadyAsked(string name)
        {
            // A null name, or a session with no questions, counts as not asked. Stems are compared
            // with string.CompareTo, which is culture-sensitive and uses the current culture.
            if (name != null && currentSession.Questions.Count > 0)
            {
                foreach (FlowQuestion question in currentSession.Questions)
                {
                    if (question.getQuestionDefinition().Stem.CompareTo(name) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //mensaje que se toma para desplegar una notificacion..
        public void HandleShowNotificationMessage(ShowNotificationMessage msg)
        {
            // The log line is written before the show flag is checked, so hidden notifications are
            // logged as well.
            Log.Debug("ShowNotificationMessage handled:" + msg.notification.message);

            lock (HistoryNotificationsOfSession)
            {
                if (!msg.show)
                    return;

                var notifyModel = new NotificationViewModel();
                // The new entry's id is the history count plus one, for example "4" when three
                // entries exist. RemoveNotificationHistory renumbers entries to keep the ids
                // running from 1 to n.
                notifyModel.SetValues((HistoryNotificationsOfSession.Count + 1).ToString(), msg.notification, msg.notification.NotifyType.ToString(), msg.notification.Arguments);
                // Raise-hand entries keep the device id from notification.info, and the removal
                // methods later match entries by that id.
                if (msg.notification.NotifyType.ToString() == NotificationType.RaiseHand.ToString())
                    notifyModel.DeviceId = msg.notification.info;
                HistoryNotificationsOfSession.Add(notifyModel);

                if (msg.notification.NotifyType.ToString() == NotificationType.RaiseHand.ToString())
                    this._messageRouter.HandleMessage(new RiseHandMessage() {riseHandMessage = true});
            }
        }

        public void RaiseHandReceived(string deviveId)
        {
            var messageRouter = ApplicationContainer.Instance.ResolveConcrete<INotificationCenter>();
            var icon = messageRouter.RISE_HAND_ICON;
            // An unknown device id is ignored, as is a participant with no student.
            var participant = this.currentSession.GetParticipantByDeviceId(deviveId);
            if (participant == null)
                return;
            // The first and last names are passed as values for the message key. The time argument
            // is the number of seconds since midnight, for example 10:00:05 gives 36005.
            var student = participant.getStudent();

            if (student == null)
                return;

            var values = new List<string>()
                {
                    student.FirstName,
                    student.LastName
                };

            messageRouter.ShowMessage("vpm_notification_participant_raise_hand", 3, icon, NotificationType.RaiseHand,
                (int) DateTime.Now.TimeOfDay.TotalSeconds, values, deviveId);
        }

        public void DownHandReceived (string deviceId)
        {
            // Removes only the first raise-hand entry for the device and reports that device's
            // hand as lowered. The break right after the removal stops the enumeration of the list
            // that was just changed.
            lock (HistoryNotificationsOfSession)
            {
                foreach (NotificationViewModel notification in
                    HistoryNotificationsOfSession.Where(
                        notification =>
                            notification.DeviceId == deviceId &&
                            notification.notification.NotifyType == NotificationType.RaiseHand))
                {
                    this.HistoryNotificationsOfSession.Remove(notification);
                    this._messageRouter.HandleMessage(new RiseHandMessage()
                    {
                        riseHandMessage = false,
                        DeviceId = deviceId
                    });
                    break;
                }

            }
        }

        public void RemoveRiseHandIfStudentIsOutOfSession(List<int> participantsToRemove)
        {
            if (this.HistoryNotificationsOfSession.Count <= 0)
                return;

            // The loop runs over a copy of the history, so entries can be removed from the live
            // list inside the loop. Every internal id must resolve to a participant that has a
            // device.
            var aux = this.HistoryNotificationsOfSession.ToList();
            int notifiations = 0;
            foreach (NotificationViewModel notification in
                    participantsToRemove.Select(internalId => this.currentSession.GetParticipantByInternalId(internalId)).SelectMany(p => aux.Where(noti => noti.Type == NotificationType.RaiseHand.ToString() && noti.DeviceId == p.FlowDevice.DeviceId)))
            {
                this.HistoryNotificationsOfSession.Remove(notification);
                notifiations++;
            }

            // A lowered-hand message is sent even when nothing was removed.
            this._messageRouter.HandleMessage(new RiseHandMessage()
            {
                riseHandMessage = false
            });
        }

        public void RemoveRiseHandNotification (string DeviceId)
        {
            if (HistoryNotificationsOfSession.Count <= 0)
                return;

            lock (HistoryNotificationsOfSession)
            {
                
                // Removes the first raise-hand entry for this device and sends one lowered-hand
                // message. The break ends the enumeration after that removal.
                foreach (NotificationViewModel notification in
                    HistoryNotificationsOfSession.Where(
                        noti =>
                            noti.Type == NotificationType.RaiseHand.ToString() &&
                            noti.DeviceId == DeviceId))
                {
                    this.HistoryNotificationsOfSession.Remove(notification);
                    this._messageRouter.HandleMessage(new RiseHandMessage()
                    {
                        riseHandMessage = false
                    });
                    break;


                }
            }
        }

        public void RemoveNotificationHistory(string id)
        {
            if (this.HistoryNotificationsOfSession.Count <= 0)
                return;

            lock (HistoryNotificationsOfSession)
            {
                // Removes the entry with this id. A raise-hand entry also sends DOWNHAND to its
                // vPad, and the break ends the enumeration after the first match.
                foreach (NotificationViewModel notification in
                    HistoryNotificationsOfSession.Where(noti => noti.NotifyId == id))
                {
                    this.HistoryNotificationsOfSession.Remove(notification);
                    if (notification.Type == NotificationType.RaiseHand.ToString())
                    {
                        this._messageRouter.HandleMessage(new RiseHandMessage()
                        {
                            riseHandMessage = false
                        });

                        vPadManager.SendMessage(notification.DeviceId, "DOWNHAND", String.Empty);
                    }
                    break;
                }

                // Remaining entries are renumbered from 1, for example ids 1, 2 and 3 with "2"
                // removed become 1 and 2, so new ids stay count plus one.
                int counter = 1;
                foreach (NotificationViewModel noti in this.HistoryNotificationsOfSession)
                {
                    noti.NotifyId = counter.ToString();
                    counter++;
                }
            }
        }

        public void RemoveAllRiseHandNotifications()
        {
            if (this.HistoryNotificationsOfSession.Count <= 0)
                return;

            var aux = this.HistoryNotificationsOfSession.ToList();

            // Every raise-hand entry is removed, using a copy of the list for enumeration, and one
            // lowered-hand message follows.
            foreach (NotificationViewModel notification in aux.Where(noti => noti.Type == NotificationType.RaiseHand.ToString()))
            {
                this.HistoryNotificationsOfSession.Remove(notification);
            }

            this._messageRouter.HandleMessage(new RiseHandMessage()
            {
                riseHandMessage = false
            });


        }

        //regresamos las preguntas del test actual
        public List<FlowQuestion> GetQuestionsFromCurrentTest()
        {
            // Returns the session's questions whose TestId matches the current test; currentTest
            // must be set before this is called.
            return( currentSession.Questions.Cast<FlowQuestion>().Where(q => q.TestId == currentTest.TestId).ToList() );
        }
        #endregion
    }
}
