/*
 * Hands out one in-memory object per Guid for student, teacher, classroom, question, answer, test
 * and constructed response session entities, plus one StudentContext per student. Each getter
 * returns the cached object on a hit; on a miss it creates one with only its id set, stores it and
 * returns it, so later calls with the same id get the same instance. All entity kinds share one
 * dictionary keyed by id, and student contexts live in a second one. ResetData empties both
 * dictionaries, and the two Remove methods drop single entries.
 */
using System;
using System.Collections.Generic;
using PufferFish.Domain;
using PufferFish.Core.DataModel;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain;
using PufferFish.Core.DataModel.Entities;

namespace garviNo.Desktop.StudentApplication
{
    class MobileDataFactory : IMobileDataFactory
    {
        /// <summary>
        /// The caches are static and shared by all instances, but each constructor call replaces
        /// both with new empty dictionaries, discarding anything cached before.
        /// </summary>
        private static Dictionary<Guid, MobileEntityBase> mobileEntityCache = null;
        private static Dictionary<Guid, StudentContext> mobileStudentContextCache = null;

        public MobileDataFactory()
        {
            mobileEntityCache = new Dictionary<Guid, MobileEntityBase>();
            mobileStudentContextCache = new Dictionary<Guid, StudentContext>();
        }

        public void ResetData()
        {
            mobileEntityCache.Clear();
            mobileStudentContextCache.Clear();
        }

        public StudentContext GetStudentContext(Guid studentId)
        {
            StudentContext studentContext;
            // On a miss, the new context's StudentDataEntity comes from GetStudentEntity, so the
            // context and a direct GetStudentEntity call for the same id share one entity object.
            if (mobileStudentContextCache.ContainsKey(studentId))
            {
                mobileStudentContextCache.TryGetValue(studentId, out studentContext);
            }
            else
            {
                studentContext = new StudentContext();
                studentContext.StudentDataEntity = GetStudentEntity(studentId);

                mobileStudentContextCache.Add(studentId, studentContext);
            }
            return studentContext;
        }

        public StudentEntity GetStudentEntity(Guid studentId)
        {
            MobileEntityBase mobileEntity;

            // Entities of every kind share this cache, so an id already stored as another kind
            // makes the cast on return throw InvalidCastException; for example, a Guid first used
            // for a TeacherEntity cannot then be fetched as a StudentEntity.
            if (mobileEntityCache.ContainsKey(studentId))
            {
                mobileEntityCache.TryGetValue(studentId, out mobileEntity);
            }
            else
            {
                // The new entity carries only its id; nothing else is filled in here.
                mobileEntity = new StudentEntity();
                ((StudentEntity)mobileEntity).StudentDatabaseID = studentId;

                mobileEntityCache.Add(studentId, mobileEntity);
            }

            return (StudentEntity)mobileEntity;
        }

        public TeacherEntity GetTeacherEntity(Guid teacherId)
        {
            MobileEntityBase mobileEntity;

            if (mobileEntityCache.ContainsKey(teacherId))
            {
                mobileEntityCache.TryGetValue(teacherId, out mobileEntity);
            }
            else
            {
                mobileEntity = new TeacherEntity();
                ((TeacherEntity)mobileEntity).TeacherId = teacherId;

                mobileEntityCache.Add(teacherId, mobileEntity);
            }

            return (TeacherEntity)mobileEntity;
        }

        public ClassroomEntity GetClassroomEntity(Guid classroomId)
        {
            MobileEntityBase mobileEntity;

            if (mobileEntityCache.ContainsKey(classroomId))
            {
                mobileEntityCache.TryGetValue(classroomId, out mobileEntity);
            }
            else
            {
                mobileEntity = new ClassroomEntity();
                ((ClassroomEntity)mobileEntity).ClassIdGuid = classroomId;

                mobileEntityCache.Add(classroomId, mobileEntity);
            }

            return (ClassroomEntity)mobileEntity;
        }

