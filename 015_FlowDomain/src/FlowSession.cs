using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using System.Xml.Serialization;
using garviNo.Cornerstone.Utility;
using System.Security.Cryptography;


namespace FlowDomain
{
    public class FlowSession : garviNo.Cornerstone.Domain.Entities.TeachingSession
    {
        public FlowSession()
        {
            // This constructor does not create Students or Questions. It is the only one that
            // creates testStats.
            this.Id = Guid.NewGuid();
            Participants = new List<ITeachingSessionStudent>();
            RosterStudents = new List<IStudent>();
            Status = FlowSessionStatus.Ready;
            PreviousStatus = FlowSessionStatus.Ready;
            this.testStats = new Dictionary<string, FlowTestStats>();
        }

        public LMSCourse currentLmsCourse;  // we track one because we cannot store two on the session

        public FlowSession(String id, string name, string description)
        {
            SessionName = name;
            SessionDescription = description;
            this.CreatedTime = DateTime.Now;
            Students = new HashSet<ITeachingSessionStudent>();
            Questions = new HashSet<ITeachingSessionQuestion>();
            RosterStudents = new List<IStudent>();
            Participants = new List<ITeachingSessionStudent>();
            Status = FlowSessionStatus.Ready;
            PreviousStatus = FlowSessionStatus.Ready;
            SessionVersion = (System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetExecutingAssembly()).GetName().Version;
        }

        #region MISC
        public string SessionId { get; set; }

        public string SessionDescription { get; set; }

        public Version SessionVersion { get; set; }

        public FlowSessionStatus Status { get; set; }

        public FlowSessionStatus PreviousStatus { get; set; }

        public string Channel { get; set; }

        public bool EnableAutoRegistry { get; set; }

        private bool _isAnonymous = false;
        public bool isAnonymous
        {
            get
            {
                return _isAnonymous;
            }
            set
            {
                this._isAnonymous = value;
                // Changing anonymity recounts visible participants so that the cached count
                // follows the change.
                this.updateNumberOfParticipants();
            }
        }

        #endregion

        #region STUDENTS
        /**
     * This attribute will contain the list of students what we get from
     * the Course Entry. This students will be used to associate
     * with other students that connect to the session on tester
     */
        public List<IStudent> RosterStudents
        {
            get;
            set;
        }

        /**
     * This attribute is used to keep the list of devices
     * connected to the session. The devices will be mapped with the 
     * students who join to the session. 
     */
        public List<ITeachingSessionStudent> Participants
        {
            get;
            set;
        }

        /**
         * This methods adds a student to the session. When a student connect to the session from test applet, the session
         * will get the credentials of the student for add it the list.
         */
        public bool AddParticipant(FlowParticipant participantToAdd)
        {
            lock (Participants)
            {
                foreach (FlowParticipant p in Participants)
                {
                    if (p.FlowDevice.DeviceId == participantToAdd.FlowDevice.DeviceId)
                    {
                        // A device that joins again keeps its existing entry and is only marked
                        // connected. Returning false tells the caller that nothing was added and
                        // the count is unchanged.
                        p.ChangeParticipantStatusToConnected();
                        return false;
                    }
                }

                Participants.Add(participantToAdd);
                // This counts every new device whether or not it is visible.
                // updateNumberOfParticipants later replaces the value with the visible-only count,
                // so the two can differ until that runs.
                this.lastNumberOfParticipants++;
                participantDictionaryIsDirty = true;
            }
            return true;
        }

        /// <summary>
        /// Returns the id of the participant if it is in the session
        /// </summary>
        /// <param name="participant"></param>
        /// <returns> 
        /// If the participant is in the session returns a number different to 0
        /// If the participant is not in the session returns 0.
        /// </returns>
        public int IsParticipantInSessionByDeviceId(string deviceId)
        {
            int idFlowParticipant = 0;// we will use this id for find on the list of participants
            // and set some values

            lock (Participants)
            {
                string buscarDeviceId = deviceId;
                foreach (FlowParticipant part in Participants)
                {
                    if (part.FlowDevice.DeviceId == buscarDeviceId)
                    {
                        // The loop does not stop at a match, so the last participant with this
                        // device id wins. A result of 0 means the device is not in the session.
                        idFlowParticipant = part.InternalId;
                    }
                }
            }
            return idFlowParticipant;
        }

