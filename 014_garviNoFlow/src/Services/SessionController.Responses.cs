/*
 * Handles traffic from participant devices during a live session: participants leaving, answers
 * and comments arriving, refresh requests, and bulk sending of results back to vPad and Other
 * devices. An incoming answer is first filtered by HandleResponseReceivedMessage on session
 * status, question, participant, visibility and the answer-change rule. ProcessResponse then
 * normalises it with SetResponseFriendlyLabel, checks it against the question's answers with
 * ResponseNotAviable, and stores it in a response's Comment or through addResponseToQuestion.
 * License limits from FlowLicenseManager decide whether a question may take one more response.
 * Leave handling and bulk sends run on new threads, and progress and statistics go back out
 * through _messageRouter, statistics after a delay that grows with NumParticipants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using garviNo.Flow.Messages;
using FlowDomain;
using System.Timers;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Configuration;
using System.Threading;
using garviNo.Cornerstone.Domain.Entities;
using System.Security.Cryptography;
using System.Xml;

namespace garviNo.Flow.Services
{
    public partial class SessionController
    {
        /// <summary>
        /// Returns true when the participant may use a vPad. This holds while NumberOfVpads is
        /// below the license's MaxVpads. Once the limit is reached, it holds only if a participant
        /// with the same device id is already in the session, so a device that reconnects keeps its
        /// place while a new device is refused.
        /// </summary>
        private bool CheckNumberOfVpadUsers(FlowParticipant p)
        {
            bool returnValue = false;

            if (NumberOfVpads < ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().MaxVpads)
            {
                returnValue = true;
            }
            else
            {
                // The loop does not stop at the first match; any matching device id sets the
                // result to true.
                foreach (FlowParticipant p1 in currentSession.Participants)
                {
                    if (p1.FlowDevice.DeviceId == p.FlowDevice.DeviceId)
                    {
                        returnValue = true;
                    }
                }
            }

            return returnValue;

        }

        /// <summary>
        /// Returns the session's int result for a lookup by device id; what the number means is
        /// decided by the session method.
        /// </summary>
        private int CheckIfParticipantIsInSesionByDeviceId(FlowParticipant participant)
        {
            return currentSession.IsParticipantInSessionByDeviceId(participant.FlowDevice.DeviceId);
        }

        private int IsParticipantInSessionByStudentId(FlowParticipant participant)
        {
            return currentSession.IsParticipantInSessionByStudentId(participant);
        }

        /// <summary>
        /// Runs the leave handling on a new thread so the message dispatcher returns at once. The
        /// thread is given the caller's culture.
        /// </summary>
        void HandleParticipantLeavesMessage(ParticipantLeavesMessage msg)
        {
            new Thread(() =>
            {
                ThreadParticipantLeaves(msg);
            })
            { CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentCulture }.Start();
        }

        /// <summary>
        /// Marks the leaving participant as disconnected, shows a notification, removes the
        /// participant and recounts the connected participants. It then posts
        /// ParticipantLeavesThreadMessage. It returns early when the session is empty, when the
        /// device id is unknown, or when the participant is not Connected, so a repeated leave
        /// message does nothing.
        /// </summary>
        private void ThreadParticipantLeaves(ParticipantLeavesMessage msg)
        {
            if (currentSession.Participants.Count == 0)
            {
                return;
            }

            // RemoveParticipant is passed this new participant, which carries only the device id
            // and device type, rather than the stored p1.
            FlowParticipant p = new FlowParticipant();
            p.FlowDevice.DeviceId = msg.DeviceId;

            FlowParticipant p1 = currentSession.GetParticipantByDeviceId(msg.DeviceId);

            if (p1 == null)
                return;

            if (p1.FlowParticipantStatus != FlowParticipantStatus.Connected)
                return;

            //Si existe el correo correspondiente y existe la levantada de mano, la removemos
            RemoveRiseHandNotification(msg.DeviceId);


            p.FlowDevice.DeviceInfo.Type = p1.FlowDevice.DeviceInfo.Type;


            // The status changes before the connected count is recomputed below, so the count no
            // longer includes this participant.
            p1.ChangeParticipantStatusToDisConnected();//Se cambia el estado a desconectado
            List<string> paramList = new List<string>();
            // The notification parameter is "StudentId-FirstName LastName", for example "42-Ana
            // Ruiz".
            paramList.Add("" + p1.Student.StudentId + "-" + p1.Student.FirstName + " " + p1.Student.LastName + "");
            notificationCenter.ShowMessage("sc_notification_participant_leave", 3, notificationCenter.VPAD_OFF_ICON, NotificationType.vPad, (int)DateTime.Now.TimeOfDay.TotalSeconds, paramList, string.Empty);


            currentSession.RemoveParticipant(p);
            // Only participants still in the Connected state are counted, so disconnected entries
            // that stay in the list do not raise NumParticipants.
            this.NumParticipants = currentSession.Participants.Cast<FlowParticipant>().Count(participant => participant.FlowParticipantStatus == FlowParticipantStatus.Connected);

            _messageRouter.HandleMessage(new ParticipantLeavesThreadMessage()
            {
                DeviceId = msg.DeviceId
            });
        }

        /// <summary>
        /// Stops the question countdown timer directly on the calling thread.
        /// </summary>
        void HandleStopQuestionCountDownMessage(StopQuestionCountDownMessage msg)
        {
            _countDownQuestion.Stop();
        }

        /// <summary>
        /// Sends the current question's responses to each device on a new thread that has the
        /// caller's culture, so the progress messages can arrive while the caller carries on.
        /// </summary>
        void HandleSendingResponsesToVpadMessage(SendingResponsesToVpadMessage msg)
        {
            new Thread(() =>
            {
                SendindResponsesToVpad(msg.cSendAverage);
            })
            { CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentCulture }.Start();
        }

        /// <summary>
        /// Sends the current question's responses to every participant whose device type is Other
        /// or vPad. A progress percentage is posted after each send, and a final "100" is posted
        /// even when no participant qualified. The total comes from the session's count of
        /// participants connected with a vPad.
        /// </summary>
        private void SendindResponsesToVpad(bool cSendAverage)
        {
            int num = 0;
            int numParticipants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetNumberOfParticipantsConnectedWithVpad();
            foreach (FlowParticipant flowParticipant in currentSession.Participants)
            {
                FlowDeviceType deviceType = flowParticipant.FlowDevice.DeviceInfo.Type;
                // Device types are compared by their names; any type other than Other or vPad is
                // skipped and does not add to num.
                if (!deviceType.ToString().CompareTo(FlowDeviceType.Other.ToString()).Equals(0) &&
                  !deviceType.ToString().CompareTo(FlowDeviceType.vPad.ToString()).Equals(0))
                    continue;
                vPadManager.SendResponsesToVpadMessage(flowParticipant, cSendAverage, currentQuestion.Question.QuestionType);
                num++;
                _messageRouter.HandleMessage(new ProgressSendingResponsesToVpadMessage()
                {
                    Num = calculateStudentProgress(num, numParticipants).ToString()
                });
            }
            _messageRouter.HandleMessage(new ProgressSendingResponsesToVpadMessage()
            {
                Num = "100"
            });
        }

        /// <summary>
        /// Runs the session-results send on a new thread that has the caller's culture.
        /// </summary>
        void HandleSendingSessionResultsToVpadMessage(SendingSessionResultsToVpadMessage msg)
        {
            new Thread(() =>
            {
                SendindSessionResultsToVpad(msg);
            })
            { CurrentCulture = Thread.CurrentThread.CurrentCulture, CurrentUICulture = Thread.CurrentThread.CurrentCulture }.Start();
        }

        /// <summary>
        /// Same loop as the per-question send, but it sends whole-session results, including the
        /// average and detailed-question flags from the message. It finishes with a progress
        /// message of "100".
        /// </summary>
        private void SendindSessionResultsToVpad(SendingSessionResultsToVpadMessage msg)
        {
            int num = 0;
            int numParticipants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetNumberOfParticipantsConnectedWithVpad();
            foreach (FlowParticipant flowParticipant in currentSession.Participants)
            {
                FlowDeviceType deviceType = flowParticipant.FlowDevice.DeviceInfo.Type;
                if (deviceType.ToString().CompareTo(FlowDeviceType.Other.ToString()).Equals(0) ||
                  deviceType.ToString().CompareTo(FlowDeviceType.vPad.ToString()).Equals(0))
                {
                    this.vPadManager.SendSessionResultsToVpadMessage(flowParticipant, msg.cSendAverage, msg.cDetailedQuestions);
                    num++;
                    _messageRouter.HandleMessage(new ProgressSendingSessionResultsToVpadMessage()
                    {
                        Num = calculateStudentProgress(num, numParticipants).ToString()
                    });
                }
            }
            _messageRouter.HandleMessage(new ProgressSendingSessionResultsToVpadMessage()
            {
                Num = "100"
            });
        }

        /// <summary>
        /// Integer percentage of num out of numParticipants, with the fraction dropped. For
        /// example, 3 of 4 gives 300/4 = 75, and 1 of 3 gives 33. A total of zero gives 0 rather
        /// than a division by zero.
        /// </summary>
        private int calculateStudentProgress(int num, int numParticipants)
        {
            int result;
            if (numParticipants == 0)
            {
                result = 0;
            }
            else
            {
                result = (num * 100) / numParticipants;
            }
            return result;
        }

        /// <summary>
        /// Stores a text comment from a device as the Comment of that participant's response. When
        /// the message's InternalId matches no question, the current question is used instead. For
        /// a ConstructedResponse from a non-vPad device, license limits and the change-answer rule
        /// apply and test statistics are updated. Every other case simply overwrites the comment.
        /// </summary>
        void HandleCommentReceivedMessage(CommentReceivedMessage msg)
        {
            string internalId = msg.InternalId;
            FlowQuestion workQuestion = currentSession.GetQuestionById(internalId);
            if (workQuestion == null)
                workQuestion = currentQuestion;
            if (workQuestion == null)
                return;
            FlowParticipant workParticipant = currentSession.GetParticipantByDeviceId(msg.DeviceId);
            // As in the response handler, a comment from an unknown device id is ignored.
            if (workParticipant == null)
                return;
            // Participants that are not visible for this question are ignored.
            if (!workParticipant.IsVisible)
                return;
            FlowResponse response = getUserResponse(workQuestion, workParticipant);
            if (workQuestion.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
            {
                if (workParticipant.FlowDevice.DeviceInfo.Type != FlowDeviceType.vPad)
                {
                    // A true result means a license limit was hit; the participant has already
                    // been notified and the comment is dropped.
                    if (CheckLicenseResponseLimitations(workParticipant, workQuestion, msg.DeviceId))
                        return;
                    // An empty Comment means this is the device's first answer, so the
                    // partial-answer statistics are counted only here.
                    if (string.IsNullOrEmpty(response.Comment))
                    {
                        if (currentSession.currentTestStats != null)
                        {
                            //Add the partial answers
                            currentSession.currentTestStats.addStudentAnswer(msg.InternalId, msg.DeviceId);

                        }

                        response.Comment = msg.Comment;
                        response.TimeToResponse = elapsedTime;
                        workQuestion.AddStudentResponse(response);

                        // The finished-question counter is raised when this response makes the
                        // number of responses equal to the number of participants.
                        if (currentSession.currentTestStats != null && workQuestion.StudentResponses.Count == currentSession.GetNumberOfParticipants())
                            currentSession.currentTestStats.addFinishedQuestion();

                        // Statistics are scheduled rather than sent at once. The delay is
                        // TIMER_INTERVAL plus 2 per participant, so with 30 participants it is
                        // TIMER_INTERVAL + 60.
                        _messageRouter.HandleScheduledMessage(new QuestionStatisticsUpdatedMessage(workQuestion), TIMER_INTERVAL + this.NumParticipants * 2);
                    }
                    else//Ya tiene respuesta
                    {
                        // A second comment replaces the first only if answer changes are allowed
                        // globally or the session is in test voting; otherwise it is silently
                        // dropped.
                        if (DomainConfig.AllowChangeAnswer || currentSession.Status == FlowSessionStatus.TestVoting)
                        {
                            response.isChanged = true;
                            response.Comment = msg.Comment;
                            response.TimeToResponse = elapsedTime;
                            workQuestion.AddStudentResponse(response);

                            _messageRouter.HandleScheduledMessage(new QuestionStatisticsUpdatedMessage(workQuestion), TIMER_INTERVAL + this.NumParticipants * 2);
                        }
                    }
                }
                else
                {
                    // vPad comments on constructed questions overwrite the comment without license
                    // checks, statistics or a response time.
                    response.Comment = msg.Comment;
                    workQuestion.AddStudentResponse(response);

                    _messageRouter.HandleScheduledMessage(new QuestionStatisticsUpdatedMessage(workQuestion), TIMER_INTERVAL + this.NumParticipants * 2);
                }
            }
            else
            {
                response.Comment = msg.Comment;
                workQuestion.AddStudentResponse(response);

                _messageRouter.HandleScheduledMessage(new QuestionStatisticsUpdatedMessage(workQuestion), TIMER_INTERVAL + this.NumParticipants * 2);
            }
        }

        /// <summary>
        /// Returns the question's existing response for the participant's device, or a new one. A
        /// new response, or one with no student attached, is bound to this question and
        /// participant. The caller still has to pass it to AddStudentResponse to store it.
        /// </summary>
        FlowResponse getUserResponse(FlowQuestion workQuestion, FlowParticipant workParticipant)
        {

            FlowResponse response = workQuestion.GetResponseByDeviceId(workParticipant.FlowDevice.DeviceId) ?? new FlowResponse();
            if (response.TeachingSessionStudent != null)
            {
                return response;
            }

            response.TeachingSessionQuestion = workQuestion;
            response.TeachingSessionStudent = workParticipant;

            return response;
        }

        /// <summary>
        /// Answers a device's refresh request according to the session status. During question
        /// voting the current question is sent again, during test voting the test is sent again,
        /// and otherwise the device gets the welcome message.
        /// </summary>
        void HandleRefreshReceivedMessage(RefreshReceivedMessage msg)
        {
            switch (currentSession.Status)
            {
                case FlowSessionStatus.Voting:
                    ReSendQuestion(msg.DeviceId, msg.Content);
                    break;
                case FlowSessionStatus.TestVoting:
                    ReSendTest(msg.DeviceId, msg.Content);
                    break;
                default:
                    vPadManager.sendWelcomeMessage(currentSession.GetParticipantByDeviceId(msg.DeviceId));
                    break;
            }
        }

        /// <summary>
        /// Sends the current question to the device again. If the refresh content carries an
        /// auditMode element, the audit state is also restored using the current question's
        /// InternalId.
        /// </summary>
        private void ReSendQuestion(string deviceId, string content)
        {
            vPadManager.StartQuestion(currentQuestion, currentSession.GetParticipantByDeviceId(deviceId));
            if (content.Contains("<auditMode>"))
            {
                CheckAuditMessage(deviceId, content, currentQuestion.getQuestionDefinition().InternalId);
            }
        }

        /// <summary>
        /// Sends the current test to the device again. The empty question number makes
        /// CheckAuditMessage take the question id from the refresh content instead.
        /// </summary>
        private void ReSendTest(string deviceId, string content)
        {
            vPadManager.StartTest(currentTest, currentSession.GetParticipantByDeviceId(deviceId));
            if (content.Contains("<auditMode>"))
            {
                CheckAuditMessage(deviceId, content, string.Empty);
            }
        }

        /// <summary>
        /// Wraps the content in a single root element so that sibling elements in the content form
        /// one valid XML document. It then reads the first auditMode element. Only the exact text
        /// "true" starts audit mode, using questionNumber, or the content's first questionId
        /// element when questionNumber is empty.
        /// </summary>
        private void CheckAuditMessage(string deviceId, string content, string questionNumber)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml("<node>" + content + "</node>");
            string auditMode = xml.GetElementsByTagName("auditMode")[0].InnerText;
            if (auditMode == "true")
            {
                vPadManager.sendStartAuditMessage(deviceId,
                    questionNumber != string.Empty ? questionNumber : xml.GetElementsByTagName("questionId")[0].InnerText);
            }
        }

        /// <summary>
        /// Entry point for an answer from a device. Nothing is stored while the session is Ready or
        /// on Break, or when the question, the participant or the participant's visibility is
        /// missing. Nothing is stored either when AllowChangeAnswer says an existing answer must
        /// stand.
        /// </summary>
        public void HandleResponseReceivedMessage(ResponseReceivedMessage msg)
        {
            if (this.currentSession.Status == FlowSessionStatus.Ready || this.currentSession.Status == FlowSessionStatus.Break)
                return;

            FlowQuestion flowQuestion = currentSession.GetQuestionById(msg.InternalId);
            if (flowQuestion == null)
                return;
            FlowParticipant participant = currentSession.GetParticipantByDeviceId(msg.DeviceId);
            if (participant == null)
                return;

            if (!participant.IsVisible)
                return;//participant not checked in this question, ignoring

            if (AllowChangeAnswer(flowQuestion, participant, msg.DeviceId))
                return;

            ProcessResponse(msg, flowQuestion, participant);
        }

        /// <summary>
        /// Normalises the answer text and rejects values that are not valid for the question. It
        /// then stores the answer according to question type: constructed responses from non-vPad
        /// devices and essays go into Comment, and everything else goes through
        /// addResponseToQuestion. Statistics are scheduled only when the answer is not rejected.
        /// </summary>
        private void ProcessResponse(ResponseReceivedMessage msg, FlowQuestion q, FlowParticipant p)
        {
            msg.Response = SetResponseFriendlyLabel(q, msg.Response, p.FlowDevice.DeviceInfo.Type);

            // The result object is a shared field, so its values are copied out here before any
            // other call can overwrite them.
            AvailableResponse resp = ResponseNotAviable(msg.InternalId, msg.Response);
            if (resp.NotAviable)
                return;
            msg.Response = resp.response;
            if (q.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse)
            {
                if (p.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad)
                {
                    // vPad answers to constructed questions are stored as regular responses;
                    // addResponseToQuestion does its own license check.
                    addResponseToQuestion(msg.DeviceId, msg.Response, q, p);
                }
                else
                {
                    if (CheckLicenseResponseLimitations(p, q, msg.DeviceId))
                        return;

                    FlowResponse response = getUserResponse(q, p);
                    // dtxInsert stays true only for a first answer, so re-answers are marked
                    // isChanged and never counted twice in the partial or finished statistics.
                    bool dtxInsert = true;
                    if (!string.IsNullOrEmpty(response.Comment))//Si ya tiene respuesta no se debe sumar al FinishedQuestions
                    {
                        response.isChanged = true;
                        dtxInsert = false;
                    }
                    if (dtxInsert)
                    {
                        if (currentSession.currentTestStats != null)
                        {
                            //Add the partial answers
                            currentSession.currentTestStats.addStudentAnswer(msg.InternalId, msg.DeviceId);

                        }
                    }
                    response.Comment = msg.Response;
                    response.TimeToResponse = elapsedTime;
                    q.AddStudentResponse(response);

                    // The finished-question count is bumped when the number of responses
                    // equals the number of participants. The count is read after this
                    // response is added.
                    if (dtxInsert && currentSession.currentTestStats != null && q.StudentResponses.Count == currentSession.GetNumberOfParticipants())
                        currentSession.currentTestStats.addFinishedQuestion();
                }
            }
            else if (q.getQuestionDefinition().QuestionType == QuestionType.Essay)
            {
                // Essay answers overwrite any earlier text without license checks or test
                // statistics; a non-empty earlier answer is only marked as changed.
                FlowResponse response = getUserResponse(q, p);
                if (!string.IsNullOrEmpty(response.Comment))
                {
                    response.isChanged = true;
                }
                response.Comment = msg.Response;
                response.TimeToResponse = elapsedTime;
                q.AddStudentResponse(response);
            }
            else
            {
                addResponseToQuestion(msg.DeviceId, msg.Response, q, p);
            }
            // after every response, the statistic is send to relevant clients

            _messageRouter.HandleScheduledMessage(
                new QuestionStatisticsUpdatedMessage(
                    currentSession.GetQuestionById(msg.InternalId)), TIMER_INTERVAL + this.NumParticipants * 2);
        }

        /// <summary>
        /// Converts a device's raw answer into the label form the question uses. Non-constructed
        /// answers are trimmed and upper-cased. Text question types are returned unchanged. For
        /// vPad and Other devices "10" first becomes "0". True/false answers become A/B or 1/2.
        /// Other choice answers are mapped one character at a time between digits and letters, so
        /// that 1..9 and 0 stand for A..I and J.
        /// </summary>
        private string SetResponseFriendlyLabel(FlowQuestion quest, string Response, FlowDeviceType devicetype)
        {

            // Empty or null input becomes an empty string before the question is read.
            if (string.IsNullOrEmpty(Response))
                return string.Empty;

            bool UseLetters = quest.getQuestionDefinition().UseLetters;

            if (quest != null)
            {
                if (quest.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse)
                {
                    Response = Response.Trim().ToUpper();
                }
            }

            if (quest.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse || quest.getQuestionDefinition().QuestionType == QuestionType.ShortAnswer ||
                quest.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse || quest.getQuestionDefinition().QuestionType == QuestionType.Essay)
                return Response;

            if (devicetype.Equals(FlowDeviceType.Other) || devicetype.Equals(FlowDeviceType.vPad))
            {
                // Collapsing "10" to one character lets the per-character mapping below treat the
                // tenth choice as a single symbol; for example "10" with letters becomes "0", then
                // "J".
                Response = Response.Replace("10", "0");
            }

            if (quest != null)
            {
                if (quest.getQuestionDefinition().QuestionType == QuestionType.TrueFalse)
                {

                    // The checks run one after another on the updated value. Each result (A, B, 1,
                    // 2) already matches the UseLetters setting, so later checks leave it alone.
                    // For example "T" without letters becomes "1" and stays "1".
                    if (Response.CompareTo("T") == 0 && UseLetters)
                        Response = "A";
                    if (Response.CompareTo("T") == 0 && !UseLetters)
                        Response = "1";
                    if (Response.CompareTo("F") == 0 && UseLetters)
                        Response = "B";
                    if (Response.CompareTo("F") == 0 && !UseLetters)
                        Response = "2";
                    if (Response.CompareTo("1") == 0 && UseLetters)
                        Response = "A";
                    if (Response.CompareTo("2") == 0 && UseLetters)
                        Response = "B";
                    if (Response.CompareTo("A") == 0 && !UseLetters)
                        Response = "1";
                    if (Response.CompareTo("B") == 0 && !UseLetters)
                        Response = "2";

                    return Response;
                }

                if (quest.getQuestionDefinition().QuestionType != QuestionType.ShortAnswer)
                {
                    // Each character is mapped on its own, so a multi-choice answer keeps its
                    // order, and characters outside the mapping, such as commas, pass through
                    // unchanged. For example "13" with letters becomes "AC".
                    String tempResponse = Response;
                    Response = string.Empty;
                    foreach (char c in tempResponse)
                    {

                        if (UseLetters)
                        {

                            switch (c)
                            {

                                case '0':
                                    Response += "J";
                                    break;

                                case '1':
                                    Response += "A";
                                    break;

                                case '2':
                                    Response += "B";
                                    break;

                                case '3':
                                    Response += "C";
                                    break;

                                case '4':
                                    Response += "D";
                                    break;

                                case '5':
                                    Response += "E";
                                    break;

                                case '6':
                                    Response += "F";
                                    break;

                                case '7':
                                    Response += "G";
                                    break;

                                case '8':
                                    Response += "H";
                                    break;

                                case '9':
                                    Response += "I";
                                    break;

                                default:
                                    Response += c;
                                    break;
                            }
                        }
                        else
                        {
                            switch (c)
                            {

                                case 'A':
                                    Response += "1";
                                    break;

                                case 'B':
                                    Response += "2";
                                    break;

                                case 'C':
                                    Response += "3";
                                    break;

                                case 'D':
                                    Response += "4";
                                    break;

                                case 'E':
                                    Response += "5";
                                    break;

                                case 'F':
                                    Response += "6";
                                    break;

                                case 'G':
                                    Response += "7";
                                    break;

                                case 'H':
                                    Response += "8";
                                    break;

                                case 'I':
                                    Response += "9";
                                    break;

                                case 'J':
                                    Response += "0";
                                    break;

                                default:
                                    Response += c;
                                    break;
                            }
                        }
                    }

                    // Without letters the tenth choice, J, was mapped to "0" and is now written as
                    // "10". For example "J" gives "0" and then "10". With letters no "0" remains,
                    // so nothing changes.
                    Response = Response.Replace("0", "10");

                }
            }

            return Response;
        }
        /// <summary>
        /// Returns true when a new answer must be ignored. That happens when changes are not
        /// allowed globally, the session is not in test voting, and the device already has a stored
        /// answer. For constructed questions on non-vPad devices, an existing non-empty Comment
        /// also counts as an answer. During test voting answers can always be replaced.
        /// </summary>
        private bool AllowChangeAnswer(FlowQuestion q, FlowParticipant p, string DeviceId)
        {
            if (DomainConfig.AllowChangeAnswer)
                return false;
            if (currentSession.Status != FlowSessionStatus.TestVoting)//nunca se debe re-enviar respuesta
            {
                FlowResponse response = q.GetResponseByDeviceId(DeviceId);
                if (response != null && !DomainConfig.AllowChangeAnswer)
                {
                    if (response.Response != null)
                        return true;
                    if (q.getQuestionDefinition().QuestionType == QuestionType.ConstructedResponse
                        && p.FlowDevice.DeviceInfo.Type.ToString().CompareTo(FlowDeviceType.vPad.ToString()) != 0
                        && !string.IsNullOrEmpty(response.Comment))
                        return true;
                }
            }
            return false;
        }

        #region controling numbers of responss

        /// <summary>
        /// Returns true when the response must be blocked, after notifying the participant. The
        /// overall participant limit is checked first. Devices of type Other or vPad must also pass
        /// the vPad response limit.
        /// </summary>
        private bool CheckLicenseResponseLimitations(FlowParticipant participant, FlowQuestion q, string deviceId)
        {
            
            if (!CheckNumberOfResponses(q, deviceId))
            {
                NumberOfUsersExceded(participant);
                return true;
            }

            if (participant.FlowDevice.DeviceInfo.Type == FlowDeviceType.Other || participant.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad)
            {
                if (!CheckNumberOfVpadResponses(q, deviceId))
                {
                    NumberOfVpadUsersExceded(participant);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Below the license's MaxParticipants any device may add a response. At or above the
        /// limit, only a device that already has a response on this question passes, so it can
        /// update its answer. For example, with MaxParticipants 25 and 25 responses, a new device
        /// gets false.
        /// </summary>
        private bool CheckNumberOfResponses(FlowQuestion q, string deviceId)
        {
            if (q.StudentResponses.Count() < ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().MaxParticipants)
            {
                return true;
            }

            return q.GetResponseByDeviceId(deviceId) != null;
        }

        #endregion

        /// <summary>
        /// Checks the answer against the question and returns the shared _aviableResponse with
        /// NotAviable and the value to store. A true/false or multiple-choice answer must equal one
        /// of the defined answers exactly, or it is rejected. A multiple-select answer is rebuilt
        /// in a fixed order from the choices it mentions. Any other question type is accepted
        /// unchanged.
        /// </summary>
        private AvailableResponse ResponseNotAviable(string InternalId, string Response)
        {
            FlowQuestion Question = currentSession.GetQuestionById(InternalId);

            if (Question.getQuestionDefinition().QuestionType == QuestionType.TrueFalse || Question.getQuestionDefinition().QuestionType == QuestionType.MultipleChoice)
            {
                foreach (FlowAnswer answ in Question.getQuestionDefinition().Answers)
                {
                    if (answ.Answer == Response)
                    {
                        _aviableResponse.NotAviable = false;
                        _aviableResponse.response = Response;
                        return _aviableResponse;
                    }
                }
                _aviableResponse.NotAviable = true;
                _aviableResponse.response = Response;
                return _aviableResponse;
            }
            else if (Question.getQuestionDefinition().QuestionType == QuestionType.MultipleSelect)
            {
                // Only choices within the number of defined answers are kept; the first choice is
                // always kept when present.
                int maxAnswers = Question.getQuestionDefinition().Answers.Count;
                // "10" becomes "0" first, so that the tenth choice is not also read as choice 1 by
                // the IndexOf checks below.
                Response = Response.Replace("10", "0");
                if (Question.getQuestionDefinition().UseLetters)
                {
                    // The answer is rebuilt in A..J order, and repeated or reordered picks
                    // collapse. With 4 answers, "CA1" gives "AC" and "15" gives "A", because E is
                    // beyond the fourth answer.
                    string newResponse = string.Empty;
                    if (Response.IndexOf("1") > -1 | Response.IndexOf("A") > -1)
                        newResponse += "A";

                    if ((Response.IndexOf("2") > -1 | Response.IndexOf("B") > -1))
                        if (maxAnswers > 1)
                            newResponse += "B";

                    if ((Response.IndexOf("3") > -1 | Response.IndexOf("C") > -1))
                        if (maxAnswers > 2)
                            newResponse += "C";

                    if ((Response.IndexOf("4") > -1 | Response.IndexOf("D") > -1))
                        if (maxAnswers > 3)
                            newResponse += "D";

                    if ((Response.IndexOf("5") > -1 | Response.IndexOf("E") > -1))
                        if (maxAnswers > 4)
                            newResponse += "E";

                    if ((Response.IndexOf("6") > -1 | Response.IndexOf("F") > -1))
                        if (maxAnswers > 5)
                            newResponse += "F";

                    if ((Response.IndexOf("7") > -1 | Response.IndexOf("G") > -1))
                        if (maxAnswers > 6)
                            newResponse += "G";

                    if ((Response.IndexOf("8") > -1 | Response.IndexOf("H") > -1))
                        if (maxAnswers > 7)
                            newResponse += "H";

                    if ((Response.IndexOf("9") > -1 | Response.IndexOf("I") > -1))
                        if (maxAnswers > 8)
                            newResponse += "I";

                    if ((Response.IndexOf("0") > -1 | Response.IndexOf("J") > -1))
                        if (maxAnswers > 9)
                            newResponse += "J";

                    // An answer with no choice inside the allowed range is rejected with an empty
                    // response.
                    if (newResponse.Length == 0)
                    {
                        _aviableResponse.NotAviable = true;
                        _aviableResponse.response = newResponse;
                        return _aviableResponse;
                    }
                    else
                    {
                        _aviableResponse.NotAviable = false;
                        _aviableResponse.response = newResponse;
                        return _aviableResponse;
                    }

                }
                else
                {
                    // The same rebuild in digit form. The tenth choice is written as "10", and
                    // with 4 answers "B4" gives "24".
                    string newResponse = string.Empty;
                    if (Response.IndexOf("1") > -1 | Response.IndexOf("A") > -1)
                        newResponse += "1";

                    if ((Response.IndexOf("2") > -1 | Response.IndexOf("B") > -1))
                        if (maxAnswers > 1)
                            newResponse += "2";

                    if ((Response.IndexOf("3") > -1 | Response.IndexOf("C") > -1))
                        if (maxAnswers > 2)
                            newResponse += "3";

                    if ((Response.IndexOf("4") > -1 | Response.IndexOf("D") > -1))
                        if (maxAnswers > 3)
                            newResponse += "4";

                    if ((Response.IndexOf("5") > -1 | Response.IndexOf("E") > -1))
                        if (maxAnswers > 4)
                            newResponse += "5";

                    if ((Response.IndexOf("6") > -1 | Response.IndexOf("F") > -1))
                        if (maxAnswers > 5)
                            newResponse += "6";

                    if ((Response.IndexOf("7") > -1 | Response.IndexOf("G") > -1))
                        if (maxAnswers > 6)
                            newResponse += "7";

                    if ((Response.IndexOf("8") > -1 | Response.IndexOf("H") > -1))
                        if (maxAnswers > 7)
                            newResponse += "8";

                    if ((Response.IndexOf("9") > -1 | Response.IndexOf("I") > -1))
                        if (maxAnswers > 8)
                            newResponse += "9";

                    if ((Response.IndexOf("0") > -1 | Response.IndexOf("J") > -1))
                        if (maxAnswers > 9)
                            newResponse += "10";

                    if (newResponse.Length == 0)
                    {
                        _aviableResponse.NotAviable = true;
                        _aviableResponse.response = newResponse;
                        return _aviableResponse;
                    }
                    else
                    {
                        _aviableResponse.NotAviable = false;
                        _aviableResponse.response = newResponse;
                        return _aviableResponse;
                    }
                }
            }

            _aviableResponse.NotAviable = false;
            _aviableResponse.response = Response;
            return _aviableResponse;
        }

        /// <summary>
        /// Stores a choice-style answer through AddOrUpdateResponseByStudent, which reports through
        /// newResponse whether the device answered for the first time. Test statistics count only
        /// first answers to non-essay questions. A FlowResponseUpdatedMessage is sent only when
        /// flowDeviceManager reports isMobiViewPresent.
        /// </summary>
        private void addResponseToQuestion(string deviceId, string response, FlowQuestion q, FlowParticipant participant)
        {
            if (participant == null || q == null)
                return;

            if(CheckLicenseResponseLimitations(participant, q, deviceId))
                return;

            bool newResponse = false;
            FlowResponse res = q.AddOrUpdateResponseByStudent(participant, response, elapsedTime, false, ref newResponse);

            // A null result means nothing was stored, so statistics and the update message are
            // skipped.
            if (res == null)
                return;
            if (q.Question.QuestionType != QuestionType.Essay)
                if (newResponse && currentSession.currentTestStats != null)
                {
                    //Add the stats
                    currentSession.currentTestStats.addStudentAnswer(q.getQuestionDefinition().InternalId, deviceId);

                    // The count is read after this response has been added, so the response that
                    // brings the count to the number of participants is the one that marks the
                    // question finished.
                    if (q.StudentResponses.Count == currentSession.GetNumberOfParticipants())
                        currentSession.currentTestStats.addFinishedQuestion();
                }

            if (flowDeviceManager.isMobiViewPresent)
                _messageRouter.HandleMessage(new FlowResponseUpdatedMessage(res));
        }
    }
}
