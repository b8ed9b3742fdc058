/*
 * Describes how the columns of an imported student file map to fields. Each position property
 * holds a column index, with -1 meaning unmapped, alongside a header-line count and a mapping
 * name. HasRequiredFields reports whether the student ID, first-name and last-name columns are
 * set, and Reset returns the column positions to -1. The nested Rules singleton checks that the
 * mapping name is present and, on the server side, that no other stored map uses it.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Domain.Entities {
    public class StudentImportMap : Entity, IStudentImportMap {
        private string mappingName;
        /// <summary>
        /// Column indexes use -1 as the unmapped value, which is what HasRequiredFields tests and
        /// Reset restores.
        /// </summary>
        private int studentIdPosition;
        private int firstNamePosition;
        private int middleNamePosition;
        private int lastNamePosition;
        private int secondLastNamePosition;
        private int gradePosition;
        /// <summary>
        /// Starts at -1 like the positions, through InitializeNewInstance.
        /// </summary>
        private int numHeaderLines;

        public StudentImportMap() { }

        public override void InitializeNewInstance() {
            base.InitializeNewInstance();
            // Only this method puts the -1 value in place; the CLR default 0 counts as a mapped
            // column for HasRequiredFields.
            studentIdPosition = -1;
            firstNamePosition = -1;
            middleNamePosition = -1;
            lastNamePosition = -1;
            secondLastNamePosition = -1;
            gradePosition = -1;
            numHeaderLines = -1;
            // Starts empty rather than null.
            mappingName = string.Empty;
        }

        #region Properties

        public virtual string MappingName {
            get { return mappingName; }
            set { SetProperty("MappingName", ref mappingName, value); }
        }

        public virtual int StudentIdPosition {
            get { return studentIdPosition; }
            set { SetProperty("StudentIdPosition", ref studentIdPosition, value); }
        }

        public virtual int FirstNamePosition {
            get { return firstNamePosition; }
            set { SetProperty("FirstNamePosition", ref firstNamePosition, value); }
        }

        public virtual int MiddleNamePosition {
            get { return middleNamePosition; }
            set { SetProperty("MiddleNamePosition", ref middleNamePosition, value); }
        }

        public virtual int LastNamePosition {
            get { return lastNamePosition; }
            set { SetProperty("LastNamePosition", ref lastNamePosition, value); }
        }

        public virtual int SecondLastNamePosition {
            get { return secondLastNamePosition; }
            set { SetProperty("SecondLastNamePosition", ref secondLastNamePosition, value); }
        }

        public virtual int GradePosition {
            get { return gradePosition; }
            set { SetProperty("GradePosition", ref gradePosition, value); }
        }

        public virtual int NumHeaderLines {
            get { return numHeaderLines; }
            set { SetProperty("NumHeaderLines", ref numHeaderLines, value); }
        }

        #endregion

        /// <summary>
        /// This method will determine if the current mapping has all Required Fields set for StudentId, FirstName, LastName
        /// </summary>
        /// <returns></returns>
        public virtual bool HasRequiredFields() {
            // Only three columns are required, so MiddleName, SecondLastName and Grade may stay
            // -1. For example, StudentId 0, FirstName 1 and LastName 2 give true, and LastName -1
            // gives false. Any value other than -1 counts as set, including other negatives.
            if(StudentIdPosition != -1 && FirstNamePosition != -1 && LastNamePosition != -1) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// This method will reset all the column positions to default (-1).
        /// </summary>
        public virtual void Reset() {
            // Goes through the property setters so each change passes through SetProperty;
            // NumHeaderLines and MappingName keep their values.
            StudentIdPosition = -1;
            FirstNamePosition = -1;
            MiddleNamePosition = -1;
            LastNamePosition = -1;
            SecondLastNamePosition = -1;
            GradePosition = -1;
        }

        protected override IEntityValidator GetEntityValidator() {
            // Returns the shared Rules singleton, so every map uses the same rule table.
            return Rules.Instance;
        }

        protected class Rules : EntityValidator {
            /// <summary>
            /// The private constructor plus the static readonly instance mean only one Rules object
            /// exists.
            /// </summary>
            private Rules() { }

            private static readonly Rules instance = new Rules();
            public static Rules Instance {
                get { return instance; }
            }

            /// <summary>
            /// The one entry is keyed "StudentId" and holds two rules, both about MappingName: a
            /// required-string rule from GetStringRequiredRule and the uniqueness rule. Each call
            /// builds a fresh dictionary.
            /// </summary>
            public override Dictionary<string, IValidationRuleSet> GetPropertyRules() {
                return new Dictionary<string, IValidationRuleSet> {
                    {"StudentId", CreateValidationRuleSet(new[] {
                                        GetStringRequiredRule<IStudentImportMap>("MappingName", DomainStrings.StudentImportMapEntityValidationRuleMappingNameRequired),
                                        MappingNameUniqueRule})}
                };
            }

            public static IValidationRule<IStudentImportMap> MappingNameUniqueRule {
                get {
                    return new ValidationRule<IStudentImportMap>(
                        "MappingNameUniqueRule", DomainStrings.StudentImportMapEntityValidationRuleMappingNameUnique,
                        delegate(IStudentImportMap studentImportMap) {
                            bool valid = true;
                            // On the client, the repository is not queried and the rule passes.
                            if (!ApplicationContainer.Instance.IsClient) {
                                // Fetches every stored map with an equal MappingName and ignores
                                // the one with this map's Id, so saving an existing map under its
                                // unchanged name passes. For example, a new map named "Fall" fails
                                // when a stored "Fall" has a different Id.
                                foreach (IStudentImportMap importMap in ApplicationContainer.Instance.ResolveConcrete<IStudentImportMapRepository>().GetByProperty("MappingName", studentImportMap.MappingName)) {
                                    // In UserInterface mode the first duplicate found throws. Outside UserInterface
                                    // mode the loop keeps going and the result is false.
                                    if (importMap.Id != studentImportMap.Id) {
                                        if (Entity.CurrentDataEntryMode == DataEntryMode.UserInterface) {
                                            throw new ValidationException(DomainStrings.StudentImportMapEntityValidationRuleMappingNameUnique);
                                        } else {
                                            valid = false;
                                        }
                                    }
                                }
                            }
                            // True when no other map shares the name, or when running on the
                            // client.
                            return valid;
                        });
                }
            }

        }
    }
}
