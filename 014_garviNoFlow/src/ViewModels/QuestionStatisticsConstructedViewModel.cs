/*
 * Drives a results view in which the teacher picks participants and watches their drawn responses
 * in viewers run by a CRViewManagerViewModel. Participant view models sit in a locked list that
 * RefreshParticipants mirrors from the current session. Router messages keep their connection
 * state and drawings current. InitViewModel must run first: it builds the list, stores the
 * question and registers the handlers. SetResultsMode then switches between live monitoring
 * (Voting, Test) and showing stored responses. Selecting a participant opens a viewer and sends an
 * audit-start message, and deselecting it sends audit-end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Text.RegularExpressions;

using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;

using garviNo.FlowUtils.messages;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;

using FlowDomain;

namespace garviNo.Flow.ViewModels
{
    public class QuestionStatisticsConstructedViewModel : FlowViewModel
    {
        //Properties
        [NonSerialized]
        public static IMessageRouter MessageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        /// <summary>
        /// Exposes the mode enum's name for binding; the mode itself changes through
        /// SetResultsMode, which raises this property's change notification.
        /// </summary>
        public string CurrentMode
        {
            get { return _currentMode.ToString(); }
            set
            {
                string mode = _currentMode.ToString();
                SetProperty(ref mode, value);
            }
        }
        private ResultsMode _currentMode;
        /// <summary>
        /// SelectParticipant reads this question's InternalId, so SetQuestion or InitViewModel must
        /// have set it before any participant is selected.
        /// </summary>
        private FlowQuestion _currentQuestion;

        //ViewModel of the CRViewManager
        public CRViewManagerViewModel CRViewManagerViewModel { get; set; }

        //Participants of the session
        public IEnumerable<QuestionStatisticsConstructedParticipantViewModel> Participants
        {
            // The lock on _participants is held for the whole enumeration, including whatever the
            // caller does per item; the same thread may re-enter it, as RefreshParticipants does
            // through FindParticipantVMByDeviceId.
            get
            {
                lock (_participants)
                    foreach(var part in _participants)
                        yield return part;
            }
        }

        private string _backgroundUrl;
        private string _studentText;
        private string _noParticipantSelectedText;
        /// <summary>
        /// Doubles as the lock object for every read and change of the participant list.
        /// </summary>
        private readonly List<QuestionStatisticsConstructedParticipantViewModel> _participants;

        //QuestionStatistics constructor
        public QuestionStatisticsConstructedViewModel(ResultsMode currentMode)
        {
            _participants = new List<QuestionStatisticsConstructedParticipantViewModel>();

            // The viewer manager reports a viewer the user closed through this callback, so the
            // participant's selection and audit stay in step with the viewers.
            CRViewManagerViewModel = new CRViewManagerViewModel {
                RequestRemoveViewerCallback = RemoveViewerRequested
            };
            RaisePropertyChanged("CRViewManagerViewModel");

            _currentMode = currentMode;
            // Runs before any question is set, so in QuestionEnded mode the panel starts with the
            // no-data text.
            ChangeStringsLocalization();
        }

        //Initialize the ViewModel of the current question
        public void InitViewModel(FlowQuestion q)
        {
            // The list is filled first because SetQuestion calls UnselectAll, which walks it; the
            // handlers go last so no message arrives before the list and question exist.
            RefreshParticipants();
            SetQuestion(q);
            EnableHandlers();
        }

        //Enable message routings 
        public void EnableHandlers()
        {
            // Visible doubles as the "handlers registered" flag, so a second call does not add
            // every handler twice; DisableHandlers clears it.
            if (Visible) return;

            MessageRouter.AddHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            MessageRouter.AddHandler<ShapeMessageReceivedMessage>(HandleShapeMessageReceivedMessage);
            MessageRouter.AddHandler<UndoShapeMessageReceivedMessage>(HandleUndoShapeMessageReceivedMessage);
            MessageRouter.AddHandler<ParticipantLeavesThreadMessage>(HandleParticipantLeavesThreadMessage);
            MessageRouter.AddHandler<ParticipantJoinsMessage>(HandleParticipantJoinsMessage);
            MessageRouter.AddHandler<RefreshReceivedMessage>(HandleRefreshReceivedMessage);

            Visible = true;
        }

        //Disable message routings
        public void DisableHandlers()
        {
            MessageRouter.RemoveHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            MessageRouter.RemoveHandler<ShapeMessageReceivedMessage>(HandleShapeMessageReceivedMessage);
            MessageRouter.RemoveHandler<UndoShapeMessageReceivedMessage>(HandleUndoShapeMessageReceivedMessage);
            MessageRouter.RemoveHandler<ParticipantLeavesThreadMessage>(HandleParticipantLeavesThreadMessage);
            MessageRouter.RemoveHandler<ParticipantJoinsMessage>(HandleParticipantJoinsMessage);
            MessageRouter.RemoveHandler<RefreshReceivedMessage>(HandleRefreshReceivedMessage);

            Visible = false;
        }

        //Methods called when the CRViewManager calls the RemoveViewer callback
        private void RemoveViewerRequested(string deviceId)
        {
            // Ignores ids with no participant view model; otherwise ends the audit, drops the
            // viewer and clears the selection, mirroring the deselect branch of SelectParticipant.
            QuestionStatisticsConstructedParticipantViewModel partVM = FindParticipantVMByDeviceId(deviceId);
            if (partVM == null)
                return;

            FlowViewModel.messageRouter.HandleMessage(new ParticipantAuditEndMessage { DeviceId = partVM.DeviceId });
            CRViewManagerViewModel.RemoveViewer(partVM.DeviceId);
            partVM.ParticipantSelected = false;

            // The panel shows its no-participant text again only once the last selected
            // participant is gone.
            int selectedParticipantsCount = Participants
                                            .Where(p => p.ParticipantSelected).Count();

            NoParticipantSelected = selectedParticipantsCount == 0;
        }

        //Method thats change the current mode
        public void SetResultsMode(ResultsMode mode)
        {
            _currentMode = mode;
            // Monitor mode is on only while responses are live (Voting or Test).
            CRViewManagerViewModel.MonitorMode = (mode == ResultsMode.Voting || mode == ResultsMode.Test);

            // The QuestionStart handler exists only from Voting until QuestionEnded or TestEnded,
            // so each new question in that span resets the viewers.
            if (mode == ResultsMode.Voting)
                MessageRouter.AddHandler<QuestionStartMessage>(HandleQuestionStartMessage);

            if (mode == ResultsMode.QuestionEnded)
                MessageRouter.RemoveHandler<QuestionStartMessage>(HandleQuestionStartMessage);

            if (mode == ResultsMode.TestEnded)
                MessageRouter.RemoveHandler<QuestionStartMessage>(HandleQuestionStartMessage);

            // Same text choice as ChangeStringsLocalization, made again because the mode has just
            // changed.
            switch (_currentMode)
            {
                case ResultsMode.Voting:
                    NoParticipantSelectedText = rm.GetString("qs_co_no_participant_selected_voting");
                    break;
                case ResultsMode.QuestionEnded:
                    if (_currentQuestion == null || _currentQuestion.StudentResponses.Count == 0)
                    {
                        NoParticipantSelectedText = rm.GetString("sr_quest_no_data");
                        NoParticipantSelected = true;
                    }
                    else
                    {
                        // The setter raises only on a change, so the explicit raise below makes
                        // bound views refresh even when the value was already false.
                        NoParticipantSelected = false;
                        RaisePropertyChanged("NoParticipantSelected");
                    }
                    break;
                default:
                    NoParticipantSelectedText = rm.GetString("qs_co_no_participant_selected");
                    break;
            }

            RaisePropertyChanged("CurrentMode");
        }

        //Private methods called when it is the time to QuestionStart Message
        private void HandleQuestionStartMessage(QuestionStartMessage msg)
        {
            // Resets the view for the new question: its background, an empty viewer set, and no
            // selected participants.
            SetBackground(msg.question.getQuestionDefinition().QuestionExtContent);

            CRViewManagerViewModel.RemoveAllViewers();
            CRViewManagerViewModel.CurrentQuestion = msg.question;

            foreach (var p in Participants.Where(p => p.ParticipantSelected))
                p.clearSelection();

            RaisePropertyChanged("Participants");
        }

        //Set the url of the Background image
        public string BackgroundUrl
        {
            get { return _backgroundUrl; }
            set { SetProperty(ref _backgroundUrl, value); }
        }

        //Set the text for the Status Bar when is request to see the responses of a participant
        public string StudentText
        {
            get { return _studentText; }
            set { SetProperty(ref _studentText, value); }
        }

        //Set the text for the Right Bar when no participant is select
        public string NoParticipantSelectedText
        {
            get { return _noParticipantSelectedText; }
            set { SetProperty( ref _noParticipantSelectedText, value); }
        }

        //Set the current question
        public void SetQuestion(FlowQuestion q)
        {
            _currentQuestion = q;
            // Each question starts with no participant selected; UnselectAll also resets the side
            // panel state.
            UnselectAll();
        }

        /// <summary>
        /// Only the viewer manager's background changes; BackgroundUrl is left as it is.
        /// </summary>
        public void SetBackground(string backgroundUrl)
        {
            CRViewManagerViewModel.BackgroundImage = backgroundUrl;
        }

        //Undo the last shape received of a student
        private void HandleUndoShapeMessageReceivedMessage(UndoShapeMessageReceivedMessage msg)
        {
            CRViewManagerViewModel.UndoShape(msg.DeviceId);
        }

        //Add the last shape received of a student
        private void HandleShapeMessageReceivedMessage(ShapeMessageReceivedMessage msg)
        {
            DrawShapesForDevice(msg.DeviceId, msg.Shape);
        }

        //The participant that leave the thread is removed from the list. If it is selected, it removes it from the viewers of the CRvm
        private void HandleParticipantLeavesThreadMessage(ParticipantLeavesThreadMessage msg)
        {
            // Matches on exact device-id equality; the participant stays in the list, marked
            // disconnected.
            foreach(var part in Participants.Where(part => part.DeviceId.CompareTo(msg.DeviceId) == 0))
            { 
                // A viewer open for this participant is closed and its audit ended before the
                // selection is cleared.
                if (part.ParticipantSelected)
                {
                    FlowViewModel.messageRouter.HandleMessage(new ParticipantAuditEndMessage { DeviceId = part.DeviceId });
                    CRViewManagerViewModel.RemoveViewer(part.DeviceId);
                }
                part.clearSelection();
                // Setting NotIsVpad2 together with Disconected keeps SelectParticipant from
                // picking this participant until a join message resets both fields.
                part.NotIsVpad2 = true;
                part.Status = FlowParticipantStatus.Disconected;
            }
        }

        //Draw the shapes received of a device in its viewer
        public void DrawShapesForDevice(string deviceId, string shapes)
        {
            const string shapesTag = "<shapes>";

            // The loading indicator is hidden first, so even an empty or short payload clears it.
            CRViewManagerViewModel.HideLoading(deviceId);
            // Anything shorter than "<shapes>" (8 characters), such as an empty response, draws
            // nothing.
            if (shapes.Length < shapesTag.Length)
                return;

            // Looks for the wrapper within the first 9 characters; a payload without it, such as a
            // single shape element, is passed whole as one shape.
            if (!shapes.Substring(0, shapesTag.Length + 1).Contains(shapesTag))
            {
                CRViewManagerViewModel.AddShape(deviceId, shapes);
                return;
            }

            // A wrapped payload with two or more "</shape>" closing tags goes to the manager in
            // one bulk call; "</shapes>" itself does not match the pattern.
            if (Regex.Matches(shapes, "</shape>").Count > 1)
            {
                CRViewManagerViewModel.AddShapes(deviceId, shapes);
                return;
            }

            // Wrapped payloads with at most one "</shape>", e.g. "<shapes><line/></shapes>", clear
            // the viewer and are redrawn child by child ("<line/>" here).
            CRViewManagerViewModel.ResetViewer(deviceId);
            // A null XmlResolver stops the parser from fetching any external resources named in
            // the payload.
            XmlDocument shapesDoc = new XmlDocument { XmlResolver = null };
            shapesDoc.LoadXml(shapes);
            XmlNodeList shapeNodes = shapesDoc.SelectNodes("/shapes/*");
            if (shapeNodes == null)
                return;

            foreach (XmlNode shapeNode in shapeNodes)
                CRViewManagerViewModel.AddShape(deviceId, shapeNode.OuterXml);
        }

        private void HandleParticipantsUpdatedMessage(ParticipantsUpdatedMessage msg)
        {
        }

        //The participant is joining the question
        private void HandleParticipantJoinsMessage(ParticipantJoinsMessage msg)
        {
            // Joins only matter while responses are live (Test or Voting).
            if (_currentMode != ResultsMode.Test && _currentMode != ResultsMode.Voting) return;

            // A participant who left keeps its view model, so a rejoin just reconnects the first
            // disconnected match and re-reads whether the device is a vPad2.
            foreach(var part in Participants.Where(part
                   => part.DeviceId == msg.participant.FlowDevice.DeviceId && part.Status == FlowParticipantStatus.Disconected))
            {
                part.Status = FlowParticipantStatus.Connected;
                part.NotIsVpad2 = !(msg.participant.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad2);
                return;
            }

            // No disconnected view model matched, so the joiner may be new and the list is rebuilt
            // from the session.
            RefreshParticipants();
        }

        //Find the participant in the session using the device
        static FlowParticipant FindParticipantByDeviceId(List<ITeachingSessionStudent> participants, string deviceId)
        {
            // Locks the session's list while scanning it and returns the first participant whose
            // device id matches, or null.
            lock(participants)
                foreach (var p in participants.Cast<FlowParticipant>().Where(p => p.FlowDevice.DeviceId == deviceId))
                    return p;
            return null;
        }
        
        /// <summary>
        /// Returns the first view model with this device id, or null.
        /// </summary>
        private QuestionStatisticsConstructedParticipantViewModel FindParticipantVMByDeviceId(string deviceId)
        {
            lock (_participants)
                foreach (var pvm in _participants.Where(pvm => pvm.DeviceId == deviceId))
                    return pvm;
            return null;
        }

        //Method called when a RefreshReceivedMessage is received. If the auditMode is set to true,
        //the last response of the device to the given question is drawn again.
        private void HandleRefreshReceivedMessage(RefreshReceivedMessage msg)
        {
            XmlDocument xmldoc = new XmlDocument { XmlResolver = null };
            // Wrapping the content in one root element lets it hold several top-level elements,
            // such as auditMode and questionId, and still parse.
            xmldoc.LoadXml("<node>" + msg.Content + "</node>");

            // Only content carrying an auditMode element whose text is exactly "true" causes a
            // redraw.
            if (msg.Content.Contains("<auditMode>"))
            {
                string auditMode = xmldoc.GetElementsByTagName("auditMode")[0].InnerText;

                if (auditMode == "true")
                {
                    FlowResponse lastResponseReceived = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetQuestionById(xmldoc.GetElementsByTagName("questionId")[0].InnerText).GetResponseByDeviceId(msg.DeviceId);
                    // With no stored response an empty string is passed, which only hides the
                    // loading indicator.
                    DrawShapesForDevice(msg.DeviceId, lastResponseReceived != null? lastResponseReceived.Response:String.Empty);
                }
            }
        }

        //Method called to refresh the lists of participants
        public void RefreshParticipants()
        {
            // Syncs in two passes under the list lock: add session participants that are missing,
            // then drop view models whose device left the session.
            lock (_participants)
            {
                // if a session participant is not in current student list, add it
                FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
                // The session's own list is locked while it is read, the same object
                // FindParticipantByDeviceId locks again on this thread.
                List<ITeachingSessionStudent> tempParticipants = session.Participants;
                lock (tempParticipants)
                    foreach (FlowParticipant participant in tempParticipants)
                    {
                        // skip the participants that are already in the list
                        if(FindParticipantVMByDeviceId(participant.FlowDevice.DeviceId) != null)
                            continue;
                        // NotIsVpad2 ends up false only for a vPad2 device that is not
                        // disconnected, and only such participants can be selected.
                        var qParticipantViewModel = new QuestionStatisticsConstructedParticipantViewModel
                        {
                            DeviceId = participant.FlowDevice.DeviceId,
                            FirstName = participant.Student.FirstName,
                            LastName = participant.Student.LastName,
                            StudentId = participant.Student.StudentId,
                            ParticipantSelected = false,
                            Status = participant.FlowParticipantStatus,
                            NotIsVpad2 = (!(participant.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad2) || 
                                            (participant.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad2 && 
                                            participant.FlowParticipantStatus == FlowParticipantStatus.Disconected))
                        };
                        _participants.Add(qParticipantViewModel);
                    }

                // With an empty list there is nothing to remove, and no change notification is
                // raised.
                if (_participants.Count <= 0)
                    return;

                // remove all elements from the StatisticsViewModel list that are not in the session participants list
                // a copy is required since the list is modified while iterating
                var auxParts = new List<QuestionStatisticsConstructedParticipantViewModel>(_participants);
                // Iterates a copy because entries are removed from _participants inside the loop.
                foreach (QuestionStatisticsConstructedParticipantViewModel qParsviewModel in auxParts
                                            .Where(pvm => FindParticipantByDeviceId(tempParticipants, pvm.DeviceId) == null))
                {
                    // A selected participant that leaves the session also loses its viewer.
                    if (qParsviewModel.ParticipantSelected)
                        CRViewManagerViewModel.RemoveViewer(qParsviewModel.DeviceId);
                    _participants.Remove(qParsviewModel);
                }

                RaisePropertyChanged("Participants");
            }
        }

        //Determine if participant is selected or not
        private bool _noParticipantSelected = true;
        /// <summary>
        /// Raises its notification only when the value changes, which is why some callers raise it
        /// by hand after setting it.
        /// </summary>
        public bool NoParticipantSelected
        {
            get { return _noParticipantSelected; }
            set
            {
                if (_noParticipantSelected != value)
                {
                    _noParticipantSelected = value;
                    RaisePropertyChanged("NoParticipantSelected");
                }
            }
        }

        //Selects specific Participant
        public void SelectParticipant(string deviceId)
        {
            // Toggles each connected vPad2 participant with this id; ids that match nothing,
            // disconnected ones or non-vPad2 devices are left alone.
            foreach(var p in Participants.Where( p => p.DeviceId == deviceId 
                                                       && p.Status == FlowParticipantStatus.Connected && !p.NotIsVpad2))
            {
                if (!p.ParticipantSelected)
                {
                    // The viewer caption is "StudentId - FirstName LastName", e.g. "S1 - A B"; the
                    // viewer shows a loading indicator until shapes arrive.
                    CRViewManagerViewModel.AddViewer(p.DeviceId,
                        p.StudentId + " - " + p.FirstName + " " + p.LastName,
                        rm.GetString("crvm_load_error"));
                    CRViewManagerViewModel.ShowLoading(p.DeviceId);
                    // Asks for this participant's audit to start on the current question's
                    // InternalId.
                    FlowViewModel.messageRouter.HandleMessage(new ParticipantAuditStartMessage { DeviceId = p.DeviceId,
                                                                                                 QuestionNumber = _currentQuestion.getQuestionDefinition().InternalId});
                }
                else
                {
                    FlowViewModel.messageRouter.HandleMessage(new ParticipantAuditEndMessage { DeviceId = p.DeviceId });
                    CRViewManagerViewModel.RemoveViewer(p.DeviceId);
                }

                p.ParticipantSelected = !p.ParticipantSelected;

                // In Voting and Test the shapes arrive later through messages; in other modes the
                // stored response to the session's last question is drawn at once.
                if (_currentMode == ResultsMode.Voting || _currentMode == ResultsMode.Test)
                    continue;
                
                FlowQuestion flowQ = (FlowQuestion) ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetLastQuestion();
                FlowResponse flowResponse = flowQ.GetResponseByDeviceId(p.DeviceId);
                string shapes = flowResponse != null ? flowResponse.Response : String.Empty;

                DrawShapesForDevice(p.DeviceId, shapes);                
            }

            // Recomputed from the whole list after toggling, so several selections are counted
            // correctly.
            NoParticipantSelected = !Participants.Any(p => p.ParticipantSelected);
        }

        public void UnselectAll()
        {
            foreach(var pvm in Participants.Where(p => p.ParticipantSelected))
            {
                // Viewers are closed only when the session status is End or Results; in every
                // state the selection is cleared and an audit-end message sent.
                if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowSessionStatus.End ||
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowSessionStatus.End ||
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status == FlowSessionStatus.Results)
                    CRViewManagerViewModel.RemoveViewer(pvm.DeviceId);
                pvm.ParticipantSelected = false;
                FlowViewModel.messageRouter.HandleMessage(new ParticipantAuditEndMessage { DeviceId = pvm.DeviceId });
            }
            
            // Resets the side panel state once every participant is deselected.
            SetPanelInfoStatistics();
        }
    
        public void SetPanelInfoStatistics()
        {
            // Starts from "nothing selected"; in QuestionEnded with at least one stored response
            // the panel is switched off again and the change raised explicitly.
            NoParticipantSelected = true;

            if (_currentMode == ResultsMode.QuestionEnded)
            {
                NoParticipantSelectedText = rm.GetString("sr_quest_no_data");

                if((_currentQuestion != null && _currentQuestion.StudentResponses.Count > 0))
                {
                    NoParticipantSelected = false;
                    RaisePropertyChanged("NoParticipantSelected");
                }
            }
        }

        #region ChangeLanguage
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Sealed because the constructor calls it, so no subclass can override a method that runs
        /// before its own construction ends.
        /// </summary>
        public override sealed void ChangeStringsLocalization(bool silentChange = false)
        {
            // Refreshes every localized string this view shows, picking the no-participant text
            // from the current mode.
            StudentText = rm.GetString("qs_co_table_stud");

            switch (_currentMode)
            {
                case ResultsMode.Voting:
                    NoParticipantSelectedText = rm.GetString("qs_co_no_participant_selected_voting");
                    break;
                case ResultsMode.QuestionEnded:
                    if (_currentQuestion == null || _currentQuestion.StudentResponses.Count == 0)
                    {
                        NoParticipantSelectedText = rm.GetString("sr_quest_no_data");
                        NoParticipantSelected = true;
                    }
                    else
                    {
                        NoParticipantSelected = false;
                        RaisePropertyChanged("NoParticipantSelected");
                    }
                    break;
                default:
                    NoParticipantSelectedText = rm.GetString("qs_co_no_participant_selected");
                    break;
            }
        }
        #endregion

        #region ModeTouch
        public override void HandleChangeToTouchMode(TouchModeMessage msg) { }
        #endregion

        #region CloseMethod
        public override void Close() {}
        #endregion

    }
}