        public int IsParticipantInSessionByStudentId(FlowParticipant participant)
        {
            int idFlowParticipant = 0;// we will use this id for find on the list of participants
            // and set some values            
            if (String.IsNullOrEmpty(participant.Student.StudentId)) return -1; // assume it remains anonymous
            foreach (FlowParticipant p in Participants)
            {
                // The ToUpper on both sides makes the match ignore case, so "ab12" and "AB12" are
                // the same student.
                if (p.Student.StudentId != null && p.Student.StudentId.ToUpper() == participant.Student.StudentId.ToUpper()) idFlowParticipant = p.InternalId;
            }
            return idFlowParticipant;
        }

        Dictionary<string, FlowParticipant> participantDictionary;
        bool participantDictionaryIsDirty = true;
        int lastNumberOfParticipants = 0; // cache num disconnected
        public FlowParticipant GetParticipantByDeviceId(string deviceId)
        {
            // The dictionary is rebuilt lazily. Any code that adds or removes participants must
            // set participantDictionaryIsDirty, or lookups will read stale entries.
            if (participantDictionary == null || participantDictionaryIsDirty)
            {
                buildParticipantDictionary(this.Participants);
            }

            // A miss in the cached dictionary falls back to a linear scan under the lock, so a
            // participant added since the last rebuild can still be found.
            if (participantDictionary.ContainsKey(deviceId))
            {
                return participantDictionary[deviceId];
            }

            lock (Participants)
            {
                return Participants.Cast<FlowParticipant>().FirstOrDefault(p => p.FlowDevice.DeviceId == deviceId);
            }
        }

        private void buildParticipantDictionary(List<ITeachingSessionStudent> partList)
        {
            participantDictionary = new Dictionary<string, FlowParticipant>();
            lock (Participants)
            {
                foreach (FlowParticipant part in Participants)
                {
                    // Dictionary.Add throws if two participants share a DeviceId. AddParticipant
                    // never adds a second entry for the same device id, which keeps the keys
                    // unique.
                    participantDictionary.Add(part.FlowDevice.DeviceId, part);
                }
            }
            participantDictionaryIsDirty = false;
        }

        public int GetNumberOfParticipantsConnected()
        {
            //have to bind this here because Count() uses the 
            //getCoutMethod for Participants and that shouldn't 
            //potentially be exposed to other classes.
            lock (Participants)
            {
                // Connected here means both the Connected status and IsVisible. Hidden devices are
                // left out even when they are connected.
                return Participants.Cast<FlowParticipant>().Count(participant => (participant.FlowParticipantStatus == FlowParticipantStatus.Connected && participant.IsVisible == true));
            }
        }

        //used by bridge for Numpar < 10 logic
        public void updateNumberOfParticipants()
        {
            int fullCount = 0;
            lock (Participants)
            {
                // Only visible participants are counted. Disconnected ones still count while they
                // stay visible.
                fullCount += Participants.Cast<FlowParticipant>().Count(part => (part.IsVisible == true));
                this.lastNumberOfParticipants = fullCount;
            }
        }
        public int GetNumberOfParticipants()
        {
            return this.lastNumberOfParticipants;
        }

        public int GetNumberOfParticipantsConnectedWithVpad()
        {
            lock (Participants)
            {
                // The device type is compared by its enum name. This gives the same result as
                // comparing vPad and vPad2 directly.
                return Participants.Cast<FlowParticipant>().Count(participant => (participant.FlowParticipantStatus == FlowParticipantStatus.Connected) && (participant.FlowDevice.DeviceInfo.Type.ToString().CompareTo(FlowDeviceType.vPad.ToString()) == 0 || participant.FlowDevice.DeviceInfo.Type.ToString().CompareTo(FlowDeviceType.vPad2.ToString()) == 0));
            }
        }

        public int GetNumberOfParticipantsWithVpad()
        {
            lock (Participants)
            {
                int numParticipants = 0;
                foreach (FlowParticipant p in Participants)
                {
                    FlowDeviceType deviceType = p.FlowDevice.DeviceInfo.Type;
                    if (deviceType == FlowDeviceType.vPad || deviceType == FlowDeviceType.vPad2)
                    {
                        numParticipants++;
                    }
                }
                return numParticipants;
            }
        }

