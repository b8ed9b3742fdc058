using System;
using garviNo.Cornerstone.DomainLibrary;

namespace FlowDomain
{ 
//Model for custom elements on Homework > Upload Dialog > Advanced panel
    public class FlowHomework : Entity
    {

        /// <summary>
        /// Details for a homework upload; each instance gets a new Guid.
        /// </summary>
        public FlowHomework()            
        {
                    this.Id = Guid.NewGuid();
        }


        /// <summary>
        /// ClassName, the class name.
        /// </summary>
        public String ClassName
        {
            get;
            set;
        }

        /// <summary>
        /// Description, description of assignment.
        /// </summary>
        public String Description
        {
            get;
            set;
        }

        /// <summary>
        /// Assignment ID
        /// </summary>
        public String HomeWorkId
        {
            // HomeWorkId and HomeWorkIdPrefix are separate values.
            get;
            set;
        }
        
        /// <summary>
        /// Assignment ID Prefix
        /// </summary>
        public String HomeWorkIdPrefix
        {
            get;
            set;
        }

        /// <summary>
        /// InstructorEmail, the instructor e-mail.
        /// </summary>
        public String InstructorEmail
        {
            get;
            set;
        }

        /// <summary>
        /// InstructorName, the instructor name.
        /// </summary>
        public String InstructorName
        {
            get;
            set;
        }

        /// <summary>
        /// InstructorPassword, the instructor password.
        /// </summary>
        public String InstructorPassword
        {
            // The password is held as plain text in memory.
            get;
            set;
        }

        /// <summary>
        /// Date limit to submit answers.
        /// </summary>
        public DateTime DateLimit
        {
            // DateLimit defaults to DateTime.MinValue when not set.
            get;
            set;
        }

        /// <summary>
        /// Session the homework belongs to.
        /// </summary>
        public FlowSession Session
        {
            get;
            set;
        }
    }
}
