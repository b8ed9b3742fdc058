/*
 * Links session participants (connected devices) to roster students and undoes those links.
 * Matching is by device id, by student id, by a self-registration buffer or by an explicit pair. A
 * link is stored on both sides: participant.IsMatched holds the student's InternalId and
 * student.IsMatched holds the participant's InternalId, with null meaning unlinked. Matching
 * copies the roster name and LMS ids onto the participant and clears IsAnonymous; unmatching
 * restores the participant's Default fields. Several public methods store a callback in a shared
 * field, start a worker thread that copies the caller's culture, and let that thread invoke the
 * callback, so a later call overwrites a callback an earlier thread has not yet used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using FlowDomain;

namespace garviNo.Flow.Services
{
    public partial class SessionController 
    {
        /// <summary>
        /// Walks every participant, finds the roster student whose InternalId equals
        /// participant.IsMatched, and undoes that link. Participants with a null IsMatched find no
        /// student and are skipped. One ParticipantUnmatchedMessage is sent per undone pair, and
        /// the optional callback runs once after the whole walk.
        /// </summary>
        private void DoUnmatchAllParticipantWork(Action UserManagementCallBack = null)
        {
            foreach (FlowParticipant participant in currentSession.Participants)
            {
                // The Where predicate below reads this per-participant local.
                FlowParticipant ptpNext = participant;

                foreach (var student in
                    currentSession.RosterStudents.Cast<FlowStudent>().Where(
                        s => ptpNext.IsMatched == s.InternalId && ptpNext.IsMatched != null))
                {
                    // Both sides of the link are cleared so neither still points at the other.
                    student.IsMatched = null;
                    participant.IsMatched = null;
                    participant.getStudent().LmsUserId = string.Empty;
                    participant.getStudent().LmsUserId = string.Empty;
                    participant.Student.StudentId = participant.DefaultId;
                    participant.Student.FirstName = participant.DefaultFirstName;
                    participant.Student.LastName = participant.DefaultLastName;
                    participant.IsAnonymous = true;
                    // After unmatching, the participant stays visible only when
                    // FlowBaseConfig.AllowAnonUsers permits anonymous users.
                    participant.IsVisible = FlowBaseConfig.AllowAnonUsers;
                    participant.MsgBuffer = null;
                    _messageRouter.HandleMessage(new ParticipantUnmatchedMessage() { participant = participant });
                    // At most one student is unlinked per participant; leaving here also stops
                    // enumerating the Where query.
                    break;
                }
            }
            if (UserManagementCallBack != null)
            {
                UserManagementCallBack();
            }
        }

        /// <summary>
        /// Removes participants given by InternalId. vPad and vPad2 users are disconnected through
        /// vPadManager before their removal, and the counters change only for removals the session
        /// confirms.
        /// </summary>
        public void RemoveParticipants(List<int> participantsToRemove)
        {
            var entityChanged = false;
            foreach (var internalParticipantId in participantsToRemove)
            {
                FlowParticipant participant = currentSession.GetParticipantByInternalId(internalParticipantId);
                // The first id that no longer resolves ends the loop, so ids listed after it are
                // not processed.
                if(participant == null) break; 
                var type = participant.FlowDevice.DeviceInfo.Type;
                type = participant.FlowDevice.DeviceInfo == null ? FlowDeviceType.Unknown : participant.FlowDevice.DeviceInfo.Type;
                if (type == FlowDeviceType.vPad2 || type ==  FlowDeviceType.vPad)
                    vPadManager.DisconnectUser(participant.FlowDevice.DeviceId);

                // Counters move only when the session reports an actual removal, so an id already
                // gone does not decrement NumberOfParticipants again.
                if (currentSession.RemoveParticipantByInternalId(internalParticipantId))
                {
                    NumberOfParticipants--;

                    if (participant.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad ||
                        participant.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad2)
                    {
                        NumberOfVpads--;
                    }

                    // Recomputed after each removal, because removing a device can change whether
                    // any such devices remain.
                    TurningDevicesConnected = currentSession.CheckIfTurningDevicesAreConnected();

                    entityChanged = true;
                }
            }

            // One update message covers the whole batch; for example, ids [3, 7] that both exist
            // lower NumberOfParticipants by 2 and send a single message.
            if (entityChanged)
            {
                currentSession.updateNumberOfParticipants();
                _messageRouter.HandleMessage(new Flow.Messages.ParticipantsUpdatedMessage { NumberOfParticipants = currentSession.Participants.Count() });
            }
        }

        /// <summary>
        /// Empties the session and, if vPadManager is connected, tells it the session finished. It
        /// then restarts the session, reruns both matching passes, zeroes the counters, marks the
        /// session unsaved and broadcasts the new count.
        /// </summary>
        public void ClearParticipants()
        {
            currentSession.ClearParticipants();

            if (vPadManager.isConnected)
            {
                vPadManager.sendSessionFinished(false);
            }
            RestartSession();
            // Device-id matching runs first; the student-id pass then only considers participants
            // it left unmatched.
            CheckMatchingByDeviceId();
            CheckMatchingByStudentId();
            FlowBaseConfig.SessionSaved = false;
            NumberOfVpads = 0;
            NumberOfParticipants = 0;
            currentSession.updateNumberOfParticipants();
            _messageRouter.HandleMessage(new Flow.Messages.ParticipantsUpdatedMessage { NumberOfParticipants = currentSession.Participants.Count() });
        }

        /// <summary>
        /// Returns at once; the removal and the callback run on a new thread.
        /// </summary>
        public void RemoveAnonymousParticipants(Action callback)
        {
            _anonymousParticipantCallback = callback;

            // The worker gets the calling thread's CurrentCulture, so culture-dependent code on it
            // behaves as on the caller.
            var t = new Thread(DoRemoveAnonymousParticipantsWork)
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            };
            t.Start();
        }

        /// <summary>
        /// Anonymous vPad and vPad2 participants are removed from the session. Other anonymous
        /// participants stay in the list but are marked disconnected and hidden. Non-anonymous
        /// participants are left alone.
        /// </summary>
        private void DoRemoveAnonymousParticipantsWork()
        {
            var needToRemoveVpad = false;
            var participantsToRemove = new List<int>();

            foreach (FlowParticipant participant in currentSession.Participants)
            {
                if (!participant.IsAnonymous) continue;

                var deviceType = participant.FlowDevice.DeviceInfo.Type;
                if (deviceType == FlowDeviceType.vPad2 || deviceType == FlowDeviceType.vPad)
                {
                    // Removal is deferred until after the loop, because RemoveParticipants changes
                    // the Participants collection that this foreach is enumerating.
                    participantsToRemove.Add(participant.InternalId);
                    participant.IsVisible = false;
                    needToRemoveVpad = true;
                }
                else
                {
                    participant.ChangeParticipantStatusToDisConnected(); 
                    participant.IsVisible = false;
                }
            }
            if (needToRemoveVpad)
            {
                // RemoveParticipants sends its own update message, so a removal here is followed
                // by two update messages.
                RemoveParticipants(participantsToRemove);
            }
            currentSession.updateNumberOfParticipants();
            _messageRouter.HandleMessage(new Flow.Messages.ParticipantsUpdatedMessage { NumberOfParticipants = currentSession.Participants.Count() });
            FlowBaseConfig.SessionSaved = false;
            // The stored callback runs 1500 ms after the update message has been sent.
            Thread.Sleep(1500);
            _anonymousParticipantCallback();
        }

        /// <summary>
        /// Counterpart of RemoveAnonymousParticipants: stores the callback and runs the work on a
        /// culture-matched thread.
        /// </summary>
        public void AddAnonymousParticipants(Action callback)
        {
            _anonymousParticipantCallback = callback;
            var t = new Thread(DoAddAnonymousParticipantsWork)
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            };
            t.Start();
        }

        /// <summary>
        /// Holding the lock on Participants, shows anonymous participants whose device type is
        /// Other, vPad or Unknown by marking them connected and visible, then marks the session
        /// unsaved and broadcasts the count.
        /// </summary>
        private void DoAddAnonymousParticipantsWork()
        {
            lock (currentSession.Participants) // Synchronize
            {
                var currSessionParticipants = currentSession.Participants.Cast<FlowParticipant>().Select(p => new { p, deviceType = p.FlowDevice.DeviceInfo.Type.ToString() });
                // deviceType is the enum name, so the test passes only for the names of Other,
                // vPad or Unknown; vPad2 and other types are not shown.
                var participantsToShow = currSessionParticipants.Where(a => (a.p.IsAnonymous &&
                    (a.deviceType.CompareTo(FlowDeviceType.Other.ToString()) == 0 ||
                    a.deviceType.CompareTo(FlowDeviceType.vPad.ToString()) == 0 ||
                     a.deviceType.CompareTo(FlowDeviceType.vPad.ToString()) == 0 ||
                    a.deviceType.CompareTo((FlowDeviceType.Unknown).ToString()) == 0 ||
                    a.deviceType.CompareTo(FlowDeviceType.vPad.ToString()) == 0))).Select(a => a.p);

                // The query is lazy and is evaluated here, while the lock is still held.
                foreach (FlowParticipant p in participantsToShow)
                {
                    p.ChangeParticipantStatusToConnected();
                    p.IsVisible = true;
                }

                FlowBaseConfig.SessionSaved = false;
                currentSession.updateNumberOfParticipants();
                _messageRouter.HandleMessage(new Flow.Messages.ParticipantsUpdatedMessage { NumberOfParticipants = currentSession.Participants.Count() });
            }

            // The delay happens after the lock is released, so other locked work on Participants
            // is not held up for it.
            Thread.Sleep(1500);
            _anonymousParticipantCallback();
        }

        /// <summary>
        /// Delegates the edit to the session and acts only if that returns true. In that case, a
        /// vPad or vPad2 participant is resent the welcome message when vPadManager is connected;
        /// then the session is marked unsaved and the count broadcast.
        /// </summary>
        public void EditParticipant(FlowParticipant participant)
        {
            var result = currentSession.EditParticipant(participant);

            if (result)
            {
                var deviceType = participant.FlowDevice.DeviceInfo.Type;
                if (deviceType == FlowDeviceType.vPad ||
                    deviceType == FlowDeviceType.vPad2)
                {
                    if (vPadManager.isConnected)
                    {
                        vPadManager.sendWelcomeMessage(participant);
                    }
                }

                FlowBaseConfig.SessionSaved = false;
                _messageRouter.HandleMessage(new Flow.Messages.ParticipantsUpdatedMessage { NumberOfParticipants = currentSession.Participants.Count() });
            }

        }

        /// <summary>
        /// Clears participants and questions on a new thread; no completion callback is given.
        /// </summary>
        public void DeleteAllParticipants()
        {
            var t = new Thread(DeleteAllParticipantsThread)
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            };
            t.Start();
        }

        private void DeleteAllParticipantsThread()
        {
            // Participants are cleared before questions, so the participant update message goes
            // out first.
            ClearParticipants();
            ClearQuestions();
        }

        /// <summary>
        /// The message contents are ignored; the count is read back from the session.
        /// </summary>
        public void HandleParticipantsUpdatedMessage(Flow.Messages.ParticipantsUpdatedMessage msg)
        {
            NumberOfParticipants = currentSession.GetNumberOfParticipants();
        }

        /// <summary>
        /// Under the Participants lock, gives each unmatched participant the first unmatched roster
        /// student whose DeviceId equals the participant's device id exactly, including case.
        /// </summary>
        public void CheckMatchingByDeviceId()
        {
            lock (currentSession.Participants) // Synchronize
            {
                foreach (FlowParticipant participant in currentSession.Participants)
                {
                    if (participant.IsMatched == null)
                    {
                        foreach (FlowStudent student in currentSession.RosterStudents)
                        {
                            // Students already matched are skipped so one student is not claimed
                            // by several participants.
                            if (student.IsMatched != null) continue;
                            if (participant.FlowDevice.DeviceId != student.DeviceId) continue;
                            participant.getStudent().LmsUserId = student.LmsUserId;
                            participant.getStudent().LmsCourseMembershipId = student.LmsCourseMembershipId;
                            participant.Student.FirstName = student.FirstName;
                            participant.Student.LastName = student.LastName;
                            participant.Student.StudentId = student.StudentId;
                            participant.IsAnonymous = false;
                            participant.IsVisible = true;
                            // Both InternalIds are written together, keeping the two-way link
                            // consistent.
                            participant.IsMatched = student.InternalId;
                            student.IsMatched = participant.InternalId;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Under the Participants lock, links each unmatched participant to the first roster
        /// student with an exactly equal StudentId. StudentId is not copied because it already
        /// matches, and the student's IsMatched is set to this participant without being tested
        /// first.
        /// </summary>
        public void CheckMatchingByStudentId()
        {
            lock (currentSession.Participants) // Synchronize
            {
                foreach (FlowParticipant participant in currentSession.Participants)
                {
                    if (participant.IsMatched == null)
                    {
                        foreach (FlowStudent student in currentSession.RosterStudents)
                        {
                            if (participant.Student.StudentId != student.StudentId) continue;
                            participant.getStudent().LmsUserId = student.LmsUserId;
                            participant.getStudent().LmsCourseMembershipId = student.LmsCourseMembershipId;
                            participant.Student.FirstName = student.FirstName;
                            participant.Student.LastName = student.LastName;
                            participant.IsAnonymous = false;
                            participant.IsVisible = true;
                            participant.IsMatched = student.InternalId;
                            student.IsMatched = participant.InternalId;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tries to link one participant by device id under the RosterStudents lock. It returns the
        /// linked student's InternalId, or 0 when nothing matched.
        /// </summary>
        public int CheckDeviceIdMatching(FlowParticipant participant)
        {
            var matching = 0;
            lock (currentSession.RosterStudents) // Synchronize
            {   //based on last 6-8 digit match first if found
                var students = currentSession.RosterStudents;
                foreach (FlowStudent student in students)
                {
                    // A roster DeviceId of 6 to 8 characters matches by containment. For example,
                    // roster "ab12cd34" becomes "AB12CD34", which contains participant id
                    // "12CD34"; "12cd34" would not match, since the participant id is not
                    // upper-cased.
                    if (!string.IsNullOrEmpty(student.DeviceId) &&
                        student.DeviceId.Length >= 6 &&
                        student.DeviceId.Length < 9)
                    {
                        // A student already linked is skipped, so one student is not claimed
                        // twice.
                        if (student.IsMatched != null) 
                            continue;
                        var upperDeviceId = student.DeviceId.ToUpper();
                        if (upperDeviceId.Contains(participant.FlowDevice.DeviceId) && student.DeviceId != string.Empty)
                        {
                            participant.getStudent().LmsUserId = student.LmsUserId;
                            participant.getStudent().LmsCourseMembershipId = student.LmsCourseMembershipId;
                            participant.Student.FirstName = student.FirstName;
                            participant.Student.LastName = student.LastName;
                            participant.IsAnonymous = false;
                            participant.IsMatched = student.InternalId;
                            student.IsMatched = participant.InternalId;
                            matching = student.InternalId;
                            break;
                        }
                    }
                    else if (participant.FlowDevice.DeviceId == student.DeviceId)
                    {
                        if (student.IsMatched != null)
                            continue;
                        participant.getStudent().LmsUserId = student.LmsUserId;
                        participant.getStudent().LmsCourseMembershipId = student.LmsCourseMembershipId;
                        participant.Student.FirstName = student.FirstName;
                        participant.Student.LastName = student.LastName;
                        participant.IsAnonymous = false;
                        // Unlike the session-wide passes, this path does not change IsVisible.
                        participant.IsMatched = student.InternalId;
                        student.IsMatched = participant.InternalId;
                        matching = student.InternalId;
                        break;
                    }
                }
            }

            return matching;
        }

        /// <summary>
        /// Case-insensitively links the participant to the first roster student with the same
        /// StudentId and returns that student's InternalId, or 0 if none. Both StudentIds must be
        /// non-null, since ToUpper is called on each.
        /// </summary>
        public int CheckStudentIdMatching(FlowParticipant participant)
        {
            
            foreach (var student in currentSession.RosterStudents.Cast<FlowStudent>().Where(student => participant.Student.StudentId.ToUpper() == student.StudentId.ToUpper()))
            {
                participant.getStudent().LmsUserId = student.LmsUserId;
                participant.getStudent().LmsCourseMembershipId = student.LmsCourseMembershipId;
                participant.Student.FirstName = student.FirstName;
                participant.Student.LastName = student.LastName;
                // The participant's own StudentId is saved in DefaultId before it is overwritten,
                // so unmatching later restores what the participant originally had.
                participant.DefaultId = participant.Student.StudentId;
                participant.Student.StudentId = student.StudentId;
                participant.IsAnonymous = false;
                participant.IsMatched = student.InternalId;
                student.IsMatched = participant.InternalId;
                participant.IsVisible = true;
                return student.InternalId;
            }
            return 0;
        }

        /// <summary>
        /// Matches the self-registration text in MsgBuffer case-insensitively against roster
        /// StudentIds, which needs MsgBuffer to be non-null. It returns the linked student's
        /// InternalId, or 0 when a participant with this device is already matched or no free
        /// student is found.
        /// </summary>
        public int CheckSelfRegisterMatching(FlowParticipant participant)
        {
            if (CheckIfParticipantIsMatched(participant)) return 0;
            foreach (var student in currentSession.RosterStudents.Cast<FlowStudent>().Where(student => participant.MsgBuffer.ToUpper() == student.StudentId.ToUpper()))
            {
                // A student whose IsMatched is null or 0 counts as free.
                if (student.IsMatched != null && student.IsMatched != 0) 
                    continue;
                participant.getStudent().LmsUserId = student.LmsUserId;
                participant.getStudent().LmsCourseMembershipId = student.LmsCourseMembershipId;
                participant.Student.FirstName = student.FirstName;
                participant.Student.LastName = student.LastName;
                participant.Student.StudentId = student.StudentId;
                participant.IsAnonymous = false;
                participant.IsMatched = student.InternalId;
                student.IsMatched = participant.InternalId;
                participant.IsVisible = true;
                return student.InternalId;
            }
            return 0;
        }

        /// <summary>
        /// Looks at the first participant with the same DeviceId, which may be this one. It reports
        /// true when that participant's IsMatched is neither null nor 0, and false when it is
        /// unlinked or no such participant exists.
        /// </summary>
        public bool CheckIfParticipantIsMatched(FlowParticipant participant)
        {
            return
                currentSession.Participants.Cast<FlowParticipant>()
                    .Where(p => participant.FlowDevice.DeviceId == p.FlowDevice.DeviceId)
                    .Select(p => p.IsMatched != 0 && p.IsMatched != null).FirstOrDefault();
        }

        /// <summary>
        /// Links a chosen participant and student on a new thread; the callback receives both only
        /// when the link is made.
        /// </summary>
        public void MatchParticipant(int? participantId, int? studentId, Action<FlowStudent, FlowParticipant> callback)
        {
            _matchParticipantCallback = callback;
            var t = new Thread(() => DoMatchingWork(participantId, studentId))
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            };
            t.Start();
        }

        /// <summary>
        /// The session is read from the SessionController resolved through ApplicationContainer. If
        /// ids repeat, the last participant and last student with the given ids are used. If an id
        /// is not found, the freshly created placeholder object stays in its place.
        /// </summary>
        private void DoMatchingWork(int? participantId, int? studentId)
        {
            var participant = new FlowParticipant();
            var session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            foreach (var p in session.Participants.Cast<FlowParticipant>().Where(p => p.InternalId == participantId))
            {
                participant = p;
            }
            var student = new FlowStudent(false);
            foreach (var s in session.RosterStudents.Cast<FlowStudent>().Where(s => s.InternalId == studentId))
            {
                student = s;
            }
            // Returns without invoking the callback when either side is already linked.
            if (participant.IsMatched != null || student.IsMatched != null) return;
            participant.getStudent().LmsUserId = student.LmsUserId;
            participant.getStudent().LmsCourseMembershipId = student.LmsCourseMembershipId;
            participant.Student.StudentId = student.StudentId;
            participant.Student.FirstName = student.FirstName;
            participant.Student.LastName = student.LastName;
            participant.IsVisible = true;
            participant.IsAnonymous = false;
            participant.IsMatched = student.InternalId;
            student.IsMatched = participant.InternalId;
            _matchParticipantCallback(student, participant);
        }

        /// <summary>
        /// Reuses the unmatch callback stored by the last UnmatchParticipant call; the
        /// user-management callback field is reset to null.
        /// </summary>
        public void UnmatchParticipantAssistedRegistry(int internalId)
        {
            UnmatchParticipant(internalId, _unmatchParticipantCallback);
        }

        /// <summary>
        /// Both callbacks are stored in fields that DoUnmatchParticipantWork reads on its thread.
        /// </summary>
        public void UnmatchParticipant(int internalId, Action<FlowParticipant> callback, Action callBackUserManagement = null)
        {
            _unmatchParticipantCallback = callback;
            _callBackUserManagement = callBackUserManagement;
            var t = new Thread(() => DoUnmatchParticipantWork(internalId))
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            };
            t.Start();
        }

        /// <summary>
        /// Synchronously unlinks one participant: frees the linked student if it is found, then
        /// restores the participant's default id and names and makes it anonymous.
        /// </summary>
        public void UnmatchParticipant(FlowParticipant p)
        {
            if (p.IsMatched != null)
            {
                // The student lookup takes a string key, so the int? id is passed in its ToString
                // form.
                FlowStudent student = currentSession.GetStudentByInternalId(p.IsMatched.ToString());
                if (student != null)
                {
                    student.IsMatched = null;
                }
            }
            p.IsMatched = null;
            p.getStudent().LmsUserId = string.Empty;
            p.getStudent().LmsUserId = string.Empty;
            p.Student.StudentId = p.DefaultId;
            p.Student.FirstName = p.DefaultFirstName;
            p.Student.LastName = p.DefaultLastName;
            p.IsAnonymous = true;
            p.IsVisible = FlowBaseConfig.AllowAnonUsers;
            p.MsgBuffer = null;
            // After this, IsVisible always equals FlowBaseConfig.AllowAnonUsers.
            if (!FlowBaseConfig.AllowAnonUsers)
            {
                p.IsVisible = false;
            }
        }

        /// <summary>
        /// The participant is looked up by InternalId and must exist, because UnmatchParticipant
        /// reads its fields. The unmatch message is sent before either callback runs.
        /// </summary>
        private void DoUnmatchParticipantWork(int internalId)
        {
            FlowParticipant participant = currentSession.GetParticipantByInternalId(internalId);

            UnmatchParticipant(participant);

            _messageRouter.HandleMessage(new ParticipantUnmatchedMessage() { participant = participant });
            if (_unmatchParticipantCallback != null)
                _unmatchParticipantCallback(participant);

            if (_callBackUserManagement != null)
                _callBackUserManagement();
        }

        /// <summary>
        /// Single-participant form of the RemoveParticipants loop body. It disconnects vPad users
        /// and updates the counters, but sends no update message.
        /// </summary>
        private void RemoveParticipantFromCurrentSession(FlowParticipant p)
        {
            var type = p.FlowDevice.DeviceInfo.Type;
            if (type == FlowDeviceType.vPad2 || type == FlowDeviceType.vPad)
            {
                vPadManager.DisconnectUser(p.FlowDevice.DeviceId);
            }

            // Counters change only if the session actually removed the participant.
            if (currentSession.RemoveParticipantByInternalId(p.InternalId))
            {
                NumberOfParticipants--;
                if (p.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad ||
                    p.FlowDevice.DeviceInfo.Type == FlowDeviceType.vPad2)
                {
                    NumberOfVpads--;
                }
                TurningDevicesConnected = currentSession.CheckIfTurningDevicesAreConnected();
            }
        }

        /// <summary>
        /// Unlinks a participant only if a roster student with its IsMatched id exists, and sends
        /// no message. It returns true on unlinking, and false if the participant is not found or
        /// has no such student.
        /// </summary>
        public bool UnMatchParticipantNotShow(int internalId)
        {
            foreach (FlowParticipant p in currentSession.Participants)
            {
                if (p.InternalId != internalId) continue;

                foreach (var student in
                    currentSession.RosterStudents.Cast<FlowStudent>().Where(
                        s => p.IsMatched == s.InternalId && p.IsMatched != null))
                {

                    student.IsMatched = null;
                    p.IsMatched = null;
                    p.getStudent().LmsUserId = string.Empty;
                    p.getStudent().LmsUserId = string.Empty;
                    p.Student.StudentId = p.DefaultId;
                    p.Student.FirstName = p.DefaultFirstName;
                    p.Student.LastName = p.DefaultLastName;
                    p.IsAnonymous = true;
                    p.IsVisible = FlowBaseConfig.AllowAnonUsers;
                    p.MsgBuffer = null;
                    // Returning here stops after the first matching student.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// internalId is a participant's InternalId. Every roster student pointing at it is freed,
        /// while the participant's own IsMatched is left as it is. The update message is sent
        /// whether or not any student was found.
        /// </summary>
        public bool UnMatchStudent(int internalId)
        {
            var match = false;
            foreach (var student in currentSession.RosterStudents.Cast<FlowStudent>().Where(s => internalId == s.IsMatched && s.IsMatched != null))
            {
                student.IsMatched = null;
                match = true;
            }
            _messageRouter.HandleMessage(new Flow.Messages.ParticipantsUpdatedMessage { NumberOfParticipants = currentSession.Participants.Count() });
            return match;
        }
    }
}
