/*
 * Holds a test's settings, its question list and a score, and records each change so it can be
 * sent to a mobile device. Each property setter runs under syncMutex and acts only when the new
 * value differs. It then stores the value, copies it into a deltaEntity that is created when first
 * needed if CollectDeltas is set, and calls OnPropertyChanged. GetDeltaEntity hands out a Copy of
 * the gathered changes and drops the delta, so the next change starts a new one. Copy builds a
 * separate entity with the same InstanceId and copies each question through QuestionEntity.Copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PufferFish.Core.DataModel.Entities;

namespace PufferFish.Domain
{
    /// <summary>
    /// Implements ITestEntity and adds TestScore, which the interface does not declare.
    /// </summary>
    public class TestEntity:MobileEntityBase, ITestEntity
    {
        #region member fields

        /// <summary>
        /// Holds only the values changed since the last GetDeltaEntity call, with every other field
        /// null; it stays null until a setter records a change and is set back to null when the
        /// changes are handed out.
        /// </summary>
        private TestEntity deltaEntity = null;
        private Guid? testId = null;
        private SelfPacedTestType? testType = null;
        private bool? sendScoresAtTestEnd = null;
        private string joinCode = null;
        private int? testNumber = null;
        private List<QuestionEntity> questions = null;
        private bool? testStarted = null;
        private bool? allowQuestionNavigation = null;
        private string contentURL = null;

        private string testDescription = null;
        private string testScore = null;

        #endregion

        public TestEntity()
            : base()
        {
            // Turns change recording on so that setters fill deltaEntity; the instanceId
            // constructor below does not set this.
            CollectDeltas = true;
            this.deltaEntity = null;
        }

        /// <summary>
        /// Used for delta holders and copies so they carry the source's InstanceId; CollectDeltas
        /// is left as the base constructor sets it.
        /// </summary>
        public TestEntity(UInt64 instanceId) : base(instanceId) { }

       

        #region Object Properties

        /// <summary>
        /// Every property below follows the same steps under syncMutex: it compares the new value
        /// with the stored one, and only on a difference stores it, mirrors it into deltaEntity
        /// when CollectDeltas is set, and calls OnPropertyChanged, so assigning the current value
        /// again records nothing and raises no event.
        /// </summary>
        public string ContentURL {
            get {
                lock (syncMutex) {
                    return contentURL;
                }
            }
            set {
                lock (syncMutex) {
                    // String != compares contents, so assigning an equal string from another
                    // source counts as no change.
                    if (contentURL != value) {
                        contentURL = value;
                        if (CollectDeltas) {
                            // The delta holder is made on the first recorded change, not in the
                            // constructor.
                            if (deltaEntity == null)
                                InitializeDelta();
                            deltaEntity.ContentURL = value;
                        }
                        // OnPropertyChanged is called while syncMutex is still held, so handlers
                        // run inside the lock.
                        OnPropertyChanged("ContentURL");
                    }
                }
            }        
        }

        public Guid? TestId {
            get {
                lock (syncMutex) {
                    return testId;
                }
            }
            set {
                lock (syncMutex) {
                    // Lifted nullable comparison: null against null is equal, and null against a
                    // value is a change.
                    if (testId != value) {
                        testId = value;
                        if (CollectDeltas) {
                            if (deltaEntity == null)
                                InitializeDelta();
                            deltaEntity.TestId = value;
                        }
                        OnPropertyChanged("TestId");
                    }
                }
            }
        }

        public bool? AllowQuestionNavigation {
            get {
                lock (syncMutex) {
                    return allowQuestionNavigation;
                }
            }
            set {
                lock (syncMutex) {
                    if (allowQuestionNavigation != value) {
                        allowQuestionNavigation = value;
                        if (CollectDeltas) {
                            if (deltaEntity == null)
                                InitializeDelta();
                            deltaEntity.AllowQuestionNavigation = value;
                        }
                        OnPropertyChanged("AllowQuestionNavigation");
                    }
                }
            }
        }

        public SelfPacedTestType? TestType {
            get {
                lock (syncMutex) {
                    return testType;
                }
            }
            set {
                lock (syncMutex) {
                    if (testType != value) {
                        testType = value;
                        if (CollectDeltas) {
                            if (deltaEntity == null)
                                InitializeDelta();
                            deltaEntity.TestType = value;
                        }
                        OnPropertyChanged("TestType");
                    }
                }
            }
        }

        public bool? SendScoresAtTestEnd {
            get {
                lock (syncMutex) {
                    return sendScoresAtTestEnd;
                }
            }
            set {
                lock (syncMutex) {
                    if (sendScoresAtTestEnd != value) {
                        sendScoresAtTestEnd = value;
                        if (CollectDeltas) {
                            if (deltaEntity == null)
                                InitializeDelta();
                            deltaEntity.SendScoresAtTestEnd = value;
                        }
                        OnPropertyChanged("SendScoresAtTestEnd");
                    }
                }
            }
        }

        public string JoinCode {
            get {
                lock (syncMutex) {
                    return joinCode;
                }
            }
            set {
                lock (syncMutex) {
                    if (joinCode != value) {
                        joinCode = value;
                        if (CollectDeltas) {
                            if (deltaEntity == null)
                                InitializeDelta();
                            deltaEntity.JoinCode = value;
                        }
                        OnPropertyChanged("JoinCode");
                    }
                }
            }
        }

        public List<QuestionEntity> Questions {
            get {
                lock (syncMutex) {
                    return this.questions;
                }
            }
            set {
                lock (syncMutex) {
                    // Compares list references only, so adding to or removing from the current
                    // list through the getter records no delta and raises no event.
                    if (this.questions!=value) {
                        this.questions = value;
                        if (CollectDeltas) {
                            if (deltaEntity == null)
                                InitializeDelta();
                            // The delta holds the same list object as this entity, not a copy;
                            // GetDeltaEntity copies its questions before handing them out.
                            deltaEntity.Questions = value;
                        }
                        OnPropertyChanged("Questions");
                    }
                }
            }
        }

        public int? TestNumber {
            get {
                lock (syncMutex) {
                    return testNumber;
                }
            }
            set {
                lock (syncMutex) {
                    if (testNumber != value) {
                        testNumber = value;
                        if (CollectDeltas) {
                            if (deltaEntity == null)
                                InitializeDelta();
                            deltaEntity.TestNumber = value;
                        }
                        OnPropertyChanged("TestNumber");
                    }
                }
            }
        }

         

        public bool? TestStarted {
            get {
                lock (syncMutex) {
                    return testStarted;
                }
            }
            set {
                lock (syncMutex) {
                    if (testStarted != value) {
                        testStarted = value;
                        if (CollectDeltas) {
                            if (deltaEntity == null)
                                InitializeDelta();
                            deltaEntity.TestStarted = value;
                        }
                        OnPropertyChanged("TestStarted");
                    }
                }
            }
        }

        
        public string TestDescription {
            get {
                lock (syncMutex) {
                    return testDescription;
                }
            }
            set {
                lock (syncMutex) {
                    if (testDescription != value) {
                        testDescription = value;
                        if (CollectDeltas) {
                            if (deltaEntity == null)
                                InitializeDelta();
                            deltaEntity.TestDescription = value;
                        }
                        OnPropertyChanged("TestDescription");
                    }
                }
            }
        }

        /// <summary>
        /// Copy also copies this value, so it travels in deltas like the other properties.
        /// </summary>
        public string TestScore {
            get {
                lock (syncMutex) {
                    return testScore;
                }
            }
            set {
                lock (syncMutex) {
                    if (testScore != value) {
                        testScore = value;
                        if (CollectDeltas) {
                            if (deltaEntity == null)
                                InitializeDelta();
                            deltaEntity.TestScore = value;
                        }
                        OnPropertyChanged("TestScore");
                    }
                }
            }
        }

        #endregion

        #region Delta Methods

        /// <summary>
        /// The holder carries this entity's InstanceId.
        /// </summary>
        void InitializeDelta() {
            deltaEntity = new TestEntity(InstanceId);
        }

        /// <summary>
        /// Throws ArgumentException on null. Values are assigned through the copy's setters, so
        /// each non-null value calls OnPropertyChanged on the copy.
        /// </summary>
        public static TestEntity Copy(TestEntity test) {
            if (test == null)
                throw new ArgumentException("Copy parameter must not be null.");

            // Locking the source keeps its fields consistent while they are read; Monitor locks
            // are re-entrant, so the getters' own locks on the same mutex do not block.
            lock (test.syncMutex) {
                TestEntity copy = new TestEntity(test.InstanceId);
                copy.ContentURL = test.ContentURL;
                copy.TestId = test.TestId;
                copy.TestType = test.TestType;
                copy.SendScoresAtTestEnd = test.SendScoresAtTestEnd;
                copy.JoinCode = test.JoinCode;
                copy.TestNumber = test.TestNumber;
                copy.TestStarted = test.TestStarted;
                copy.AllowQuestionNavigation = test.AllowQuestionNavigation;
                copy.TestDescription = test.TestDescription;
                copy.TestScore = test.TestScore;
                // An empty or null source list leaves the copy's Questions null. Otherwise the
                // list is created on the first loop pass with capacity equal to the source count,
                // so 3 questions give a list of capacity 3 holding 3 new copies.
                if (test.Questions != null && test.Questions.Count > 0) {
                    foreach (QuestionEntity question in test.Questions) {
                        if (copy.Questions == null)
                            copy.Questions = new List<QuestionEntity>(test.Questions.Count);
                        // Each question is copied by QuestionEntity.Copy rather than shared, and
                        // change recording is switched on for each copy.
                        QuestionEntity que = QuestionEntity.Copy(question);
                        que.CollectDeltas = true;
                        copy.Questions.Add(que);
                    }
                }
                return copy;
            }
        }


        /// <summary>
        /// Returns a copy of the changes gathered so far and then clears them, so every change is
        /// handed out only once. When nothing has changed, it returns a copy with every field null.
        /// This path runs under syncMutex, so a setter running at the same moment records its
        /// change either in this copy or on the next delta.
        /// </summary>
        public override MobileEntityBase GetDeltaEntity() {
            lock (syncMutex) {
                if (deltaEntity == null)
                    InitializeDelta();
                // Copy also locks deltaEntity's own syncMutex, inside the lock already held on
                // this entity.
                TestEntity copy = Copy(deltaEntity);
                // Copy turns an empty list into null, so an emptied question list is kept here.
                if (deltaEntity.Questions != null && copy.Questions == null)
                    copy.Questions = new List<QuestionEntity>();
                // For example, after TestId and TestStarted are set, the returned copy has those
                // two values and all else null; an immediate second call returns a copy with every
                // field null.
                deltaEntity = null;
                return copy;
            }
        }

        #endregion

        #region IMobileEntityBase implementation

        /// <summary>
        /// Always reports TestEntityType for this class.
        /// </summary>
        public override MobileEntityType GetEntityType() {
            return MobileEntityType.TestEntityType;
        }

        #endregion
    }
}