        public int GetNumberOfParticipantsNoVpad()
        {
            lock (Participants)
            {
                int numOfParticipants = Participants.Cast<FlowParticipant>().Count(participant => (participant.FlowDevice.DeviceInfo.Type.ToString().CompareTo(FlowDeviceType.vPad.ToString()) != 0 && participant.FlowDevice.DeviceInfo.Type.ToString().CompareTo(FlowDeviceType.vPad2.ToString()) != 0));
                return numOfParticipants;
            }
        }

        /// <summary>
        /// This method return the number of students that disconnect the handheld.
        /// The method was created in order to show the students that disconnect the handheld
        /// with no connection 
        /// </summary>
        /// <returns></returns>
        public int GetNumberOfParticipantsDisconectWithVpad()
        {
            lock (Participants)
            {
                int numParticipants = Participants.Cast<FlowParticipant>().Count(participant => ((participant.FlowParticipantStatus == FlowParticipantStatus.Disconected) && (participant.FlowDevice.DeviceInfo.Type.ToString().CompareTo(FlowDeviceType.vPad.ToString()) == 0 || participant.FlowDevice.DeviceInfo.Type.ToString().CompareTo(FlowDeviceType.vPad2.ToString()) == 0)));
                return numParticipants;
            }
        }

        /// <summary>
        /// This method seach the participant in the session by the internal id
        /// </summary>
        /// <param name="internalId"></param>
        /// <returns>A FlowParticipant if was found</returns>
        public FlowParticipant GetParticipantByInternalId(int internalId)
        {
            return Participants.Cast<FlowParticipant>().Where(p => p.InternalId == internalId).FirstOrDefault();
        }

        /// <summary>
        /// This method removes a participant of the session.
        /// </summary>
        /// <param name="participant"></param>
        public void RemoveParticipant(FlowParticipant participant)
        {
            foreach (FlowParticipant p in Participants)
            {
                if (p.FlowDevice.DeviceId == participant.FlowDevice.DeviceId)
                {
                    p.ChangeParticipantStatusToDisConnected();
                }
            }
        }

        /// <summary>
        /// This method removes a participant of the session 
        /// and the results related to him/her
        /// </summary>
        /// <param name="participant"></param>       
        public bool RemoveParticipantAndResults(int internalId)
        {
            bool removedParticipant = false;
            // This placeholder stands in when no participant has the id. Only the roster and list
            // steps then run against it, and the method returns false.
            FlowParticipant participantToRemove = new FlowParticipant();
            foreach (FlowParticipant p in Participants.Cast<FlowParticipant>().Where(p => p.InternalId == internalId))
            {
                participantToRemove = p;
                removedParticipant = true;
                //--- since only one participant has the same internal id
                break;
            }
            if (participantToRemove.IsMatched != null)
            {
                foreach (FlowStudent student in RosterStudents)
                {
                    // A roster student's IsMatched holds the InternalId of the participant it is
                    // paired with. Clearing it lets that roster entry be matched again.
                    if (student.IsMatched == participantToRemove.InternalId && student.IsMatched != null)
                    {
                        student.IsMatched = null;
                        break;
                    }
                }
            }

            lock (Participants)
            {
                Participants.Remove(participantToRemove);
            }
            participantDictionaryIsDirty = true;
            // The result is true only if the participant was found; its responses are then
            // removed.
            if (removedParticipant && RemoveResponsesFromParticipant(participantToRemove))
            {
                removedParticipant = true;
            }
            return removedParticipant;

        }

        public bool RemoveParticipantByInternalId(int internalId)
        {
            bool removedParticipant = false;
            FlowParticipant participantToRemove = new FlowParticipant();
            foreach (FlowParticipant p in Participants.Cast<FlowParticipant>().Where(p => p.InternalId == internalId))
            {
                participantToRemove = p;
                removedParticipant = true;
                //--- since only one participant has the same internal id
                break;
            }
            if (participantToRemove.IsMatched != null)
            {
                foreach (FlowStudent student in RosterStudents.Cast<FlowStudent>().Where(s => ((s.IsMatched == participantToRemove.InternalId) && (s.IsMatched != null))))
                {
                    student.IsMatched = null;
                    break;
                }
            }

            lock (Participants)
            {
                Participants.Remove(participantToRemove);
            }
            participantDictionaryIsDirty = true;
            return removedParticipant;

        }

