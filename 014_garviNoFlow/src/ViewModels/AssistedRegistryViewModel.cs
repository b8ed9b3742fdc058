/*
 * Drives an assisted registration screen that steps through the session roster one student at a
 * time while devices are matched to students. On construction, InitViewModel subscribes to seven
 * router messages, copies the controller's roster into a list of per-student view models and
 * selects the first entry. Navigation keeps a zero-based _studentIndex here and mirrors it into
 * the SessionController through SetCurrentStudent and currentStudentIndex. The match and unmatch
 * handlers read currentStudentIndex back to find the list slot to replace. The AutoAdvance
 * property starts or ends the controller's timed mode, tick messages update the countdown, and
 * CloseAssistedRegistry removes the handlers before ending registration.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.FlowUtils.messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FlowDomain;
using garviNo.Cornerstone.Domain.Entities;
namespace garviNo.Flow.ViewModels
{
    public class AssistedRegistryViewModel : FlowViewModel
    {
        private string _nextLabel;
        private string _assistedTitle;
        private string _previousLabel;
        private string _autoAdvanceLabel;
        private string _closeLabel;
        private string _firstNameLabel;
        private string _explanation;
        private string _lastNameLabel;
        private string _studentIdLabel;
        private string _deviceIdLabel;
        /// <summary>
        /// Starts as an empty student view model so bindings to CurrentStudent have an object
        /// before the roster is loaded; it is replaced by a list entry once a student is selected.
        /// </summary>
        private AssistedRegistryStudentViewModel _currentStudent = new AssistedRegistryStudentViewModel();
        /// <summary>
        /// Countdown text in whole seconds, set from tick messages and reset when auto-advance
        /// moves to another student; empty until then.
        /// </summary>
        private string _timeleft = string.Empty;
        /// <summary>
        /// Set only by the automatic-ended handler, so that the next false assignment to
        /// AutoAdvance skips EndRegistry; the setter clears it again.
        /// </summary>
        private bool _automaticEnd;
        private List<AssistedRegistryStudentViewModel> _students;
        private string _currentStudentNumber = string.Empty;
        private bool _autoAdvance;
        /// <summary>
        /// Zero-based position in _students; CurrentStudentNumber shows it one-based, so index 0 is
        /// shown as "1".
        /// </summary>
        private int _studentIndex = 0;
        private string _totalNumberStudents = string.Empty;

        public AssistedRegistryViewModel()
        {
            InitViewModel();
            // The initial header class comes from the configured touch mode;
            // HandleChangeToTouchMode updates it later from messages.
            IsTouchModeHeader = FlowBaseConfig.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        public AssistedRegistryStudentViewModel CurrentStudent
        {
            get
            {
                return _currentStudent;
            }

            set
            {
                SetProperty(nameof(CurrentStudent), ref _currentStudent, value);
            }
        }

        public string NextLabel
        {
            get
            {
                return _nextLabel;
            }
            set
            {
                SetProperty(nameof(NextLabel), ref _nextLabel, value);
            }
        }

        public string AssistedTitle
        {
            get
            {
                return _assistedTitle;
            }
            set
            {
                SetProperty(nameof(AssistedTitle), ref _assistedTitle, value);
            }
        }

        public string PreviousLabel
        {
            get
            {
                return _previousLabel;
            }
            set
            {
                SetProperty(nameof(PreviousLabel), ref _previousLabel, value);
            }
        }

        public string AutoAdvanceLabel
        {
            get
            {
                return _autoAdvanceLabel;
            }
            set
            {
                SetProperty(nameof(AutoAdvanceLabel), ref _autoAdvanceLabel, value);
            }
        }

        public string CloseLabel
        {
            get
            {
                return _closeLabel;
            }
            set
            {
                SetProperty(nameof(CloseLabel), ref _closeLabel, value);
            }
        }

        public string FirstNameLabel
        {
            get
            {
                return _firstNameLabel;
            }
            set
            {
                SetProperty(nameof(FirstNameLabel), ref _firstNameLabel, value);
            }
        }

        public string Explanation
        {
            get
            {
                return _explanation;
            }
            set
            {
                SetProperty(nameof(Explanation), ref _explanation, value);
            }
        }

        public string LastNameLabel
        {
            get
            {
                return _lastNameLabel;
            }
            set
            {
                SetProperty(nameof(LastNameLabel), ref _lastNameLabel, value);
            }
        }

        public string StudentIdLabel
        {
            get
            {
                return _studentIdLabel;
            }
            set
            {
                SetProperty(nameof(StudentIdLabel), ref _studentIdLabel, value);
            }
        }

        public string DeviceIdLabel
        {
            get
            {
                return _deviceIdLabel;
            }
            set
            {
                SetProperty(nameof(DeviceIdLabel), ref _deviceIdLabel, value);
            }
        }

        public string TimeLeft
        {
            get
            {
                return _timeleft;
            }
            set
            {
                SetProperty(nameof(TimeLeft), ref _timeleft, value);
            }
        }

        public string CurrentStudentNumber
        {
            get
            {
                return _currentStudentNumber;
            }
            set
            {
                SetProperty(nameof(CurrentStudentNumber), ref _currentStudentNumber, value);
            }
        }

        public string TotalNumberStudents
        {
            get
            {
                return _totalNumberStudents;
            }
            set
            {
                SetProperty(nameof(TotalNumberStudents), ref _totalNumberStudents, value);
            }
        }
      
        /// <summary>
        /// Reads the _students field when enumeration starts, so a rebuild in
        /// UpdateAssistedRegistryStudents does not disturb an enumeration already in progress.
        /// </summary>
        public IEnumerable<AssistedRegistryStudentViewModel> Students
        {
            get
            {
                foreach (AssistedRegistryStudentViewModel s in _students)
                {
                    yield return s;
                }
            }
        }

        public bool AutoAdvance
        {
            get
            {
                return this._autoAdvance;
            }
            set
            {
                SetProperty(nameof(AutoAdvance), ref this._autoAdvance, value);
                // The branch runs on every assignment and reads the field just written, so
                // assigning the same value again repeats the controller call.
                if (this._autoAdvance)
                {
                    ApplicationContainer.Instance.ResolveConcrete<SessionController>().AssistedRegistryAutomaticStart();
                }
                else
                {
                    // Turning off calls EndRegistry unless the automatic-ended handler has flagged
                    // that the run already ended; the flag is cleared either way, so it covers a
                    // single assignment.
                    if (!this._automaticEnd)
                        EndAutoAdvanceMode();
                    this._automaticEnd = false;
                }
            }
        }

        public void InitViewModel()
        {
            // Clears the total and replaces the list, so a repeated call starts from an empty
            // roster; each call also registers the seven handlers once more.
            _totalNumberStudents = string.Empty;
            _students = new List<AssistedRegistryStudentViewModel>();

            //HANDLERS
            messageRouter.AddHandler<AssistedRegistryNextStudentMessage>(this.HandleAssistedRegistryNextStudentMessage);
            messageRouter.AddHandler<ParticipantsUpdatedMessage>(this.HandleParticipantsUpdatedMessage);
            messageRouter.AddHandler<ParticipantMatchedMessage>(this.HandleParticipantMatchedMessage);
            messageRouter.AddHandler<ParticipantUnmatchedMessage>(this.HandleParticipantUnmatchedMessage);
            messageRouter.AddHandler<AssistedRegistryTickMessage>(this.HandleAssistedRegistryTickMessage);
            messageRouter.AddHandler<AssistedRegistryAutomaticEndedMessage>(this.HandleAssistedRegistryAutomaticEndedMessage);
            messageRouter.AddHandler<ParticipantRegistrationMessage>(this.HandleParticipantRegistrationMessage);

            // The foreach below casts each IStudent to FlowStudent and throws InvalidCastException
            // if an entry is of another type.
            List<IStudent> roster = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.RosterStudents;

            foreach (FlowStudent student in roster)
            {
                // IsMatched is true only for a non-zero value: null or 0 give false, and 1 gives
                // true. A matched student's DeviceId comes from the session participant's device;
                // unmatched students get a single space.
                AssistedRegistryStudentViewModel vm = new AssistedRegistryStudentViewModel()
                {
                    StudentId = student.StudentId,
                    FirstName = student.FirstName,
                    LastName = student.LastName,
                    IsMatched = (student.IsMatched.HasValue && student.IsMatched != 0),
                    DeviceId = (student.IsMatched.HasValue && student.IsMatched != 0) ? ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetParticipantByStudentId(student.StudentId).FlowDevice.DeviceId : " "
                };

                _students.Add(vm);
            }

            // Writes the field directly, so the explicit notification at the end announces the
            // total; three roster entries give "3".
            _totalNumberStudents =   Students.Count().ToString();

            // With an empty roster no student is selected and CurrentStudent keeps its previous
            // object.
            if (_students.Count > 0)
                SelectFirstStudent();

            // Writing the field instead of the property avoids the setter, which for false would
            // call EndRegistry during initialization.
            _autoAdvance = false;
            RaisePropertyChanged(nameof(AutoAdvance));
            RaisePropertyChanged(nameof(Students));
            RaisePropertyChanged(nameof(TotalNumberStudents));
        }

        void HandleParticipantRegistrationMessage(ParticipantRegistrationMessage msg)
        {
            // Marks the displayed student as matched to the registering device. In auto-advance
            // mode it then moves to the next student, which also restarts the countdown; at the
            // last student it stays put.
            CurrentStudent.Matched(msg.DeviceId);

            if (AutoAdvance)
                GoToNextStudent();
        }

        /// <summary>
        /// All seven handlers added in InitViewModel are removed here, the registration handler
        /// included.
        /// </summary>
        public void DisableHandlers()
        {
            messageRouter.RemoveHandler<ParticipantRegistrationMessage>(this.HandleParticipantRegistrationMessage);
            messageRouter.RemoveHandler<AssistedRegistryNextStudentMessage>(this.HandleAssistedRegistryNextStudentMessage);
            messageRouter.RemoveHandler<ParticipantsUpdatedMessage>(this.HandleParticipantsUpdatedMessage);
            messageRouter.RemoveHandler<ParticipantMatchedMessage>(this.HandleParticipantMatchedMessage);
            messageRouter.RemoveHandler<ParticipantUnmatchedMessage>(this.HandleParticipantUnmatchedMessage);
            messageRouter.RemoveHandler<AssistedRegistryTickMessage>(this.HandleAssistedRegistryTickMessage);
            messageRouter.RemoveHandler<AssistedRegistryAutomaticEndedMessage>(this.HandleAssistedRegistryAutomaticEndedMessage);
        }

        public void SetModalMode(bool isModelMode)
        {
            // Only forwards the flag to the controller; this view model keeps no copy of it.
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible = isModelMode;
        }

        /* selected first student */
        private void SelectFirstStudent()
        {
            // Passes 0 to SetCurrentStudent so the controller's current student matches the
            // reset index.
            _currentStudentNumber = "1";
            // CurrentStudentNumber and CurrentStudent are written through their fields, so the two
            // notifications at the end are what announce them.
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().SetCurrentStudent(0);
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentStudentIndex = 0;
            _currentStudent = _students[0];
            // Resetting the index makes the next and previous moves count from the first entry
            // after a roster rebuild.
            _studentIndex = 0;
            RaisePropertyChanged(nameof(CurrentStudentNumber));
            RaisePropertyChanged(nameof(CurrentStudent));
        }

        /* unmatch participant */
        public void UnMatchParticipant()
        {
            // Does nothing for an unmatched student. Otherwise the participant for this student id
            // is looked up and its InternalId goes to the controller. The list entry is changed by
            // HandleParticipantUnmatchedMessage, not here.
            if (!CurrentStudent.IsMatched)
                return;

            FlowParticipant participant = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetParticipantByStudentId(CurrentStudent.StudentId);
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().UnmatchParticipantAssistedRegistry(participant.InternalId);
        }

        /* handle next student message */
        public void HandleAssistedRegistryNextStudentMessage(AssistedRegistryNextStudentMessage msg)
        {
            GoToNextStudent();
        }

        /* handle participants updated message */
        public void HandleParticipantsUpdatedMessage(ParticipantsUpdatedMessage msg)
        {
            // Rebuilding is skipped while the session is in assisted registration. Otherwise
            // auto-advance is turned off through the property, which calls EndRegistry unless the
            // automatic-end flag is set, and the list is rebuilt.
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            if (session.Status == FlowSessionStatus.AssistedRegistration)
                return;
             
            AutoAdvance = false;
            UpdateAssistedRegistryStudents();
        }

        /* go to previous student */
        public void GoToPreviousStudent()
        {
            // Stops at the first student; there is no wrap-around.
            if (_studentIndex <= 0)
                return;

            _studentIndex--;
            ChangeStudent();
        }

        /* go to next student */
        public void GoToNextStudent()
        {
            // Stops at the last student. With an empty list, Count - 1 is -1, so 0 >= -1 returns
            // before any index is used; with three students, index 2 also returns.
            if (_studentIndex >= _students.Count - 1)
                return;

            _studentIndex++;
            ChangeStudent();
        }

        /* change student */
        private void ChangeStudent()
        {
            _currentStudent = _students[_studentIndex];
            // The number is one-based: index 4 shows "5".
            CurrentStudentNumber = (_studentIndex + 1) + "";
            UpdateCurrentStudent();

            if (AutoAdvance)
            {
                // In auto-advance mode the countdown restarts from the configured time divided by
                // 1000, so a setting of 15000 shows "15", and the controller is told to reset for
                // the new student.
                TimeLeft = (FlowBaseConfig.AssistedRegistryAutoAdvanceTime / 1000) + "";
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().ResetAssistedRegistry();
            }
        }

        /* update current student*/
        private void UpdateCurrentStudent()
        {
            RaisePropertyChanged(nameof(CurrentStudent));
            // The controller holds the index both through SetCurrentStudent and through
            // currentStudentIndex; the match and unmatch handlers read currentStudentIndex, so it
            // must track _studentIndex.
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().SetCurrentStudent(_studentIndex);
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentStudentIndex = _studentIndex;
        }

        /* handle participant matched */
        public void HandleParticipantMatchedMessage(ParticipantMatchedMessage msg)
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            // Student data comes from the controller's currentStudent rather than from the list,
            // and the device comes from the message's participant.
            FlowStudent student = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentStudent;
            // Matches outside assisted registration are ignored.
            if (session.Status != FlowSessionStatus.AssistedRegistration)
                return;

            /* find the student and update */
            _currentStudent = new AssistedRegistryStudentViewModel()
            {
                StudentId = student.StudentId,
                FirstName = student.FirstName,
                LastName = student.LastName,
                DeviceId = msg.participant.FlowDevice.DeviceId,
                IsMatched = true
            };

            // The new view model goes into the slot at the controller's currentStudentIndex, so
            // the list entry and CurrentStudent are the same object.
            if (_students.Count > 0)
            {
                int studentIndex = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentStudentIndex;
                _students[studentIndex] = _currentStudent;
            }

            // Students is announced so list bindings pick up the replaced entry;
            // UpdateCurrentStudent then announces CurrentStudent and sends the index to the
            // controller again.
            RaisePropertyChanged(nameof(Students));
            UpdateCurrentStudent();
        }

        /* handle participant unmatched message */
        public void HandleParticipantUnmatchedMessage(ParticipantUnmatchedMessage msg)
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            if (session.Status != FlowSessionStatus.AssistedRegistration)
                return;

            // Unlike the matched handler, this edits the current object in place and only clears
            // IsMatched; the slot assignment below puts that object back at the controller's
            // index.
            _currentStudent.IsMatched = false;
            if (_students.Count > 0)
            {
                int studentIndex = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentStudentIndex;
                _students[studentIndex] = _currentStudent;
            }

            RaisePropertyChanged(nameof(Students));
            UpdateCurrentStudent();
        }

        /* update students */
        private void UpdateAssistedRegistryStudents()
        {
            FlowSession session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            // Unlike InitViewModel, a matched student's DeviceId comes from the student record
            // itself, and unmatched students leave DeviceId unassigned instead of getting a space.
            _students = new List<AssistedRegistryStudentViewModel>();
            foreach (FlowStudent student in session.RosterStudents)
            {
                AssistedRegistryStudentViewModel vm = new AssistedRegistryStudentViewModel()
                {
                    StudentId = student.StudentId,
                    FirstName = student.FirstName,
                    LastName = student.LastName,
                    IsMatched = (student.IsMatched.HasValue && student.IsMatched != 0)
                };

                if (vm.IsMatched)
                    vm.DeviceId = student.DeviceId;

                _students.Add(vm);
            }

            // Assigned through the property, so its notification fires here rather than being
            // raised separately.
            TotalNumberStudents =  Students.Count().ToString();

            RaisePropertyChanged(nameof(Students));
            if (_students.Count > 0)
                SelectFirstStudent();
        }

        /* auto advance methods */
        private void StartAutoAdvanceMode()
        {
            // Sets the field and raises the notification without going through the setter, so the
            // controller's automatic start is not requested.
            this._autoAdvance = true;
            RaisePropertyChanged(nameof(AutoAdvance));
        }

        private void EndAutoAdvanceMode()
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().EndRegistry();
        }

        private void HandleAssistedRegistryTickMessage(AssistedRegistryTickMessage msg)
        {
            // Shows the seconds from the message as text: 7 becomes "7".
            TimeLeft = msg.secondsLeft + "";
        }

        private void HandleAssistedRegistryAutomaticEndedMessage(AssistedRegistryAutomaticEndedMessage msg)
        {
            // The flag must be set before the assignment, because the setter reads it to skip
            // EndRegistry and then clears it.
            _automaticEnd = true;
            AutoAdvance = false;
        }

        /* close Assisted registry */
        public void CloseAssistedRegistry()
        {
            // The view model stops receiving its seven message types before the controller ends
            // assisted registration.
            DisableHandlers();
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().EndAssistedRegistry();
        }

        /* change language message */
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /* change string localization */
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // Each label is read from the resource manager by key and set through its property, so
            // each raises its own change notification.
            FirstNameLabel = rm.GetString("assreg_first_name");
            LastNameLabel = rm.GetString("assreg_last_name");
            StudentIdLabel = rm.GetString("assreg_student_id");
            DeviceIdLabel = rm.GetString("assreg_device_id");
            NextLabel = rm.GetString("assreg_next");
            PreviousLabel = rm.GetString("assreg_prev");
            CloseLabel = rm.GetString("assreg_close");
            AutoAdvanceLabel = rm.GetString("assreg_enable_timer");
            AssistedTitle = rm.GetString("assreg_title");
            Explanation = rm.GetString("assreg_student_instructions");
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            // The header class string gains the touchMode token when the message turns touch mode
            // on.
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        /// <summary>
        /// Leaves the router handlers registered; CloseAssistedRegistry is the path that removes
        /// them.
        /// </summary>
        public override void Close()
        {
            
        }
    }
}
