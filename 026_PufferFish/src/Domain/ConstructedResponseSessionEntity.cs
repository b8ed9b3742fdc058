using System;
using System.Collections.Generic;
using System.Linq;
using PufferFish.Core.DataModel.Entities;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Services.ServiceModel;

namespace PufferFish.Domain
{
    /// <summary>
    /// State of a written-response session; each setter records its new value in a lazily created
    /// delta.
    /// </summary>
    public class ConstructedResponseSessionEntity : MobileEntityBase, IConstructedResponseSessionEntity
    {
        //MobileEntity Member
        private ConstructedResponseSessionEntity deltaEntity;

        //MobileEntity IConstructedResponseSessionEntity Members
        private Guid? constructedResponseSessionID = null;
        /// <summary>
        /// All fields are nullable so that a delta can leave unchanged values as null, meaning no
        /// change.
        /// </summary>
        private ConstructedResponseBackgroundTemplateType? templateType = null;

        //Collections
        private List<IAnnotationMetaCommand> annotationMetaCommands = null;

        private string contentURL = null;
        private bool? constructedResponseStarted = null;
        private bool? areStudentsLocked = null;

        #region Constructors

        /// <summary>
        /// Constructed Response Session entity type representing CR Session Id, CR content URL data and to keep track of changes to observable properties.
        /// </summary>
        public ConstructedResponseSessionEntity()
        {
            this.annotationMetaCommands = new List<IAnnotationMetaCommand>(0);
            //MobileEntity Members
            this.CollectDeltas = true;
            this.deltaEntity = null;
        }

        /// <summary>
        /// This constructor is meant to be called when copying an object. Use the paramterless constructor to create a new instance of this object.
        /// </summary>
        /// <param name="instanceId">The server-generated instance ID of the source entity.</param>
        public ConstructedResponseSessionEntity(UInt64 instanceId)
            : base(instanceId)
        {
        }
        #endregion

        #region MobileEntity Class Members Implementation
        public List<IAnnotationMetaCommand> AnnotationMetaCommands
        {
            get
            {
                lock (syncMutex)
                {
                    return this.annotationMetaCommands;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (this.annotationMetaCommands != value)
                    {
                        this.annotationMetaCommands = value;

                        if (this.CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            // The delta holds the same list reference as this entity, not a copy.
                            this.deltaEntity.annotationMetaCommands = value;
                        }

                        this.OnPropertyChanged("AnnotationMetaCommands");
                    }
                }
            }
        }

        public ConstructedResponseBackgroundTemplateType? TemplateType
        {
            get
            {
                lock (syncMutex)
                {
                    return this.templateType;
                }
            }
            set
            {
                lock (syncMutex)
                {
                    if (this.templateType != value)
                    {
                        this.templateType = value;

                        if (this.CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            this.deltaEntity.templateType = value;
                        }

                        this.OnPropertyChanged("TemplateType");
                    }
                }
            }
        }

        private void InitializeDelta()
        {
            deltaEntity = new ConstructedResponseSessionEntity(this.InstanceId);
        }

