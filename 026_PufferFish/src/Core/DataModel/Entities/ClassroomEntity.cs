/*
 * Holds one classroom's state as nullable properties and records each change into a private delta
 * entity, so that only changed values need to be passed on. Every setter takes the instance's
 * syncMutex, returns early if the value equals the current one, and stores the new value. When
 * CollectDeltas is on it also copies the value into the delta, and it then raises PropertyChanged.
 * GetDeltaEntity returns a copy of that delta and discards it, so later changes start a new batch.
 * Copy builds an entity with the same InstanceId through the public setters. AddStudent and
 * ClearAllStudents drive the roster and its clear flag through those same setters.
 */
using System;
using System.Collections.Generic;

namespace PufferFish.Core.DataModel.Entities
{
    /// <summary>
    /// Information class which describes a single classroom a student is in.
    /// </summary>
    public class ClassroomEntity : MobileEntityBase, IClassroomEntity
    {
        #region Members
        /// <summary>
        /// Every field starts null. In the delta a null stands for an unchanged property. Because a
        /// fresh delta is all null, a change to null leaves the delta's entry null, and that reads
        /// the same as no change.
        /// </summary>
        private Guid? desktopId = null;
        private Guid? sessionId = null;
        private string classIdentifier = null;
        private TeacherEntity teacher = null;
        private List<StudentEntity> students = null;
        private bool? isSessionCode = null;
        private string sessionName = null;
        private string className = null;
        private string sessionCode = null;
        private bool? isAnonymous = null;
        private bool? isSelfPaced = null;
        private DateTime? startTime = null;
        private bool? isStickerId = null;
        private Guid? classIdGuid = null;
        public List<string> hostName = null;
        /// <summary>
        /// Holds the values changed since the last GetDeltaEntity call. InitializeDelta creates it
        /// on the first change of a batch, and GetDeltaEntity sets it back to null. Outside the
        /// constructor it is read or written only while this entity's syncMutex is held.
        /// </summary>
        private ClassroomEntity deltaEntity = null;
        private int? minutesRemaining = null;
        private int? secondsRemaining = null;
        private bool? isTimerRunning = null;
        private bool? isTimerOn = null;
        private bool? isStudentAppOnlyEnvironment = null;
        private ClassroomState? state = null;
        private bool? allAnnotationsLocked = null;
        /// <summary>
        /// AddStudent sets this to false and ClearAllStudents sets it to true. Clearing the list in
        /// place changes no property, so this flag is how an emptied roster reaches the delta.
        /// </summary>
        private bool? clearMobileRoster = null;
        #endregion

        #region Constructors
        /// <summary>
        /// An entity built this way gets a fresh InstanceId from the base counter and starts
        /// collecting deltas with no pending changes.
        /// </summary>
        public ClassroomEntity()
            : base()
        {
            CollectDeltas = true;
            deltaEntity = null;
        }

        /// <summary>
        /// Used for deltas and copies. CollectDeltas keeps its default of false here, so assigning
        /// properties on such an entity never creates a nested delta. The shared InstanceId ties a
        /// delta back to its live entity.
        /// </summary>
        public ClassroomEntity(UInt64 instanceId)
            : base(instanceId)
        {
        }
        #endregion

        #region IClassroomEntity Members
        public string SessionCode
        {
            get 
            {
                lock (syncMutex)
                {
                    return sessionCode;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    // An equal value returns early, so assigning the current value again adds no
                    // delta entry and raises no event. For strings the comparison is by contents,
                    // so setting the same code twice records it once.
                    if (sessionCode != value)
                    {
                        sessionCode = value;
                        // With CollectDeltas off, as on entities built from an instanceId, the
                        // value is stored and announced but not tracked.
                        if(CollectDeltas)
                        {
                            // The delta is created lazily on the first change of a batch, so an
                            // entity with no changes holds no delta object.
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            // The delta keeps only the latest value. Setting A and then B within
                            // one batch leaves B. Setting a value back to what it was before the
                            // batch still leaves an entry, because each step was a change.
                            deltaEntity.SessionCode = value;
                        }
                        // This is raised while syncMutex is still held, so handlers run on the
                        // setting thread inside the lock. Lock statements are reentrant, so a
                        // handler may read this entity's properties on that thread.
                        OnPropertyChanged("SessionCode");
                    }
                }
            }
        }


