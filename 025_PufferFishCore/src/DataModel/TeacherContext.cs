/*
 * Holds a teacher's application state and a list of student entities as plain mutable properties,
 * with no validation or change notification.
 */
using PufferFish.Core.DataModel.Entities;
using System.Collections.Generic;

namespace PufferFish.Core.DataModel
{
    public enum TeacherApplicationState
    {
        /// <summary>
        /// Implicitly 0, so a new TeacherContext starts in Wait.
        /// </summary>
        Wait,
        // Used by the Desktop code; no member above means the same.
        Connected = 1
    }

    internal class TeacherContext
    {
        TeacherApplicationState applicationState;
        List<StudentEntity> students = new List<StudentEntity>();

        public TeacherContext()
        {
        }

        public TeacherApplicationState ApplicationState
        {
            get
            {
                return this.applicationState;
            }
            set
            {
                this.applicationState = value;
            }
        }

        public List<StudentEntity> Students
        {
            get
            {
                return this.students;
            }
            // Stores the caller's list reference as is; null is accepted.
            set
            {
                this.students = value;
            }
        }
    }
}