        /// <summary>
        /// Clear the list of participantes
        /// </summary>
        public void ClearParticipants()
        {
            lock (Participants)
            {
                // Each pass removes the entry at index 0, so the loop ends only because every call
                // takes that participant out of the list. Monitor locks are re-entrant, so the
                // nested lock taken inside the called methods does not block here.
                while (Participants.Count > 0)
                {
                    RemoveParticipantAndResults(((FlowParticipant)Participants[0]).InternalId);
                }
            }
            participantDictionaryIsDirty = true;
            // This recount runs after the list is emptied, so GetNumberOfParticipants reports the
            // visible count, which is 0.
            updateNumberOfParticipants();
        }
        /// <summary>
        /// This method edits a participant in the session list.
        /// </summary>
        /// <param name="participantToRemove"></param>
        public bool EditParticipant(FlowParticipant participantToEdit)
        {
            bool isPartEdited = false;
            foreach (FlowParticipant p in Participants)
            {
                if (participantToEdit.InternalId == p.InternalId)
                {
                    p.Student.StudentId = participantToEdit.Student.StudentId;
                    p.Student.FirstName = participantToEdit.Student.FirstName;
                    p.Student.LastName = participantToEdit.Student.LastName;
                    p.DeviceId = participantToEdit.DeviceId;
                    p.FlowParticipantStatus = participantToEdit.FlowParticipantStatus;
                    isPartEdited = true;
                }
            }
            return isPartEdited;
        }
        /// <summary>
        /// This method get the Internal id of a flow paticipant 
        /// </summary>
        /// <param name="participant"></param>
        /// <returns>internalId</returns>
        public int? GetParticipantInternalId(FlowParticipant participant)
        {
            int? internalId = null;
            foreach (FlowParticipant part in Participants)
            {
                // The last participant with a matching student id wins. The result is null when
                // none matches.
                if (participant.Student.StudentId == part.Student.StudentId)
                {
                    internalId = part.InternalId;
                }
            }
            return internalId;
        }

        /// <summary>
        /// This method search for a participante in the list 
        /// of participants and return it
        /// </summary>
        /// <param name="studentId"></param>
        public FlowParticipant GetParticipantByStudentId(string studentId)
        {
            // When no participant matches, a new empty participant is returned rather than null.
            // The last match wins.
            FlowParticipant participantByStudentId = new FlowParticipant();
            foreach (FlowParticipant part in Participants)
            {
                if (part.Student.StudentId == studentId)
                {
                    participantByStudentId = part;
                }
            }
            return participantByStudentId;
        }

        #endregion

        #region ROSTER STUDENTS
        /**
        * Remove a student to MD list
        */
        public void RemoveStudent(ITeachingSessionStudent studentToRemove)
        {
            // The cast throws InvalidCastException when the argument is not a FlowStudent.
            RosterStudents.Remove((FlowStudent)studentToRemove);
        }

        public bool RemoveStudent(int internalId)
        {
            bool removedStudent = false;
            foreach (FlowStudent student in RosterStudents.Cast<FlowStudent>().Where(s => s.InternalId == internalId))
            {
                removedStudent = true;
                RosterStudents.Remove(student);
                break;
            }
            return removedStudent;

        }

        /*
         * Adding a roster student, this students comes from the course entry.
         */
        public void AddRosterStudent(IStudent studentToAdd)
        {
            RosterStudents.Add(studentToAdd);
        }

        /// <summary>
        /// This method edits a student.
        /// </summary>
        /// <param name="participantToRemove"></param>
        public bool EditRosterStudent(FlowStudent studentToEdit)
        {
            bool isStudEdited = false;
            foreach (FlowStudent student in this.RosterStudents)
            {
                if (student.InternalId == studentToEdit.InternalId)
                {
                    student.StudentId = studentToEdit.StudentId;
                    student.FirstName = studentToEdit.FirstName;
                    student.LastName = studentToEdit.LastName;
                    student.DeviceId = studentToEdit.DeviceId;
                    isStudEdited = true;
                }
            }
            return isStudEdited;
        }
        /// <summary>
        /// This method get a student from the roster list
        /// </summary>
        /// <param name="studentId"></param>
        public FlowStudent GetStudentByStudentId(string studentId)
        {
            return RosterStudents.Cast<FlowStudent>().Where(s => s.StudentId == studentId).FirstOrDefault();
        }

        public FlowStudent GetStudentByInternalId(string internalId)
        {
            // Ids are compared in their string form, so "7" matches InternalId 7.
            return RosterStudents.Cast<FlowStudent>().Where(s => s.InternalId.ToString() == internalId).FirstOrDefault();

        }

