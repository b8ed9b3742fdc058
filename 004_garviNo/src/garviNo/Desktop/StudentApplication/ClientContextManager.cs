/*
 * Holds the student application's shared classroom state and pushes changes to connected devices.
 * This state is a roster of student contexts indexed two ways (database ID and sticker ID), a
 * desktop set indexed by database ID and student ID, the teacher and student application states,
 * and the registered teacher transceiver. Methods that change roster students wrap the resulting
 * delta entities in DataUpdateDeviceMessage objects. A student gets its own delta only when it has
 * a client, is Connected and has its identity confirmed; the teacher gets one combined message
 * when anything was collected. Each pair of dictionaries is written together by the Add/Remove
 * methods, which keeps the two lookups in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using PufferFish.Core.DataModel.Entities;
using PufferFish.Core.DataModel;
using PufferFish.Domain;
using garviNo.Device;

using garviNo.Device.DeviceMessages;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Entities;

using garviNo.Cornerstone.DomainLibrary;

using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Desktop.StudentApplication
{
    class ClientContextManager
    {
        #region Logger

        /// <summary>
        /// Resolved once, when the type is first used; every instance shares this logger.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(ClientContextManager));

        #endregion

        #region Maximum Number of Students
        /// <summary>
        /// Maximum number of students allowed in application.
        /// </summary>
        private static readonly int MaxStudents = 100;

        #endregion
        
        #region Properties

        /// <summary>
        /// Stays null until a teacher is assigned, and every send to the teacher checks for null,
        /// so the methods still run with no teacher registered.
        /// </summary>
        private IDeviceTransceiver registeredTeacher=null;

        private TeacherApplicationState currentTeacherApplicationState = TeacherApplicationState.Wait;

        private StudentApplicationState currentStudentApplicationState = StudentApplicationState.Wait;
        /// <summary>
        /// Changed only by its setter and by ChangeStudentApplicationState, which copies the
        /// current state here before replacing it.
        /// </summary>
        private StudentApplicationState previousStudentApplicationState = StudentApplicationState.Wait;

        /// <summary>
        /// Keyed by StudentDataEntity.StudentDatabaseID.Value; the methods that look students up by
        /// database ID read this dictionary.
        /// </summary>
        private Dictionary<Guid, StudentContext> studentRoster = new Dictionary<Guid, StudentContext>();
        //<stickerID, studentContext>
        private Dictionary<int, StudentContext> studentRosterByStickerID = new Dictionary<int, StudentContext>();

        /// <summary>
        /// Desktop students are tracked apart from the roster, so clearing the roster leaves this
        /// set, and the MaxStudentsReached count, unchanged.
        /// </summary>
        private Dictionary<Guid, StudentContext> desktopStudentContextsByDatabaseIDLUT = new Dictionary<Guid, StudentContext>();
        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers that edit it bypass
        /// AddStudentContextToDesktop and can leave the student-ID lookup out of step.
        /// </summary>
        public Dictionary<Guid, StudentContext> DesktopStudentContextByDatabaseIDLUT
        {
            get { return desktopStudentContextsByDatabaseIDLUT; }
        }

        private Dictionary<string, StudentContext> desktopStudentContextsByStudentID = new Dictionary<string, StudentContext>();
        public Dictionary<string, StudentContext> DesktopStudentContextByStudentIDLUT
        {
            get { return desktopStudentContextsByStudentID; }
        }

        public List<StudentContext> DesktopStudents
        {
            // ToList builds a new list on each call, so callers can iterate it while the
            // dictionary is being changed.
            get { return desktopStudentContextsByDatabaseIDLUT.Values.ToList(); }
        }

        /// <summary>
        /// Indexer assignment replaces an existing entry with the same key instead of throwing, so
        /// adding a student again overwrites the earlier context.
        /// </summary>
        public void AddStudentContextToDesktop(StudentContext studentContext)
        {
            desktopStudentContextsByDatabaseIDLUT[studentContext.StudentDataEntity.StudentDatabaseID.Value] = studentContext;
            desktopStudentContextsByStudentID[studentContext.Student.Student.StudentId] = studentContext;
        }

        /// <summary>
        /// Dictionary.Remove returns false for a missing key, so removing an absent student is a
        /// no-op.
        /// </summary>
        public void RemoveStudentFromDesktop(StudentContext studentContext)
        {
            desktopStudentContextsByDatabaseIDLUT.Remove(studentContext.StudentDataEntity.StudentDatabaseID.Value);
            desktopStudentContextsByStudentID.Remove(studentContext.Student.Student.StudentId);
        }

        public Dictionary<Guid, StudentContext> StudentRosterLUT
        {
            get { return studentRoster; }
        }

        public Dictionary<int, StudentContext> StudentRosterByStickerIDLUT
        {
            get { return studentRosterByStickerID; }
        }

        public List<StudentContext> StudentRoster
        {
            get { return studentRoster.Values.ToList(); }
        }

        public void AddStudentContextToRoster(StudentContext studentContext)
        {
            studentRoster[studentContext.StudentDataEntity.StudentDatabaseID.Value] = studentContext;
            // A second student with the same sticker ID replaces the first in this lookup, while
            // both remain in studentRoster under their database IDs.
            studentRosterByStickerID[studentContext.StickerId] = studentContext;
        }

        public void RemoveStudentFromRoster(StudentContext studentContext)
        {
            studentRoster.Remove(studentContext.StudentDataEntity.StudentDatabaseID.Value);
            studentRosterByStickerID.Remove(studentContext.StickerId);
        }

        /// <summary>
        /// Only the roster is emptied; the desktop lookups keep their entries.
        /// </summary>
        public void ClearCurrentStudentRoster()
        {
            studentRoster.Clear();
            studentRosterByStickerID.Clear();
        }

        public bool MaxStudentsReached()
        {
            // Counts desktop students, not the roster: with 100 desktop students this returns true
            // whatever the roster holds.
            return DesktopStudents.Count >= MaxStudents;
        }

        public TeacherApplicationState CurrentTeacherApplicationState
        {
            set { currentTeacherApplicationState = value; }
            get { return currentTeacherApplicationState; }
        }

        public StudentApplicationState CurrentStudentApplicationState
        {
            set { currentStudentApplicationState = value; }
            get { return currentStudentApplicationState; }
        }

        public StudentApplicationState PreviousStudentApplicationState
        {
            set { previousStudentApplicationState = value; }
            get { return previousStudentApplicationState; }
        }

        public IDeviceTransceiver RegisteredTeacher
        {
            set { registeredTeacher = value; }
            get { return registeredTeacher; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The previous state must be saved before the current one is overwritten; calling twice
        /// with the same state leaves previous equal to current.
        /// </summary>
        public void ChangeStudentApplicationState(StudentApplicationState state)
        {
            previousStudentApplicationState = currentStudentApplicationState;
            currentStudentApplicationState = state;

            //set application state for all students
            StudentRoster.ForEach(sc =>
            {
                // Only the in-memory entities change here; no message is sent to students or the
                // teacher.
                sc.StudentDataEntity.ApplicationState = currentStudentApplicationState;
            });
        }

        /// <summary>
        /// Students whose AnnotationData is null are skipped entirely and are neither cleared nor
        /// reported. The teacher message is sent only if at least one connected, confirmed student
        /// contributed a delta.
        /// </summary>
        public void ClearAllStudentAnnotationDataAndNotifyStudentsAndTeacher()
        {
            DataUpdateDeviceMessage teacherMessage = new DataUpdateDeviceMessage();
            StudentRoster.ForEach(sc =>
            {
                // A fresh message per student, so each device receives only its own delta.
                DataUpdateDeviceMessage student = new DataUpdateDeviceMessage();
                if (sc.StudentDataEntity.AnnotationData != null)
                {
                    sc.StudentDataEntity.ClearAllAnnotationMetaCommands();
                    // The delta is taken after clearing, so it carries the emptied annotation
                    // state.
                    MobileEntityBase delta = sc.StudentDataEntity.GetDeltaEntity();

                    if (sc.StudentClient != null)
                        if (sc.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && sc.IsIdentityConfirmed)
                        {
                            student.DeltaEntityList.Add(delta);
                            sc.StudentClient.SendMessage(student);

                            teacherMessage.DeltaEntityList.Add(delta);
                        }
                }
            });

            if (RegisteredTeacher != null)
            {
                if (teacherMessage.DeltaEntityList.Count > 0)
                    RegisteredTeacher.SendMessage(teacherMessage);
            }
        }

        /// <summary>
        /// An unknown database ID does nothing. Annotations are cleared even for a disconnected
        /// student, but only a connected, confirmed student's delta reaches the teacher, and the
        /// student device itself is not messaged.
        /// </summary>
        public void ClearStudentAnnotationDataAndNotifyTeacher(Guid studentDatabaseID)
        {
            DataUpdateDeviceMessage teacherMessage = new DataUpdateDeviceMessage();
            StudentContext studentContext;
            StudentRosterLUT.TryGetValue(studentDatabaseID, out studentContext);

            if (studentContext != null)
            {
                log.Debug(string.Format("Found StudentDatabaseID [{0}] and clearing associated annotations.", studentDatabaseID));
                studentContext.StudentDataEntity.ClearAllAnnotationMetaCommands();

                if (studentContext.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && studentContext.IsIdentityConfirmed)
                {
                    teacherMessage.DeltaEntityList.Add(studentContext.StudentDataEntity.GetDeltaEntity());
                }

                if (RegisteredTeacher != null)
                {
                    if (teacherMessage.DeltaEntityList.Count > 0)
                        RegisteredTeacher.SendMessage(teacherMessage);
                }
            }
        }

        /// <summary>
        /// The lock flag is set on every roster student regardless of connection; only students
        /// with a client that are Connected and confirmed receive the change, and the teacher gets
        /// their deltas in one message.
        /// </summary>
        public void LockAllStudents(bool isLocked)
        {
            DataUpdateDeviceMessage teacherMessage = new DataUpdateDeviceMessage();
            StudentRoster.ForEach(sc =>
            {
                DataUpdateDeviceMessage student = new DataUpdateDeviceMessage();
                sc.StudentDataEntity.AnnotationsLocked = isLocked;
                MobileEntityBase delta = sc.StudentDataEntity.GetDeltaEntity();

                if (sc.StudentClient != null)
                    if (sc.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && sc.IsIdentityConfirmed)
                    {
                        student.DeltaEntityList.Add(delta);
                        sc.StudentClient.SendMessage(student);

                        teacherMessage.DeltaEntityList.Add(delta);
                    }
            });

            if (RegisteredTeacher != null)
            {
                if (teacherMessage.DeltaEntityList.Count > 0)
                    RegisteredTeacher.SendMessage(teacherMessage);
            }
        }

        /// <summary>
        /// Each student gets its own copy, so recording one student's answers does not touch other
        /// students or the source test. CollectDeltas is enabled so later answer changes produce
        /// the deltas HandleAnswerReceived sends.
        /// </summary>
        public void AddSmaTestToStudentContext(TestEntity smaTest)
        {
            StudentRoster.ForEach(sc =>
            {
                sc.CurrentSelfPacedTest = TestEntity.Copy(smaTest);
                sc.CurrentSelfPacedTest.CollectDeltas = true;
            });
        }

        /// <summary>
        /// Same per-student copying as the self-paced test, applied to the verbal test slot.
        /// </summary>
        public void AddVerbalTestToStudentContext(TestEntity verbalTest)
        {
            StudentRoster.ForEach(sc =>
            {
                sc.CurrentVerbalTest = TestEntity.Copy(verbalTest);
                sc.CurrentVerbalTest.CollectDeltas = true;
            });
        }

        /// <summary>
        /// Each student gets its own copy of the session; unlike the test methods, CollectDeltas is
        /// not set here.
        /// </summary>
        public void AddActiveConstructedResponseSessionToStudentContext(ActiveConstructedResponseSession crSession)
        {
            StudentRoster.ForEach(sc =>
            {
                sc.CurrentConstructedResponseSession = ActiveConstructedResponseSession.Copy(crSession);
            });
        }

        /// <summary>
        /// Finds the first roster student with the given sticker ID by scanning the roster list.
        /// For self-paced answers the question whose Order equals questionNumber is chosen, so
        /// questionNumber 3 picks the question with Order 3. For verbal answers the first question
        /// is used. Only the student device is sent the question delta; the teacher is not.
        /// </summary>
        public void HandleAnswerReceived(int stickerID, int questionNumber, bool answered, string answer, bool isSelfPaced, bool? isCorrect, bool hasCorrectAnswer)
        {
            foreach (var sc in StudentRoster)
            {
                if (sc.StickerId == stickerID)
                {
                    QuestionEntity question = null;
                    if (isSelfPaced && sc.CurrentSelfPacedTest != null)
                    {
                        sc.CurrentSelfPacedTest.Questions.ForEach(q =>
                        {
                            // ForEach does not stop early, so if several questions share the same
                            // Order the last one wins.
                            if (q.Order == questionNumber && q.Order != null)
                                question = q;
                        });
                    }
                    else if (!isSelfPaced && sc.CurrentVerbalTest != null)
                    {
                        // First throws InvalidOperationException if the verbal test has no
                        // questions.
                        question = sc.CurrentVerbalTest.Questions.First();
                    }

                    if (question != null)
                    {
                        question.Answered = answered;
                        question.Answer = answer;
                        question.IsCorrect = isCorrect;
                        question.HasCorrectAnswer = hasCorrectAnswer;

                        DataUpdateDeviceMessage updateDeviceMessage = new DataUpdateDeviceMessage();
                        updateDeviceMessage.DeltaEntityList.Add(question.GetDeltaEntity());
                        if (sc.StudentClient != null)
                            sc.StudentClient.SendMessage(updateDeviceMessage);
                    }

                    // Stops after the first sticker match, even when no question was found for it.
                    break;
                }
            }
        }
        /// <summary>
        /// Appends the incoming commands to the student's entity and sends the resulting delta to
        /// the teacher only; an unknown database ID is ignored.
        /// </summary>
        public void HandleAnnotationDataCommandReceived(Guid studentDatabaseID, IList<IAnnotationMetaCommand> annotationCommands)
        {
            StudentContext studentContext;
            StudentRosterLUT.TryGetValue(studentDatabaseID, out studentContext);

            if (studentContext != null)
            {
                studentContext.StudentDataEntity.AddAnnotationMetaCommands(annotationCommands);

                DataUpdateDeviceMessage dataUpdateDeviceMessage = new DataUpdateDeviceMessage();
                dataUpdateDeviceMessage.DeltaEntityList.Add(studentContext.StudentDataEntity.GetDeltaEntity());
                if (RegisteredTeacher != null)
                    RegisteredTeacher.SendMessage(dataUpdateDeviceMessage);
            }
        }

        /// <summary>
        /// Does nothing when no teacher is registered or the classroom is null.
        /// </summary>
        public void SendInitialClassroomEntityToTeacher(ClassroomEntity classroomEntity)
        {
            if (RegisteredTeacher != null)
            {
                DataUpdateDeviceMessage teacherMessage = new DataUpdateDeviceMessage();
                if (classroomEntity != null)
                {
                    //stop collecting deltas until after SetClassroomData has been called
                    //otherwise, all StudentEntity deltas will contain all data and not just the changes since last update
                    classroomEntity.CollectDeltas = false;

                    // The transaction only reads settings. The flag becomes true only when the
                    // constructed-response setting and the student tablet license are both
                    // enabled.
                    ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
                    {
                        classroomEntity.IsStudentAppOnlyEnvironment = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().GetMobileSettings().UseConstructedResponse
                                && ApplicationContainer.Instance.ResolveConcrete<ILicenseManager>().EnableStudentTablet;
                    });

                    // Replaces any existing student list with a new one sized to the roster, then
                    // adds each roster student's entity.
                    classroomEntity.Students = new List<StudentEntity>(StudentRoster.Count);

                    StudentRoster.ForEach(i =>
                    {
                        classroomEntity.AddStudent(i.StudentDataEntity);
                    });

                    // Deltas are collected again from this point, so later updates carry only
                    // changes made after this initial send.
                    classroomEntity.CollectDeltas = true;

                    // The whole classroom entity is sent, not a delta, giving the teacher a
                    // complete starting state.
                    teacherMessage.DeltaEntityList.Add(classroomEntity);
                    if (RegisteredTeacher != null)
                        RegisteredTeacher.SendMessage(teacherMessage);
                }
            }
        }

        /// <summary>
        /// Only the first roster student with the same sticker ID is checked; it counts as in use
        /// unless that student is Disconnected.
        /// </summary>
        public bool IsStickerIdAlreadyInUse(StudentEntity student)
        {
            bool ret = false;
            var match = StudentRoster.FirstOrDefault(sc => sc.StickerId == student.StickerId);
            if (match != null)
            {
                if (match.StudentDataEntity.ConnectionState != StudentConnectionState.Disconnected)
                    ret = true;
            }

            return ret;
        }
            


        /// <summary>
        /// Same rule as the sticker check, matching on the entity's StudentId instead.
        /// </summary>
        public bool IsStudentIdAlreadyInUse(StudentEntity student)
        {
            bool ret = false;
            var match = StudentRoster.FirstOrDefault(sc => sc.StudentDataEntity.StudentId.Equals(student.StudentId));
            if (match != null)
            {
                if (match.StudentDataEntity.ConnectionState != StudentConnectionState.Disconnected)
                    ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Checks the desktop student-ID lookup rather than the roster; a student that is present
        /// but Disconnected does not count as in use.
        /// </summary>
        public bool IsStudentIdAlreadyInUseWithDesktop(string studentID)
        {
            bool ret = false;
            StudentContext studentContext;
            DesktopStudentContextByStudentIDLUT.TryGetValue(studentID, out studentContext);
            if (studentContext != null)
            {
                if (studentContext.StudentDataEntity.ConnectionState != StudentConnectionState.Disconnected)
                    ret = true;
            }

            return ret;
        }

        /// <summary>
        /// For each roster student, finds the teaching-session student with the same StudentId and
        /// writes the score into the current self-paced test. Only the student device is sent the
        /// updated test delta.
        /// </summary>
        public void UpdateStudentContextTestScores(ITeachingSession session)
        {
            foreach (StudentContext studentContext in StudentRoster)
            {
                ITeachingSessionStudent teachingSessionStudent = null;
                try
                {
                    // The local function captures the current loop variable, so each search
                    // compares against that student's ID; String.Equals is ordinal and accepts
                    // nulls.
                    bool studentIdMatches(ITeachingSessionStudent tss)
                    {
                        return String.Equals(tss.Student.StudentId, studentContext.Student.Student.StudentId);
                    }
                    teachingSessionStudent = session.Students.FirstOrDefault(studentIdMatches);
                }
                catch (Exception)
                {
                    // Logged only when the search throws; a search that simply finds no match
                    // leaves the result null and logs nothing.
                    log.Warn(String.Format("No matching student.StudentId[{0}] in teaching session to retreive test score: ", studentContext.Student.Student.StudentId));
                }

                if (teachingSessionStudent != null && studentContext.CurrentSelfPacedTest != null)
                {
                    // Format "P0" multiplies by 100 and rounds to a whole percent, so 0.854
                    // becomes about 85%, with symbol placement set by the current culture.
                    studentContext.CurrentSelfPacedTest.TestScore = teachingSessionStudent.PercentCorrect.ToString("P0");

                    // The score is stored even for disconnected students; only a Connected,
                    // confirmed student with a client is sent it now.
                    if (studentContext.StudentDataEntity.ConnectionState == StudentConnectionState.Connected && studentContext.IsIdentityConfirmed)
                    {
                        if (studentContext.StudentClient != null)
                        {
                            DataUpdateDeviceMessage studentMessage = new DataUpdateDeviceMessage();
                            studentMessage.DeltaEntityList.Add(studentContext.CurrentSelfPacedTest.GetDeltaEntity());
                            studentContext.StudentClient.SendMessage(studentMessage);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