        public string SessionName
        {
            get 
            {
                lock (syncMutex)
                {
                    return sessionName;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (sessionName != value)
                    {
                        sessionName = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.SessionName = value;
                        }
                        OnPropertyChanged("SessionName");
                    }
                }
            }
        }


        public string ClassName
        {
            get 
            {
                lock (syncMutex)
                {
                    return className;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (className != value)
                    {
                        className = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.ClassName = value;
                        }
                        OnPropertyChanged("ClassName");
                    }
                }
            }
        }

        
        public List<string> HostName
        {
            get
            {
                lock (syncMutex)
                {
                    return hostName;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    // Lists are compared by reference. A different list with the same contents
                    // counts as a change, while editing the current list in place runs no setter.
                    if (hostName != value)
                    {
                        hostName = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            // The delta receives the same list object, not a copy, so later edits
                            // to that list also show through the delta.
                            deltaEntity.HostName = value;
                        }
                        OnPropertyChanged("HostName");
                    }
                }
            }
        }


        public bool? IsSessionCode
        {
            get { 
                lock (syncMutex)
                {
                    return isSessionCode;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    // The nullable comparison treats null and false as different, so setting false
                    // on a fresh entity is recorded as a change.
                    if (isSessionCode != value)
                    {
                        isSessionCode = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.IsSessionCode = value;
                        }
                        OnPropertyChanged("IsSessionCode");
                    }
                }
            }
        }


        public bool? IsStickerId
        {
            get
            {
                lock (syncMutex)
                {
                    return isStickerId;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (isStickerId != value)
                    {
                        isStickerId = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.IsStickerId = value;
                        }
                        OnPropertyChanged("IsStickerId");
                    }
                }
            }
        }

        
        public Guid? SessionId 
        {
            get
            {
                lock (syncMutex)
                {
                    return sessionId;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (sessionId != value)
                    {
                        sessionId = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.SessionId = value;
                        }
                        OnPropertyChanged("SessionId");
                    }
                }
            }
        }


        public string ClassIdentifier 
        {
            get
            {
                lock (syncMutex)
                {
                    return classIdentifier;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (classIdentifier != value)
                    {
                        classIdentifier = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.ClassIdentifier = value;
                        }
                        OnPropertyChanged("ClassIdentifier");
                    }
                }
            }
        }


        public Guid? DesktopId
        {
            get 
            {
                lock (syncMutex)
                {
                    return desktopId;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (desktopId != value)
                    {
                        desktopId = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.DesktopId = value;
                        }
                        OnPropertyChanged("DesktopId");
                    }
                }
            }
        }

        /// <summary>
        /// The getter returns the live list itself, so callers that add or remove through it change
        /// the roster without running any setter.
        /// </summary>
        public List<StudentEntity> Students
        {
            get
            {
                lock (syncMutex)
                {
                    return students;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (students != value)
                    {
                        students = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.Students = value;
                        }
                        OnPropertyChanged("Students");
                    }
                }
            }
        }

        /// <summary>
        /// A null student is ignored. The first call on an entity with no list assigns a new list
        /// through the Students setter, which records that list in the delta. Later calls add to
        /// the existing list in place and change no property, so the delta sees them only if that
        /// same list was placed in it during the current batch.
        /// </summary>
        public void AddStudent(StudentEntity student)
        {
            lock (syncMutex)
            {
                if (student != null)
                {
                    // These property accesses take syncMutex again while it is already held, which
                    // the lock allows on the same thread.
                    if (Students == null)
                    {
                        Students = new List<StudentEntity>();
                    }
                    Students.Add(student);
                    // This records a change only when the flag was null or true, for example on
                    // the first add after ClearAllStudents. Once the flag is false, further adds
                    // record nothing here.
                    ClearMobileRoster = false;
                }
            }
        }

        /// <summary>
        /// The list is emptied in place rather than replaced, so the Students setter does not run
        /// and the clearing reaches the delta only through ClearMobileRoster. The flag is set to
        /// true even when no list exists.
        /// </summary>
        public void ClearAllStudents()
        {
            lock (syncMutex)
            {
                if (Students != null)
                {
                    Students.Clear();
                }
                ClearMobileRoster = true;
            }
        }

        public bool? ClearMobileRoster
        {
            get
            {
                lock (syncMutex)
                {
                    return clearMobileRoster;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (clearMobileRoster != value)
                    {
                        clearMobileRoster = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.ClearMobileRoster = value;
                        }
                        OnPropertyChanged("ClearMobileRoster");
                    }
                }
            }
        }

        public TeacherEntity Teacher
        {
            get
            {
                lock (syncMutex)
                {
                    return teacher;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    // The comparison is by reference, so reassigning the same TeacherEntity object
                    // is ignored even if its contents changed.
                    if (teacher != value)
                    {
                        teacher = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.Teacher = value;
                        }
                        OnPropertyChanged("Teacher");
                    }
                }
            }
        }

        public bool? IsAnonymous
        {
            get
            {
                lock (syncMutex)
                {
                    return isAnonymous;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (isAnonymous != value)
                    {
                        isAnonymous = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.IsAnonymous = value;
                        }
                        OnPropertyChanged("IsAnonymous");
                    }
                }
            }
        }


        public bool? IsSelfPaced
        {
            get
            {
                lock (syncMutex)
                {
                    return isSelfPaced;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (isSelfPaced != value)
                    {
                        isSelfPaced = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.IsSelfPaced = value;
                        }
                        OnPropertyChanged("IsSelfPaced");
                    }
                }
            }
        }


        public DateTime? StartTime
        {
            get
            {
                lock (syncMutex)
                {
                    return startTime;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    // Nullable DateTime compares by value, and null is unequal to any time, so the
                    // first time assigned is always recorded.
                    if (startTime != value)
                    {
                        startTime = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.StartTime = value;
                        }
                        OnPropertyChanged("StartTime");
                    }
                }
            }
        }

        public Guid? ClassIdGuid
        {
            get
            {
                lock (syncMutex)
                {
                    return classIdGuid;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (classIdGuid != value)
                    {
                        classIdGuid = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.ClassIdGuid = value;
                        }
                        OnPropertyChanged("ClassIdGuid");
                    }
                }
            }
        }

        public int? MinutesRemaining
        {
            get
            {
                lock (syncMutex)
                {
                    return minutesRemaining;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (minutesRemaining != value)
                    {
                        minutesRemaining = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.MinutesRemaining = value;
                        }
                        OnPropertyChanged("MinutesRemaining");
                    }
                }
            }
        }

        public int? SecondsRemaining
        {
            get
            {
                lock (syncMutex)
                {
                    return secondsRemaining;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (secondsRemaining != value)
                    {
                        secondsRemaining = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.SecondsRemaining = value;
                        }
                        OnPropertyChanged("SecondsRemaining");
                    }
                }
            }
        }

        public bool? IsTimerRunning
        {
            get
            {
                lock (syncMutex)
                {
                    return isTimerRunning;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (isTimerRunning != value)
                    {
                        isTimerRunning = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.IsTimerRunning = value;
                        }
                        OnPropertyChanged("IsTimerRunning");
                    }
                }
            }
        }

        public bool? IsTimerOn
        {
            get
            {
                lock (syncMutex)
                {
                    return isTimerOn;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (isTimerOn != value)
                    {
                        isTimerOn = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.IsTimerOn = value;
                        }
                        OnPropertyChanged("IsTimerOn");
                    }
                }
            }
        }

        public bool? IsStudentAppOnlyEnvironment
        {
            get
            {
                lock (syncMutex)
                {
                    return isStudentAppOnlyEnvironment;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (isStudentAppOnlyEnvironment != value)
                    {
                        isStudentAppOnlyEnvironment = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            // This writes the delta's field directly rather than through its
                            // property, which skips the delta's own lock and event. Writes stay
                            // serialised because every access to the delta happens under this
                            // entity's syncMutex.
                            deltaEntity.isStudentAppOnlyEnvironment = value;
                        }
                        OnPropertyChanged("IsStudentAppOnlyEnvironment");
                    }
                }
            }
        }

        public ClassroomState? State
        {
            get
            {
                lock (syncMutex)
                {
                    return state;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (state != value)
                    {
                        state = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.state = value;
                        }
                        OnPropertyChanged("State");
                    }
                }
            }
        }

        public bool? AllAnnotationsLocked
        {
            get
            {
                lock (syncMutex)
                {
                    return allAnnotationsLocked;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (allAnnotationsLocked != value)
                    {
                        allAnnotationsLocked = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }

                            deltaEntity.allAnnotationsLocked = value;
                        }
                        OnPropertyChanged("AllAnnotationsLocked");
                    }
                }
            }
        }
        #endregion

        #region IMobileEntityBase Members 

        /// <summary>
        /// Callers hold syncMutex. The new delta reuses this entity's InstanceId, and through that
        /// constructor it has CollectDeltas off, so its setters only store values.
        /// </summary>
        private void InitializeDelta()
        {
            deltaEntity = new ClassroomEntity(InstanceId);
        }

        /// <summary>
        /// Builds a new entity with the same InstanceId by assigning every property through its
        /// setter. The copy has CollectDeltas off and starts with no PropertyChanged subscribers.
        /// Students, HostName and Teacher are shared with the source as the same objects rather
        /// than duplicated. A null source throws ArgumentException.
        /// </summary>
        public static ClassroomEntity Copy(ClassroomEntity classroom)
        {
            if (classroom == null)
            {
                throw new ArgumentException("Copy parameter must not be null.");
            }

            ClassroomEntity copy = null;
            // Holding the source's lock keeps the values read consistent with one another. The
            // source's getters take this lock again, and each setter takes the copy's own lock.
            lock (classroom.syncMutex)
            {
                copy = new ClassroomEntity(classroom.InstanceId);
                copy.ClassIdentifier = classroom.ClassIdentifier;
                copy.ClassIdGuid = classroom.ClassIdGuid;
                copy.ClassName = classroom.ClassName;
                copy.DesktopId = classroom.DesktopId;
                copy.HostName = classroom.HostName;
                copy.IsAnonymous = classroom.IsAnonymous;
                copy.IsSelfPaced = classroom.IsSelfPaced;
                copy.IsSessionCode = classroom.IsSessionCode;
                copy.IsStickerId = classroom.IsStickerId;
                copy.SessionCode = classroom.SessionCode;
                copy.SessionId = classroom.SessionId;
                copy.SessionName = classroom.SessionName;
                copy.StartTime = classroom.StartTime;
                copy.Students = classroom.Students;
                copy.Teacher = classroom.Teacher;
                copy.MinutesRemaining = classroom.MinutesRemaining;
                copy.SecondsRemaining = classroom.SecondsRemaining;
                copy.IsTimerRunning = classroom.IsTimerRunning;
                copy.IsTimerOn = classroom.IsTimerOn;
                copy.IsStudentAppOnlyEnvironment = classroom.IsStudentAppOnlyEnvironment;
                copy.State = classroom.State;
                copy.AllAnnotationsLocked = classroom.AllAnnotationsLocked;
                copy.ClearMobileRoster = classroom.ClearMobileRoster;
            }
            return copy;
        }

        /// <summary>
        /// Returns the accumulated changes and resets tracking, so each change is reported once.
        /// When nothing has changed, an empty delta is returned carrying only InstanceId. This
        /// method holds the entity's lock throughout, so setters cannot interleave with it.
        /// </summary>
        public override MobileEntityBase GetDeltaEntity()
        {
            lock (syncMutex)
            {
                if (deltaEntity == null)
                {
                    InitializeDelta();
                }

                // Copy locks the delta's mutex while this entity's lock is held, so the order is
                // always entity first, then delta. The returned copy shares any list or teacher
                // objects the delta recorded.
                ClassroomEntity returnEntity = Copy(deltaEntity);
                // Clearing the delta starts the next batch.
                deltaEntity = null;
                return returnEntity;
            }
        }

        /// <summary>
        /// Overrides the base version, which throws NotImplementedException.
        /// </summary>
        public override MobileEntityType GetEntityType()
        {
            return MobileEntityType.ClassroomEntityType;
        }
        #endregion

    }
}