        public void ClearRosterStudents()
        {
            this.RosterStudents = new List<IStudent>();
        }

        #endregion

        #region LMS
        public void MergeLMSUsers(List<LMSUser> userList)
        {
            // The roster is always replaced, even when userList is empty, so any earlier roster
            // students are dropped.
            this.RosterStudents = new List<IStudent>();

            if (userList.Count > 0)
            {
                FlowStudent auxStu;
                foreach (LMSUser user in userList)
                {
                    auxStu = new FlowStudent();
                    auxStu.FirstName = user.FirstName;
                    auxStu.LastName = user.LastName;
                    // A non-numeric or null student id gives 0. For example, "1042" becomes
                    // InternalId 1042.
                    int parsedId;
                    int.TryParse(user.StudentId, out parsedId);
                    auxStu.InternalId = parsedId;
                    auxStu.StudentId = user.StudentId;
                    auxStu.LmsUserId = user.Id;
                    auxStu.DeviceId = user.RemoteId;
                    auxStu.LmsCourseMembershipId = user.CourseMembershipId;
                    this.RosterStudents.Add(auxStu);
                }
            }
        }

        #endregion

        #region QUESTIONS

        /// <summary>
        /// This method indicates to add a quesiton to the list of questions
        /// </summary>
        /// <param name="questionToAdd"></param>
        public void AddQuestion(ITeachingSessionQuestion questionToAdd)
        {
            Questions.Add(questionToAdd);
        }
        /// <summary>
        /// This method indicates to remove a quesiton to the list of questions
        /// </summary>
        /// <param name="questionToAdd"></param>
        public void RemoveQuestion(String id)
        {
            lock (Questions)
            {
                foreach (FlowQuestion question in Questions)
                {
                    if (question.getQuestionDefinition().InternalId.CompareTo(id) == 0)
                    {
                        Questions.Remove(question);
                        break;
                    }
                }

                //------- This is important o put the number again according to the remain
                //------- questions
                int internalId = 1;// this variable count the number of questions

                foreach (FlowQuestion question in Questions)
                {
                    // After a removal, the remaining questions are renumbered 1..n in set order.
                    // For example, removing "2" from "1", "2", "3" leaves "1" and "2", and the old
                    // third question becomes "2".
                    question.getQuestionDefinition().InternalId = internalId.ToString();
                    question.QuestionNumber = internalId;
                    internalId++;
                }
            }
        }

        public void RemoveQuestion(FlowQuestion question)
        {
            base.RemoveQuestion(question);
            //------- This is important o put the number again according to the remain
            //------- questions
            lock (Questions)
            {
                int internalId = 1; // this variable count the number of questions

                foreach (FlowQuestion tempQuestion in Questions)
                {
                    // This overload renumbers only QuestionNumber. The InternalId values stay as
                    // they were.
                    tempQuestion.QuestionNumber = internalId;
                    internalId++;
                }
            }
        }
        /// <summary>
        /// This method remove all the questions in the list
        /// of questions
        /// </summary>
        public void RemoveAllQuestions()
        {
            this.Questions = new HashSet<ITeachingSessionQuestion>();
        }

        public void RemoveLastQuestion()
        {
            if (Questions.Count > 0)
            {
                // Which question counts as last depends on the set's enumeration order.
                Questions.Remove(Questions.Last());
            }
        }

        /// <summary>
        /// Set an edited question
        /// </summary>
        /// <param name="questionToRemove"></param>
        public void SetEditedQuestion(FlowQuestion quest)
        {
            // An existing question with the same InternalId is replaced. If there is none, the
            // edited question is simply added.
            foreach (FlowQuestion que in Questions.Cast<FlowQuestion>().Where(q => q.getQuestionDefinition().InternalId == quest.getQuestionDefinition().InternalId))
            {
                Questions.Remove(que);
                break;
            }

            Questions.Add(quest);
        }

        /// <summary>
        /// Get the last question of the list
        /// </summary>
        /// <returns>Last question of the list of questions</returns>
        public ITeachingSessionQuestion GetLastQuestion()
        {
            if (Questions.Count <= 0) return null;
            ITeachingSessionQuestion lastQuestion = Questions.Last();
            return lastQuestion;
        }