        /// <summary>
        /// Copies the states of the entity.
        /// </summary>
        /// <param name="crSession">An entity to be copied.</param>
        /// <returns>An instance of ConstructedResponseSessionEntity.</returns>
        public static ConstructedResponseSessionEntity Copy(ConstructedResponseSessionEntity crSession)
        {
            if (crSession == null)
            {
                throw new ArgumentException("Copy parameter must not be null.");
            }

            ConstructedResponseSessionEntity copiedEntity;

            lock (crSession.syncMutex)
            {
                copiedEntity = new ConstructedResponseSessionEntity(crSession.InstanceId);

                // Values are copied through the public setters; the copy constructor leaves
                // CollectDeltas at its default, so whether the copy records its own delta depends
                // on the base class.
                copiedEntity.ConstructedResponseSessionID = crSession.ConstructedResponseSessionID;
                copiedEntity.TemplateType = crSession.TemplateType;
                copiedEntity.ConstructedResponseStarted = crSession.ConstructedResponseStarted;
                copiedEntity.AreStudentsLocked = crSession.AreStudentsLocked;
                copiedEntity.ContentURL = crSession.ContentURL;

                // A null list is kept as null, and an empty list becomes a new empty list,
                // matching AnnotationDataEntity.Copy.
                if (crSession.AnnotationMetaCommands != null)
                {
                    if (crSession.AnnotationMetaCommands.Count > 0)
                    {
                        foreach (IAnnotationMetaCommand meta in crSession.AnnotationMetaCommands)
                        {
                            if (copiedEntity.annotationMetaCommands == null)
                            {
                                copiedEntity.annotationMetaCommands = new List<IAnnotationMetaCommand>(crSession.AnnotationMetaCommands.Count);
                            }
                            // Requires every command to be an AnnotationMetaCommand; any other
                            // implementation throws InvalidCastException.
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

        public Guid? ConstructedResponseSessionID
        {
            get
            {
                lock (syncMutex)
                {
                    return this.constructedResponseSessionID;
                }
            }

            set
            {
                lock (syncMutex)
                {
                    if (this.constructedResponseSessionID != value)
                    {
                        this.constructedResponseSessionID = value;

                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            this.deltaEntity.constructedResponseSessionID = value;
                        }

                        this.OnPropertyChanged("ConstructedResponseSessionID");
                    }
                }
            }
        }

        public string ContentURL
        {
            get
            {
                lock (syncMutex)
                {
                    return this.contentURL;
                }
            }

            set
            {
                lock (syncMutex)
                {
                    if (this.contentURL != value)
                    {
                        this.contentURL = value;

                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            this.deltaEntity.contentURL = value;
                        }

                        this.OnPropertyChanged("ContentURL");
                    }
                }
            }
        }

        public Nullable<bool> ConstructedResponseStarted
        {
            get
            {
                lock (syncMutex)
                {
                    return this.constructedResponseStarted;
                }
            }

            set
            {
                lock (syncMutex)
                {
                    if (this.constructedResponseStarted != value)
                    {
                        this.constructedResponseStarted = value;

                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            this.deltaEntity.constructedResponseStarted = value;
                        }

                        this.OnPropertyChanged("ConstructedResponseStarted");
                    }
                }
            }
        }

        public Nullable<bool> AreStudentsLocked
        {
            get
            {
                lock (syncMutex)
                {
                    return this.areStudentsLocked;
                }
            }

            set
            {
                lock (syncMutex)
                {
                    if (this.areStudentsLocked != value)
                    {
                        this.areStudentsLocked = value;
                        
                        if (CollectDeltas)
                        {
                            if (deltaEntity == null)
                            {
                                InitializeDelta();
                            }
                            this.deltaEntity.areStudentsLocked = value;
                        }

                        this.OnPropertyChanged("AreStudentsLocked");
                    }
                }
            }
        }

        /// <summary>
        /// Gets the current delta and resets it.
        /// </summary>
        /// <returns>MobileEntityBase</returns>
        public override MobileEntityBase GetDeltaEntity()
        {
            lock (syncMutex)
            {
                // Returns a delta with only the InstanceId when nothing changed since the last call.
                if (deltaEntity == null)
                {
                    InitializeDelta();
                }

                // Copy, then reset: the caller gets a snapshot, and later changes build a fresh delta.
                // This runs under syncMutex, like the setters.
                ConstructedResponseSessionEntity deltaCopy = ConstructedResponseSessionEntity.Copy(deltaEntity);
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
            return MobileEntityType.ConstructedResponseSessionEntityType;
        }
        #endregion
    }

    #region Active Constructed Response for Mobile
    /// <summary>
    /// Bundles a written-response session with its content bytes and file details for mobile
    /// delivery.
    /// </summary>
    public class ActiveConstructedResponseSession
    {
        public ActiveConstructedResponseSession()
        {
        }
        public ConstructedResponseSessionEntity ConstructedResponseSession
        {
            get;
            set;
        }
        public IList<byte> Content
        {
            get; set;
        }
        public string FileName
        {
            get; set;
        }
        public Guid FileID
        {
            get; set;
        }

        /// <summary>
        /// A null argument or a null ConstructedResponseSession makes
        /// ConstructedResponseSessionEntity.Copy throw ArgumentException.
        /// </summary>
        public static ActiveConstructedResponseSession Copy(ActiveConstructedResponseSession crSession)
        {
            ActiveConstructedResponseSession copied = new ActiveConstructedResponseSession();
            copied.ConstructedResponseSession = ConstructedResponseSessionEntity.Copy(crSession.ConstructedResponseSession);
            // The copied session records changes from here on, whatever the source's setting was.
            copied.ConstructedResponseSession.CollectDeltas = true;
            if (crSession.Content != null)
            {
                // A new list so the copy does not share content bytes with the source; null
                // content stays null.
                copied.Content = new List<Byte>(crSession.Content);
            }
            copied.FileName = crSession.FileName;
            copied.FileID = crSession.FileID;
            return copied;
        }
    }
    #endregion
}
