/*
 * Holds a teacher's first and last name, email and teacher id, each stored through SetProperty. It
 * builds two display strings from the names. It plugs a singleton Rules validator into the base
 * class, and that validator supplies an empty set of per-property rules.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Repositories;
using System.Security.Cryptography;
using System.Xml.Serialization;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Domain.Entities
{    /// <summary>
    /// Represents an entity containing Teacher information.
    /// </summary>
    public class Teacher : CornerstoneEntity, IEntity, ITeacher
    {
        private string firstName;
        private string lastName;
        private string email;
        private string teacherId;

        #region constructors
        public Teacher()
        {
        }
        protected override IEntityValidator GetEntityValidator()
        {
            return Rules.Instance;
        }
        #endregion

        #region properties
        /// <summary>
        /// Joins the names with a single space. Because C# concatenation treats null as empty, a
        /// missing first name gives a leading space, for example " Smith".
        /// </summary>
        public virtual string FullName
        {
            get { return firstName + " " + lastName; }
        }
        
        public virtual string FirstName
        {
            get { return firstName; }
            set { SetProperty("FirstName", ref firstName, value); }
        }
        
        public virtual string LastName
        {
            get { return lastName; }
            set { SetProperty("LastName", ref lastName, value); }
        }
        
        public virtual string Email 
        {
            get { return email; }
            set { SetProperty("Email", ref email, value); }
        }
        
        public virtual string TeacherId
        {
            get { return teacherId; }
            set { SetProperty("TeacherId", ref teacherId, value); }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Orders the name as "Last, First", for example "Smith, Jane". Unlike FullName, this goes
        /// through the properties rather than the fields.
        /// </summary>
        public override string ToString()
        {
            return LastName + ", " + FirstName;
        }
        #endregion

        #region rules
        protected class Rules : EntityValidator
        {
            private Rules()
            {
            }

            private static readonly Teacher.Rules instance = new Teacher.Rules();

            public static Teacher.Rules Instance
            {
                get { return instance; }
            }

            /// <summary>
            /// Returns a new, empty dictionary, so no property of a Teacher has validation rules
            /// attached.
            /// </summary>
            public override Dictionary<string, IValidationRuleSet> GetPropertyRules()
            {
                Dictionary<string, IValidationRuleSet> rules = new Dictionary<string, IValidationRuleSet>();

                return rules;
            }

        }
        #endregion

    }
}
