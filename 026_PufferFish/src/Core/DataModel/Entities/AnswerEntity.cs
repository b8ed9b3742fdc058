using System;

namespace PufferFish.Core.DataModel.Entities
{
    /// <summary>
    /// Answer entity that records changes to AnswerID in a delta sent to mobile devices.
    /// </summary>
    public class AnswerEntity : MobileEntityBase, IAnswerEntity
    {
        private AnswerEntity deltaEntity;

        private Guid? answerID = null;

        public AnswerEntity()
            : base()
        {
            //MobileEntity Members
            this.CollectDeltas = true;
            this.deltaEntity = null;
        }

        public AnswerEntity(UInt64 instanceId)
            : base(instanceId)
        {
        }

        public Guid? AnswerID
        {
            get
            {
                lock (syncMutex)
                {
                    return this.answerID;                    
                }
            }

            set
            {
                lock (syncMutex)
                {
                    // Nullable comparison, so changing between null and a value counts as a change
                    // and is recorded.
                    if (this.answerID != value)
                    {
                        this.answerID = value;

                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            // Goes through the delta's own setter; the delta's CollectDeltas flag
                            // is left at its default by the copy constructor.
                            this.deltaEntity.AnswerID = value;
                        }

                        this.OnPropertyChanged("AnswerID");
                    }
                }
            }
        }

        private void InitializeDelta()
        {
            deltaEntity = new AnswerEntity(this.InstanceId);
        }

        /// <summary>
        /// Copies the states of the entity.
        /// </summary>
        /// <param name="answer">An entity to be copied.</param>
        /// <returns>An instance of AnswerEntity.</returns>
        public static AnswerEntity Copy(AnswerEntity answer)
        {
            if (answer == null)
            {
                throw new ArgumentException("Copy parameter must not be null.");
            }

            AnswerEntity copiedAnswerEntity;

            // The InstanceId and AnswerID are carried into the copy.
            lock (answer.syncMutex)
            {
                copiedAnswerEntity = new AnswerEntity(answer.InstanceId);
                copiedAnswerEntity.answerID = answer.answerID;
            }

            return copiedAnswerEntity;
        }

        /// <summary>
        /// Gets the current delta and resets it.
        /// </summary>
        /// <returns>MobileEntityBase</returns>
        public override MobileEntityBase GetDeltaEntity()
        {
            lock (syncMutex)
            {
                if (deltaEntity == null)
                {
                    InitializeDelta();
                }

                // The returned delta carries the InstanceId and any changed AnswerID.
                AnswerEntity deltaCopy = AnswerEntity.Copy(deltaEntity);
                // Resetting here means each change is handed out at most once.
                deltaEntity = null;
                return deltaCopy;
            }
        }

        /// <summary>
        /// Gets the entity type of this entity object.
        /// </summary>
        /// <returns>The EntityType</returns>
        public override MobileEntityType GetEntityType()
        {
            return MobileEntityType.AnswerEntityType;
        }
    }
}