        public void OrderQuestionsOfSessionByQuestionNumber()
        {

            // The query holds the old set, so assigning a new set to Questions below still
            // enumerates the old contents in QuestionNumber order.
            var orderedQuestions = Questions.OrderBy(question => ((FlowQuestion)question).QuestionNumber);

            //--------------- This switch is done because OrderBy method only
            //--------------- order the reference of the objects, but not the objects
            //--------------- so in order to keep the ordering the list must be copy in a new
            //--------------- list that keep the order for next read.
            Questions = new EISet<ITeachingSessionQuestion>();
            foreach (ITeachingSessionQuestion question in orderedQuestions)
            {
                Questions.Add(question);
            }
        }

        public void OrderquestionsOfSession(string internalId, string index)
        {
        }

        /// <summary>
        /// This method removes all the student of the question
        /// </summary>
        /// <param name="studentId"></param>
        public bool RemoveResponsesFromParticipant(FlowParticipant participant)
        {
            bool isResponseRemoved = false;
            foreach (FlowQuestion question in Questions)
            {
                if (question.StudentResponses.Count != 0)
                {
                    foreach (FlowResponse resp in question.StudentResponses)
                    {
                        // Only the first response from this participant's device is removed from
                        // each question; anonymous participants may share a student id.
                        if (((FlowParticipant)resp.TeachingSessionStudent).FlowDevice.DeviceId == participant.FlowDevice.DeviceId)
                        {
                            question.StudentResponses.Remove(resp);
                            isResponseRemoved = true;
                            break;
                        }
                    }
                }
            }

            return isResponseRemoved;
        }

        #endregion
        #region SESSION STATUS STRINGS
        /// <summary>
        /// This method start the session
        /// </summary>
        private void StartSession()
        {
            this.StartTime = DateTime.Now;
            Status = FlowSessionStatus.Ready;
        }

        public void EndSession()
        {
            this.EndTime = DateTime.Now;
            //if session is closed the gateway wont have access to session information. For asynch trying to get test info from session so we remove id
            this.Status = FlowSessionStatus.End;
            // "--" in Channel and SessionId marks a session that is no longer active.
            this.Channel = "--";
            this.SessionId = "--";
            // I had to chose the session ID and channel as "--" if the session is not active.
        }
        public void ResumeSession()
        {
            // This returns to the status saved by the most recent ChangeStatusTo call.
            Status = PreviousStatus;
        }

        public void ChangeStatusToReady()
        {
            // Only one earlier status is kept, so two changes in a row lose the first status.
            PreviousStatus = Status;
            Status = FlowSessionStatus.Ready;
        }
        public void ChangeStatusToEditingTag()
        {
            PreviousStatus = Status;
            Status = FlowSessionStatus.EditingTag;
        }

        public void ChangeStatusToAssistedRegistration()
        {
            PreviousStatus = Status;
            Status = FlowSessionStatus.AssistedRegistration;
        }

        public void ChangeStatusToVoting()
        {
            PreviousStatus = Status;
            Status = FlowSessionStatus.Voting;
        }

        public void ChangeStatusToOperationInProgess()
        {
            PreviousStatus = Status;
            Status = FlowSessionStatus.OperationProcess;
        }

        public void ChangeStatusToTestLoaded()
        {
            PreviousStatus = Status;
            Status = FlowSessionStatus.TestLoaded;
        }
        public void ChangeStatusToTestQuestionVoting()
        {
            PreviousStatus = Status;
            Status = FlowSessionStatus.TestQuestionVoting;
        }
        public void ChangeStatusToTestVoting()
        {
            PreviousStatus = Status;
            Status = FlowSessionStatus.TestVoting;
        }

        public void ChangeStatusToPreviousStatus()
        {
            Status = PreviousStatus;
        }

        #endregion
        #region Grading and Scoring
        /// <summary>
        /// This method return the max score for the 
        /// questions in the active session.
        /// </summary>
        /// <returns></returns>
        public double GetSessionMaxScore()
        {
            // Free-response questions add nothing to the maximum. For example, values 2 and 3 plus
            // a free-response worth 5 give 5.
            double aggregate = this.Questions.Cast<FlowQuestion>().Where(question => question.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse).Aggregate(0.0, (current, question) => current + question.getQuestionDefinition().Value);
            return aggregate;
        }

