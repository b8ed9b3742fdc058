using PufferFish.Domain;
using PufferFish.Core.DataModel.Entities;
using System;

namespace garviNo.Desktop.StudentApplication
{
    /// <summary>
    /// Shared between desktop and mobile projects
    /// Access to the RAM entities for translation layer
    /// </summary>
    internal interface IMobileDataFactory
    {
        /// <summary>
        /// All lookups are keyed by Guid against entities held in memory.
        /// </summary>
        StudentEntity GetStudentEntity(Guid studentId);        
        TeacherEntity GetTeacherEntity(Guid teacherId);
        ClassroomEntity GetClassroomEntity(Guid classroomId);
        QuestionEntity GetQuestionEntity(Guid questionId);
        AnswerEntity GetAnswerEntity(Guid answerId);
        TestEntity GetTestEntity(Guid testId);

        StudentContext GetStudentContext(Guid studentId);

	    void RemoveEntity(Guid id);
        void RemoveStudentContext( Guid studentID );

        /// <summary>
        /// Clears the in-memory entities that the lookups above return.
        /// </summary>
        void ResetData();
    }
}