        public QuestionEntity GetQuestionEntity(Guid questionId)
        {
            MobileEntityBase mobileEntity;

            if (mobileEntityCache.ContainsKey(questionId))
            {
                mobileEntityCache.TryGetValue(questionId, out mobileEntity);
            }
            else
            {
                mobileEntity = new QuestionEntity();
                ((QuestionEntity)mobileEntity).QuestionID = questionId;

                mobileEntityCache.Add(questionId, mobileEntity);
            }

            return (QuestionEntity)mobileEntity;
        }

        public AnswerEntity GetAnswerEntity(Guid answerId)
        {
            MobileEntityBase mobileEntity;

            if (mobileEntityCache.ContainsKey(answerId))
            {
                mobileEntityCache.TryGetValue(answerId, out mobileEntity);
            }
            else
            {
                mobileEntity = new AnswerEntity();
                ((AnswerEntity)mobileEntity).AnswerID = answerId;

                mobileEntityCache.Add(answerId, mobileEntity);
            }
            return (AnswerEntity)mobileEntity;
        }

        public TestEntity GetTestEntity(Guid testId)
        {
            MobileEntityBase mobileEntity;

            if (mobileEntityCache.ContainsKey(testId))
            {
                mobileEntityCache.TryGetValue(testId, out mobileEntity);
            }
            else
            {
                mobileEntity = new TestEntity();
                ((TestEntity)mobileEntity).TestId = testId;

                mobileEntityCache.Add(testId, mobileEntity);
            }
            return (TestEntity)mobileEntity;
        }

        public ConstructedResponseSessionEntity GetConstructedResponseSessionEntity(Guid crSessionID)
        {
            MobileEntityBase mobileEntity;

            if (mobileEntityCache.ContainsKey(crSessionID))
            {
                mobileEntityCache.TryGetValue(crSessionID, out mobileEntity);
            }
            else
            {
                mobileEntity = new ConstructedResponseSessionEntity();
                ((ConstructedResponseSessionEntity)mobileEntity).ConstructedResponseSessionID = crSessionID;

                mobileEntityCache.Add(crSessionID, mobileEntity);
            }

            return (ConstructedResponseSessionEntity)mobileEntity;
        }

        /// <summary>
        /// Drops only the entity: a cached StudentContext for the same id keeps its reference to
        /// the removed object, while the next GetStudentEntity creates a new one.
        /// </summary>
        public void RemoveEntity(Guid id)
        {
           mobileEntityCache.Remove(id);
        }

        /// <summary>
        /// Drops only the context; the next GetStudentContext for that id builds a new one around
        /// whatever entity is still cached for it.
        /// </summary>
        public void RemoveStudentContext(Guid studentID)
        {
            mobileStudentContextCache.Remove(studentID);
        }
    }

    /// <summary>
    /// Per-student state held in the factory's context cache; apart from StickerId, every property
    /// starts at its default until callers set it.
    /// </summary>
    public class StudentContext
    {
        public StudentContext()
        {
            // StickerId stays -1 until a caller assigns one.
            StickerId = -1;
        }

        public int StickerId { get; set; }

        /// <summary>
        /// This property contains the (self-paced) test that the device is currently working on
        /// </summary>
        public TestEntity CurrentSelfPacedTest { get; set; }

        /// <summary>
        /// This property contains the (verbal) test that the device is currently working on
        /// </summary>
        public TestEntity CurrentVerbalTest { get; set; }

        /// <summary>
        /// Holds information about the student such as name, status sticker, etc.
        /// </summary>
        public PufferFish.Core.DataModel.Entities.StudentEntity StudentDataEntity { get; set; }

        public IMobileStudentDataModelClient StudentClient { get; set; }

        /// <summary>
        /// Information about which student, classroom, teacher, school this teaching session is about.
        /// </summary>
        public ITeachingSessionStudent Student { get; set; }

        public bool IsIdentityConfirmed { get; set; }

        public ActiveConstructedResponseSession CurrentConstructedResponseSession { get; set; }
    }
}