        /// <summary>
        /// This method returns the total percent obtained by the 
        /// specified user.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public double GetUserTotalGradePercent(FlowParticipant p)
        {
            double maxScore = 0;

            maxScore = this.Questions.Cast<FlowQuestion>().Where(quest => quest.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse).Aggregate(maxScore, (current, quest) => current + quest.getQuestionDefinition().Value);

            double userScore = GetUserTotalGrade(p);
            // For example, a user score of 4 out of a maximum of 5 with Grading_max 100 gives 80.
            // A maximum of 0 gives 0 instead of a division.
            return maxScore != 0 ? Math.Round((userScore * DomainConfig.Grading_max) / maxScore, DomainConfig.Grading_Decimal_Places) : 0;
        }

        /// <summary>
        /// This method returns the total grade obtained by the specified user.
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public double GetUserTotalGrade(FlowParticipant user)
        {
            double totalUserGrade = 0;
            FlowResponse participantResponse = new FlowResponse();
            IEnumerable<FlowQuestion> flowQuestions;

            lock (Questions)
            {
                // The Where is deferred, so the filtering actually runs during the foreach below.
                flowQuestions = Questions.Cast<FlowQuestion>().Where(question => question.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse);
            }

            foreach (FlowQuestion quest in flowQuestions)
            {
                participantResponse = quest.GetResponseByStudent(user);
                if (participantResponse != null)
                {
                    // When the teacher has marked a response correct, TeacherValue is used in
                    // place of the response's own Value.
                    totalUserGrade = participantResponse.CorrectResponseByTeacher ? totalUserGrade + participantResponse.TeacherValue : totalUserGrade + participantResponse.Value;
                }
            }

            return totalUserGrade;
        }

        /// <summary>
        /// This method returns the grade for the score given using current session 
        /// </summary>
        /// <param name="score"></param>
        /// <returns></returns>
        public string GetGradeForScore(double score)
        {
            return GetGradeForScore(score, GetSessionMaxScore());
        }

        /// <summary>
        /// This method returns the grade for the score given using the percent option.
        /// </summary>
        /// <param name="score"></param>
        /// <param name="maxScore"></param>
        /// <returns></returns>
        public string GetGradeForScore(double score, double maxScore)
        {
            double realScore = 0;
            // Negative scores are treated as 0 before scaling.
            if (score < 0) score = 0;

            if (maxScore != 0)
            {
                // The score is mapped linearly from 0..maxScore onto Grading_min..Grading_max. For
                // example, with a range of 0..10, a score of 3 out of 6 gives 5. A maxScore of 0
                // leaves the result at 0, not Grading_min.
                realScore = (DomainConfig.Grading_max - DomainConfig.Grading_min) * score / maxScore + DomainConfig.Grading_min;
            }

            if (DomainConfig.Grading_Decimal_Places == 0) return realScore.ToString("0");
            if (DomainConfig.Grading_Decimal_Places == 1) return realScore.ToString("0.0");
            if (DomainConfig.Grading_Decimal_Places == 2) return realScore.ToString("0.00");
            // Any decimal-places setting above 2 is shown with three decimals.
            return realScore.ToString("0.000");
        }

