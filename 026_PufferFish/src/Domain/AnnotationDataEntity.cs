using System;
using System.Collections.Generic;
using System.Linq;
using PufferFish.Core.DataModel.Entities;
using garviNo.Cornerstone.Utility;

namespace PufferFish.Domain
{
    /// <summary>
    /// Annotation commands for one entity, with a delta entity that records only what changed since
    /// the last GetDeltaEntity call.
    /// </summary>
    public class AnnotationDataEntity : MobileEntityBase, IAnnotationDataEntity
    {
        /// <summary>
        /// Null means no change has been recorded since the last delta was taken; it is created
        /// lazily by the first change.
        /// </summary>
        private AnnotationDataEntity deltaEntity = null;
        private IList<IAnnotationMetaCommand> annotationMetaCommands = null;

        #region Constructors
        /// <summary>
        /// Session Annotation entity type representing Session Annotation data represented by one or more Annotation objects and to keep track of changes to observable properties.
        /// </summary>
        public AnnotationDataEntity()
        {
            // Starts with an empty list so AddAnnotationMetaCommands can append without a null
            // check.
            this.annotationMetaCommands = new List<IAnnotationMetaCommand>(0);
            //MobileEntity Members
            this.CollectDeltas = true;
            this.deltaEntity = null;
        }

        /// <summary>
        /// This constructor is meant to be called when copying an object. Use the paramterless constructor to create a new instance of this object.
        /// </summary>
        /// <param name="instanceId">The server-generated instance ID of the source entity.</param>
        public AnnotationDataEntity(UInt64 instanceId)
            : base(instanceId)
        {
            
        }
        #endregion

        #region IAnnotationDataEntity Class Members Implementation
        /// <summary>
        /// A collection of AnnotationMetaCommand objects to be represented by this reference.
        /// <remarks>
        /// Do not set this property with an empty collection object. If you are meant to clear all the AnnotationMetaCommand objects 
        /// in this collection, use ClearAllAnnotationMetaCommands() method.
        /// </remarks>
        /// </summary>
        public IList<IAnnotationMetaCommand> AnnotationMetaCommands
        {
            get 
            { 
                lock(syncMutex)
                {
                    return this.annotationMetaCommands;  
                }
            }
            set
            {
                lock (syncMutex)
                {
                    // Reference comparison: assigning the same list instance again records no
                    // delta and raises no notification.
                    if (this.annotationMetaCommands != value)
                    {
                        this.annotationMetaCommands = value;

                        if (this.CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            // The delta shares the caller's list instance rather than a copy, so
                            // later edits to that list also show in the pending delta.
                            this.deltaEntity.annotationMetaCommands = value;
                        }

                        OnPropertyChanged("AnnotationMetaCommands");
                    }
                }
            }
        }

        /// <summary>
        /// Add AnnotationMetaCommands to this Session Annotation.
        /// </summary>
        /// <param name="newMetaCommands">The AnnotationMetaCommands to be added.</param>
        public void AddAnnotationMetaCommands(IList<IAnnotationMetaCommand> newMetaCommands)
        {
            lock (syncMutex)
            {
                // A null argument is ignored entirely: no delta is created and no notification is
                // raised.
                if (null != newMetaCommands)
                {
                    if (deltaEntity == null)
                    {
                        InitializeDelta();
                    }
                    // The delta made by InitializeDelta has a null list because the copy
                    // constructor does not create one, so it must be created here before adding.
                    if (deltaEntity.annotationMetaCommands == null)
                    {
                        deltaEntity.annotationMetaCommands = new List<IAnnotationMetaCommand>(0);
                    }

                    // Each item is cast to AnnotationMetaCommand, so an item of another
                    // IAnnotationMetaCommand type throws InvalidCastException partway through the
                    // loop, leaving earlier items already added.
                    foreach (AnnotationMetaCommand meta in newMetaCommands)
                    {
                        this.annotationMetaCommands.Add(meta);
                        // Added items are recorded in the delta even when CollectDeltas is false,
                        // unlike the property setter.
                        if (!ReferenceEquals(this.deltaEntity.annotationMetaCommands, this.annotationMetaCommands))
                        {
                            this.deltaEntity.AnnotationMetaCommands.Add(meta);
                        }
                    }
                    this.OnPropertyChanged("AnnotationMetaCommands");
                }
            }
        }
        
