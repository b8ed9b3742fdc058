/*
 * Holds a teacher's ID and name behind a lock, records each change into a pending delta entity,
 * and hands that delta out through GetDeltaEntity. Both setters compare under syncMutex, store the
 * value, copy it into the lazily created delta when CollectDeltas is set, and raise a change
 * notification. GetDeltaEntity returns a copy made by Copy and clears the delta, so the next call
 * sees only later changes.
 */
using System;
using PufferFish.Domain;

namespace PufferFish.Core.DataModel.Entities
{
    public class TeacherEntity : MobileEntityBase, ITeacherEntity
    {
        private TeacherEntity deltaEntity;
        private Guid? teacherId = null;
        private string teacherName = null;

        /// <summary>
        /// CollectDeltas is turned on here. The constructor taking an instance ID, which deltas and
        /// copies use, does not set it.
        /// </summary>
        public TeacherEntity()
        {
            CollectDeltas = true;
            deltaEntity = null;
        }

        public TeacherEntity(ulong instanceId)
            : base(instanceId)
        {
        }

        public Guid? TeacherId
        {
            get
            {
                lock (syncMutex)
                {
                    return teacherId;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    // Assigning the value already held records and announces nothing.
                    if (teacherId != value)
                    {
                        teacherId = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.TeacherId = value;
                        }
                        OnPropertyChanged("TeacherId");
                    }
                }
            }
        }

        public string TeacherName
        {
            get
            {
                lock (syncMutex)
                {
                    return teacherName;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (teacherName != value)
                    {
                        teacherName = value;
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            deltaEntity.TeacherName = value;
                        }
                        OnPropertyChanged("TeacherName");
                    }
                }
            }
        }

        private void InitializeDelta()
        {
            deltaEntity = new TeacherEntity(InstanceId);
        }

        /// <summary>
        /// Holds the source lock while reading, so both fields come from one snapshot. The getters
        /// take the same lock again, which Monitor permits on the same thread.
        /// </summary>
        public static TeacherEntity Copy(TeacherEntity teacher)
        {
            if (teacher == null)
            {
                throw new ArgumentException("Copy parameter must not be null.");
            }

            TeacherEntity copy;
            lock (teacher.syncMutex)
            {
                copy = new TeacherEntity(teacher.InstanceId);
                copy.TeacherId = teacher.TeacherId;
                copy.TeacherName = teacher.TeacherName;
            }
            return copy;
        }

        /// <summary>
        /// With no recorded change, it returns an entity with the same InstanceId and both
        /// properties null.
        /// </summary>
        public override MobileEntityBase GetDeltaEntity()
        {
            lock (syncMutex)
            {
                if (deltaEntity == null)
                {
                    InitializeDelta();
                }

                var delta = Copy(deltaEntity);
                deltaEntity = null;
                return delta;
            }
        }

        public override MobileEntityType GetEntityType()
        {
            return MobileEntityType.TeacherEntityType;
        }
    }
}