        /// <summary>
        /// This method returns the quantity of students connected to the 
        /// session. 
        /// If the param allowAnon is true, all the devices are counted. If the param is false
        /// the patatipants anonymous are not count.
        /// </summary>
        /// <param name="allowAnon"></param>
        /// <returns></returns>
        public int GetEffectiveUserCount(bool allowAnon)
        {
            if (allowAnon)
                return this.Participants.Count;

            int count = 0;
            foreach (FlowParticipant p in this.Participants)
            {
                if (p.IsAnonymous == false)
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Get information the questions of the session
        /// </summary>
        /// <returns></returns>
        public FlowTestDefinition GetTestDefinitionFromQuestionsInSession()
        {
            FlowTestDefinition test = new FlowTestDefinition();
            test.QuestionDefinitions = new System.Collections.Generic.List<FlowQuestionDefinition>();

            foreach (FlowQuestion question in Questions)
            {
                FlowQuestionDefinition qdef = question.getQuestionDefinition();
                test.QuestionDefinitions.Add(qdef);
            }
            return test;
        }

        #endregion 

        private Dictionary<string, FlowTestStats> testStats;

        public FlowTestStats currentTestStats;
        private string currentTestId;



        /// <summary>
        /// This method calculate the last id of the questions of the test
        /// </summary>
        /// <returns></returns>
        public string GetLastQuestionId()
        {
            // Ids are compared as strings, so "9" ranks above "10". An empty set gives null from
            // Max, so the result is "0".
            return Questions.Max(x => ((FlowQuestion)x).getQuestionDefinition().InternalId) ?? "0";
        }

        /// <summary>
        /// This method get a question by its id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public FlowQuestion GetQuestionById(string id)
        {
            lock (Questions)
            {
                return Questions.Cast<FlowQuestion>().Where(q => id.CompareTo(q.getQuestionDefinition().InternalId.ToString()) == 0).FirstOrDefault();
            }
        }

        public int getNumberOfResponsesByIdTest(string testId)
        {
            FlowTestStats test = getTestStats(testId);
            if (test != null)
            {
                return test.getTotalAnswers();
            }
            return 0;
        }
        public int getNumberOfResponsesIfParticipantFinishTest(string testId)
        {
            FlowTestStats test = getTestStats(testId);
            if (test != null)
            {
                return test.getFinishedStudents();
            }
            return 0;
        }

        //this one is used for deletion of a response
        public FlowQuestion GetQuestionByIdTestAndIdQuestion(string idTest, string id)
        {
            lock (Questions)
            {
                return Questions.Cast<FlowQuestion>().Where(q => idTest == q.TestId && id.CompareTo(q.getQuestionDefinition().InternalId.ToString()) == 0).FirstOrDefault();
            }
        }

        public int GetQuestionNumberFromIdTest(string testId)
        {
            FlowTestStats test = getTestStats(testId);
            if (test != null)
            {
                return test.getTotalQuestions();
            }
            return 0;
        }
        public int GetFinishedQuestionsFromIdTest(string testId)
        {
            FlowTestStats test = getTestStats(testId);
            if (test != null)
            {
                return test.getFinishedQuestions();
            }
            return 0;
        }
        public int GetNumOfResponsesInTestByDeviceIdAndTestId(string testId, string DeviceId)
        {
            FlowTestStats test = getTestStats(testId);
            if (test != null)
            {
                return test.getAnswersByStudent(DeviceId);
            }
            return 0;
        }


        public int getNumberOfResponsesByInternalId(string questionId)
        {
            if (currentTestStats != null)
            {
                return currentTestStats.getAnswersByQuestion(questionId);
            }
            return 0;
        }

        public void prepareNewTestStats(FlowTestDefinition newTest)
        {
            this.currentTestId = newTest.TestId;
            // Only the parameterless constructor creates testStats, so it is created here when
            // missing.
            if (this.testStats == null)
                this.testStats = new Dictionary<string, FlowTestStats>();

            // A test that was loaded before keeps its existing stats. A new one counts only its
            // non-free-response questions, so 5 questions with one free-response give 4.
            if (!testStats.ContainsKey(this.currentTestId))
            {
                int questionCount = 0;
                foreach (FlowQuestionDefinition qdef in newTest.QuestionDefinitions)
                {
                    if (qdef.QuestionType != QuestionType.ConstructedResponse)
                        questionCount++;
                }
                this.currentTestStats = new FlowTestStats(questionCount);
                this.testStats[newTest.TestId] = this.currentTestStats;
            }
            else
            {
                this.currentTestStats = this.testStats[this.currentTestId];
            }
        }

        private FlowTestStats getTestStats(string testId)
        {
            if (this.testStats == null)
                return null;

            // The current test is checked first so that it resolves without a dictionary lookup.
            if (this.currentTestId == testId)
                return this.currentTestStats;

            if (this.testStats.ContainsKey(testId))
                return this.testStats[testId];
            return null;
        }

        public bool CheckIfTurningDevicesAreConnected()
        {
            bool isTurningConnected = false;
            foreach (FlowParticipant p in Participants)
            {
                // The result is true if any participant, connected or not, uses a TurningTech
                // device.
                if (p.FlowDevice.DeviceInfo.Type == FlowDeviceType.TurningTech)
                    isTurningConnected = true;
            }
            return isTurningConnected;
        }


        //this method is called after LOAD SAVED SESSION for VDME only becuase numPar is set during session loading to the number of responses
        public void setlastNumberOfParticipants(int num)
        {
            // This overwrites the cached count directly. A later updateNumberOfParticipants or
            // AddParticipant will change it again.
            this.lastNumberOfParticipants = num;
        }




    }
}
