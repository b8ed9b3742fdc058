using System;

namespace PufferFish.Core.DataModel.Entities
{
    /// <summary>
    /// Holds the current classroom behind a private lock so that reads and writes from different
    /// threads never see a torn reference; the lock does not guard the classroom object itself.
    /// </summary>
    public class ActiveClassEntity
    {
        private ClassroomEntity classroom;

        private Object syncMutex = new object();

        public ActiveClassEntity()
        {
            
        }

        public ClassroomEntity Classroom
        {
            get
            {
                lock (syncMutex)
                {
                    return this.classroom;
                }
            }

            set
            {
                lock (syncMutex)
                {
                    this.classroom = value;
                }
            }
        }
    }

    /// <summary>
    /// Same locking pattern as ActiveClassEntity, kept as a separate type for the session view of
    /// the classroom.
    /// </summary>
    public class ActiveClassSessionEntity
    {
        private ClassroomEntity classroom;

        private Object syncMutex = new object();

        public ActiveClassSessionEntity()
        {
            
        }

        public ClassroomEntity Classroom
        {
            get
            {
                lock (syncMutex)
                {
                    return this.classroom;
                }
            }

            set
            {
                lock (syncMutex)
                {
                    this.classroom = value;
                }
            }
        }        
    }
}