        /// <summary>
        /// An accessor method which provides a way to go through all the AnnotationMetaCommand objects contained in this collection.
        /// </summary>
        /// <returns>Collection of AnnotationMetaCommand objects.</returns>
        public IEnumerable<IAnnotationMetaCommand> GetAnnotationMetaCommands()
        {
            lock (syncMutex)
            {
                // The lock is taken when enumeration starts and held until the caller finishes or
                // disposes the enumerator, so a slow consumer blocks every other member of this
                // entity.
                foreach (IAnnotationMetaCommand meta in this.AnnotationMetaCommands)
                {
                    yield return meta;
                }
            }
        }

        /// <summary>
        /// Clears all the AnnotationMetaCommand objects in this Session Annotation.
        /// </summary>
        public void ClearAllAnnotationMetaCommands()
        {
            lock (syncMutex)
            {
                if (deltaEntity == null)
                {
                    InitializeDelta();
                }
                // Clearing leaves an empty list in the delta, which marks the commands as changed
                // to empty rather than unchanged.
                if (deltaEntity.annotationMetaCommands == null)
                {
                    deltaEntity.annotationMetaCommands = new List<IAnnotationMetaCommand>(0);
                }
                if (this.annotationMetaCommands != null)
                {
                    this.annotationMetaCommands.Clear();
                    this.deltaEntity.AnnotationMetaCommands.Clear();
                }
                
                // Raised even when there was nothing to clear.
                this.OnPropertyChanged("AnnotationMetaCommands");
            }
        }
        #endregion

        #region MobileEntityBase Class members implementation
        private void InitializeDelta()
        {
            // The delta carries the same InstanceId so the receiver can match it to this entity.
            deltaEntity = new AnnotationDataEntity(this.InstanceId);
        }

        /// <summary>
        /// Gets the current delta and resets it. 
        /// </summary>
        /// <returns>MobileEntityBase</returns>
        public override MobileEntityBase GetDeltaEntity()
        {
            lock (syncMutex)
            {
                // With no recorded changes this still returns an entity that has only the InstanceId.
                if (deltaEntity == null)
                {
                    InitializeDelta();
                }
                // The delta is copied, then discarded, so changes made after this call start a fresh
                // delta. These steps run under syncMutex, so setters cannot interleave with them.
                AnnotationDataEntity deltaCopy = AnnotationDataEntity.Copy(deltaEntity);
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
            // Reports StudentEntityType for this annotation entity.
            return MobileEntityType.StudentEntityType;
        }
        #endregion

        /// <summary>
        /// Copies the states of the entity.
        /// </summary>
        /// <param name="annotationDataEntity">An entity to be copied.</param>
        /// <returns>An instance of AnnotationDataEntity.</returns>
        public static AnnotationDataEntity Copy(AnnotationDataEntity annotationDataEntity)
        {
            if (annotationDataEntity == null)
            {
                throw new ArgumentException("Copy parameter must not be null.");
            }
            AnnotationDataEntity copiedEntity;

            // Locks only the source; the copy is not yet visible to other threads.
            lock (annotationDataEntity.syncMutex)
            {
                copiedEntity = new AnnotationDataEntity(annotationDataEntity.InstanceId);

                // A null source list stays null in the copy, while an empty one becomes a new
                // empty list, so the receiver can tell unchanged from cleared.
                if (annotationDataEntity.annotationMetaCommands != null)
                {
                    if (annotationDataEntity.annotationMetaCommands.Count > 0)
                    {
                        foreach (IAnnotationMetaCommand meta in annotationDataEntity.annotationMetaCommands)
                        {
                            if (copiedEntity.annotationMetaCommands == null)
                            {
                                copiedEntity.annotationMetaCommands = new List<IAnnotationMetaCommand>(annotationDataEntity.annotationMetaCommands.Count);
                            }
                            // Each command is deep-copied and must be an AnnotationMetaCommand, or
                            // the cast throws.
                            IAnnotationMetaCommand copiedMetaCommand = AnnotationMetaCommand.Copy((AnnotationMetaCommand)meta);
                            copiedEntity.AnnotationMetaCommands.Add(copiedMetaCommand);
                        }
                    }
                    else
                    {
                        copiedEntity.AnnotationMetaCommands = new List<IAnnotationMetaCommand>(0);
                    }
                }
            }

            return copiedEntity;
        }        
    }
}
