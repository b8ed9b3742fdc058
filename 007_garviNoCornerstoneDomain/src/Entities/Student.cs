using System;
using System.Collections.Generic;

using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// A student within a classroom.
    /// </summary>
    public class Student : Entity, IStudent
    {
        #region ctors and initialization
        public Student(): base()
        {

        }
        public override void InitializeNewInstance()
        {
            // Perform any initializations required for a new instance, use eg. 
            // in the abstract repository methods because we don't know if the
            // object is new until the database is hit.
            base.InitializeNewInstance();

            this.Active = true;
            // New students get a generated ID right away, so the StudentId required rule passes
            // even before anyone enters one.
            this.StudentId = GenerateStudentId();
            // Optional name parts start as empty strings rather than null, so code that joins them
            // gets blanks.
            this.MiddleName = String.Empty;
            this.GradeLevel = String.Empty;
            this.SecondLastName = String.Empty;
        }
        #endregion

        #region validation
        protected override IEntityValidator GetEntityValidator()
        {
            return Rules.Instance;
        }
        #endregion

        #region clone
        /// <summary>
        /// Makes a full copy of the student.
        /// </summary>
        /// <param name="s">The student to be duplicated.</param>
        /// <returns>The duplicate student.</returns>
        static public Student Copy(Student s)
        {
            // The copy is shallow, so it shares Id and every reference-type field with the source.
            // Saving both copies would trip the StudentId uniqueness check only if their Ids
            // differ.
            return (Student)(s.MemberwiseClone());
        }
        #endregion

        #region properties

        private string studentId;
        private string gradeLevel;
        private bool active;
        private string firstName;
        private string middleName;
        private string lastName;
        private string secondLastName;
        private string partnerId;

        #endregion

        #region IStudent implementation

        private string studentIconUri;

        #region properties
        virtual public string FirstName
        {
            get { return firstName; }
            set
            {
                this.SetProperty("FirstName", ref firstName, value);
                // FullName is built from FirstName and LastName, so a change to either raises a
                // FullName notification too.
                this.HandlePropertyChanged("FullName"); // composed, so relay the notification
            }
        }
        virtual public string MiddleName
        {
            get { return middleName; }
            set { this.SetProperty("MiddleName", ref middleName, value); }
        }
        virtual public string LastName
        {
            get { return lastName; }
            set
            {
                this.SetProperty("LastName", ref lastName, value);
                HandlePropertyChanged("FullName"); // composed, so relay the notification
            }
        }
        virtual public string SecondLastName
        {
            get { return secondLastName; }
            set { this.SetProperty("SecondLastName", ref secondLastName, value); }
        }
               
        virtual public string StudentIconUri
        {
            get { return studentIconUri; }
            set { this.SetProperty("StudentIconUri", ref studentIconUri, value); }
        }
        virtual public ICollection<Demographic> Demographics { get; set; }
        virtual public ICollection<CustomDemographic> CustomDemographics { get; set; }
        /// <summary>
        /// Set on students handed out by a bulk load, which are not meant to be edited.
        /// </summary>
        virtual public bool IsReadOnly { get; set; }
        virtual public string StudentId
        {
            get { return studentId; }
            set
            {
                this.SetProperty("StudentId", ref studentId, value);
            }
        }
       
        virtual public string SortableStudentId
        {
            // The ID is returned in a sortable form so that lists can order students by it
            // consistently.
            get { return garviNo.Cornerstone.Utility.StringUtility.ConvertStringToSortableValue(this.StudentId); }
        }
       
        virtual public string PartnerId 
        { 
            get { return partnerId; }
            set { this.SetProperty("PartnerId", ref partnerId, value); }
        }
        
        virtual public string GradeLevel 
        { 
            get { return gradeLevel; }
            set { this.SetProperty("GradeLevel", ref gradeLevel, value); }
        }
        virtual public bool Active 
        { 
            get { return active; }
            set { this.SetProperty("Active", ref active, value); }
        }
        virtual public string FullName
        {
            get
            {
                string result = string.Empty;
                // Blank or null name parts are skipped. If neither FirstName nor LastName has
                // text, the result is "Unnamed student".
                if (this.FirstName != null
                    && this.FirstName.Trim().Length > 0)
                {
                    result = this.FirstName + " ";
                }
                if (this.LastName != null
                    && this.LastName.Trim().Length > 0)
                {
                    result = result + this.LastName;
                }
                result = result.Trim();
                if (result.Length == 0)
                {
                    result = "Unnamed student";
                }
                return result;
            }
        }
        #endregion
        #endregion
        
        /// <summary>
        /// Generates a random student ID. Virtual so that this behaviour can
        /// be replaced in the application if needed.
        /// </summary>
        /// <returns>The new random student id</returns>
        protected virtual string GenerateStudentId()
        {
            // The ID is the first 8 hex characters of a new GUID, for example "3f2a9c1e".
            // Collisions are unlikely but possible, and the uniqueness rule catches them on the
            // server.
            return Guid.NewGuid().ToString().Substring(0,8);
        }



        public override string ToString()
        {
            string studentName = string.Empty;

            // Without a last name the student shows as "Empty Student", whatever the first name
            // is. A null FirstName gives a leading space.
            if (!string.IsNullOrEmpty(this.LastName))
            {               
                studentName = this.FirstName + " " + this.LastName;
                if (!string.IsNullOrEmpty(this.SecondLastName))
                {
                    studentName = studentName + " " + this.SecondLastName;
                }
            }
            else
            {
                studentName = "Empty Student";
            }
            

            return studentName;
        }


        /// <summary>
        /// The rule set for validation.
        /// </summary>
        protected class Rules : EntityValidator
        {
            private Rules() { }
            static readonly Rules instance = new Rules();
            public static new Rules Instance { get { return instance; } }

            /// <summary>
            /// Identify the validation rules for each property here.
            /// </summary>
            /// <returns></returns>
            public override Dictionary<string, IValidationRuleSet> GetPropertyRules()
            {
                // Call CreateValidationRuleSet<Student> to test each rule in 
                // a rule set. ***Even if a rule set contains only a single rule, you should
                // call CreateValidationRuleSet so that tests will test rule behavior within
                // a rule set.
                return new Dictionary<string, IValidationRuleSet>()
                    {
                        {
                            "StudentId",
                            CreateValidationRuleSet<IStudent>
                            (
                                GetStringRequiredRule<IStudent>("StudentId", DomainStrings.StudentEntityValidationRuleStudentIdRequired),
                                StudentIdUniqueRule
                            )
                        },
                        {
                            "FirstName",
                            CreateValidationRuleSet<IStudent>
                            (
                                GetStringRequiredRule<IStudent>("FirstName", DomainStrings.StudentEntityValidationRuleFirstNameRequired)
                            )
                        },
                        {
                            "LastName",
                            CreateValidationRuleSet<IStudent>
                            (
                                GetStringRequiredRule<IStudent>("LastName", DomainStrings.StudentEntityValidationRuleLastNameRequired)
                            )
                        },
                    };
            }


            public static IValidationRule<IStudent> StudentIdUniqueRule
            {
                get
                {
                    return new ValidationRule<IStudent>("StudentIdUniqueRule",
                                                        DomainStrings.StudentEntityValidationRuleStudentIdUnique,
                                                        delegate (IStudent student)
                        {
                            var result = true;

							// Don't run this rule in client mode -- since student ids are generated
							// on the client that could be running offline, this check would generate false positives
							// before any changes have been synced.
							if (!ApplicationContainer.Instance.IsClient)
							{
								foreach (IStudent si in ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>().GetByProperty("StudentId", student.StudentId))
								{
									// A matching StudentId on the same record is ignored. Any
									// other record with that StudentId fails the check, and Headless
									// entry mode throws instead.
									if (si.Id != student.Id)
									{
										if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
										{
											throw new ValidationException(DomainStrings.StudentEntityValidationRuleStudentIdUnique);
										}
										result = false;
									}
								}
							}

                            return result;
                        });
                }
            }
        }
    }
}
