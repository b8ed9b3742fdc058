/*
 * Holds one product registration: the registrant's contact and institution details, two opt-in
 * flags, a submitted flag, and a set of strings describing the machine. Every property is stored
 * through the base class's SetProperty. New instances start with both opt-in flags switched on.
 * Saving is checked by one shared Rules validator, which the entity hands to its base class
 * through GetEntityValidator. The save rules always require first name, last name, a valid email,
 * country, institution and the first address line, and they require title, city, state and postal
 * code only when the country is the United States.
 */
using System;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{    /// <summary>
     /// ProductRegistration
     /// </summary>
    public class ProductRegistration : Entity, IEntity, IProductRegistration
    {
        #region properties
        /// <summary>
        /// Registrant and institution data. Of these, Title, FirstName, LastName, Email, Country,
        /// Institution, Address1, City, State and PostalCode are checked by the save rules below.
        /// MiddleName, SecondLastName, DvdSerialNumber, Phone, Address2 and the three NCES ids are
        /// stored but never validated here.
        /// </summary>
        string title;
        string firstName;
        string middleName;
        string lastName;
        string secondLastName;
        string email;
        string dvdSerialNumber;
        string phone;
        string country;
        string institution;
        string address1;
        string address2;
        string city;
        string state;
        string postalCode;
        string ncesDistrictId;
        string ncesSchoolId;
        string ncesStateId;
        /// <summary>
        /// The two opt-in flags are set to true by InitializeNewInstance, so a new registration
        /// starts opted in until the user clears them.
        /// </summary>
        bool allowStatisticsCollection;
        bool allowSoftwareUpdatesConnection;
        /// <summary>
        /// Only stored and exposed through IsSubmitted; nothing in this class reads or changes it.
        /// </summary>
        bool isSubmitted;

        /// <summary>
        /// Machine description fields, kept as plain strings with no validation rules attached.
        /// </summary>
        string uniqueSystemId;
        string operatingSystem;
        string systemExperienceRating;
        string cpu;
        string systemMemory;
        string installDirectory;
        string installDrive;
        string networkAdapter1;
        string videoMemory;
        string videoDisplay1;
        string videoDisplay2;
        string compositingManager;
        string libraryVersions;

        public ProductRegistration()
        {
        }

        /// <summary>
        /// Runs when a fresh entity is set up, as opposed to one being loaded, and fills in the
        /// default opt-in values.
        /// </summary>
        public override void InitializeNewInstance()
        {
            // The base setup runs first, so the two defaults below are applied on top of whatever
            // the base class initializes.
            base.InitializeNewInstance();
            // Both flags go through their setters, and therefore through SetProperty, rather than
            // being written to the fields directly.
            AllowSoftwareUpdatesConnection = true;
            AllowStatisticsCollection = true;
        }

        /// <summary>
        /// Every property follows the same pattern: the getter returns the backing field, and the
        /// setter passes the property name, a reference to the field and the new value to
        /// SetProperty. When adding a property, keep the name string identical to the property
        /// name, because the validation rules look up properties by that string.
        /// </summary>
        public virtual string Title
        {
            get { return title; }
            set { SetProperty("Title", ref title, value); }
        }

		public virtual string FirstName 
        {
            get { return firstName; }
            set { SetProperty("FirstName", ref firstName, value); }
        }

        public virtual string MiddleName
        {
            get { return middleName; }
            set { SetProperty("MiddleName", ref middleName, value); }
        }

        public virtual string LastName
        {
            get { return lastName; }
            set { SetProperty("LastName", ref lastName, value); }
        }

        public virtual string SecondLastName
        {
            get { return secondLastName; }
            set { SetProperty("SecondLastName", ref secondLastName, value); }
        }

		public virtual string Email 
        {
            get { return email; }
            set { SetProperty("Email", ref email, value); }
        }

		public virtual string DvdSerialNumber 
        {
            get { return dvdSerialNumber; }
            set { SetProperty("DvdSerialNumber", ref dvdSerialNumber, value); }
        }

		public virtual string Phone 
        {
            get { return phone; }
            set { SetProperty("Phone", ref phone, value); }
        }

		public virtual string Country 
        {
            get { return country; }
            set { SetProperty("Country", ref country, value); }
        }

		public virtual string Institution 
        {
            get { return institution; }
            set { SetProperty("Institution", ref institution, value); }
        }

		public virtual string Address1 
        {
            get { return address1; }
            set { SetProperty("Address1", ref address1, value); }
        }
        
        public virtual string Address2
        {
            get { return address2; }
            set { SetProperty("Address2", ref address2, value); }
        }
        
        public virtual string City
        {
            get { return city; }
            set { SetProperty("City", ref city, value); }
        }
        
        public virtual string State
        {
            get { return state; }
            set { SetProperty("State", ref state, value); }
        }

        public virtual string PostalCode
        {
            get { return postalCode; }
            set { SetProperty("PostalCode", ref postalCode, value); }
        }
        
        public virtual string NCESDistrictId
        {
            get { return ncesDistrictId; }
            set { SetProperty("NCESDistrictId", ref ncesDistrictId, value); }
        }
        
        public virtual string NCESSchoolId
        {
            get { return ncesSchoolId; }
            set { SetProperty("NCESSchoolId", ref ncesSchoolId, value); }
        }
        
        public virtual string NCESStateId
        {
            get { return ncesStateId; }
            set { SetProperty("NCESStateId", ref ncesStateId, value); }
        }
        
        /// <summary>
        /// Starts as true on new instances, because InitializeNewInstance sets it.
        /// </summary>
        public virtual bool AllowStatisticsCollection
        {
            get { return allowStatisticsCollection; }
            set { SetProperty("AllowStatisticsCollection", ref allowStatisticsCollection, value); }
        }
        
        /// <summary>
        /// Starts as true on new instances, because InitializeNewInstance sets it.
        /// </summary>
        public virtual bool AllowSoftwareUpdatesConnection
        {
            get { return allowSoftwareUpdatesConnection; }
            set { SetProperty("AllowSoftwareUpdatesConnection", ref allowSoftwareUpdatesConnection, value); }
        }

        public virtual bool IsSubmitted
        {
            get { return isSubmitted; }
            set { SetProperty("IsSubmitted", ref isSubmitted, value); }
        }

        public virtual string CompositingManager
        {
            get { return compositingManager; }
            set { SetProperty("CompositingManager", ref compositingManager, value); }
        }

        public virtual string LibraryVersions
        {
            get { return libraryVersions; }
            set { SetProperty("LibraryVersions", ref libraryVersions, value); }
        }

        public virtual string UniqueSystemId
        {
            get { return uniqueSystemId; }
            set { SetProperty("UniqueSystemId", ref uniqueSystemId, value); }
        }

        public virtual string OperatingSystem
        {
            get { return operatingSystem; }
            set { SetProperty("OperatingSystem", ref operatingSystem, value); }
        }

        public virtual string SystemExperienceRating
        {
            get { return systemExperienceRating; }
            set { SetProperty("SystemExperienceRating", ref systemExperienceRating, value); }
        }

        public virtual string CPU
        {
            get { return cpu; }
            set { SetProperty("CPU", ref cpu, value); }
        }

        public virtual string SystemMemory
        {
            get { return systemMemory; }
            set { SetProperty("SystemMemory", ref systemMemory, value); }
        }

        public virtual string InstallDirectory
        {
            get { return installDirectory; }
            set { SetProperty("InstallDirectory", ref installDirectory, value); }
        }

        public virtual string InstallDrive
        {
            get { return installDrive; }
            set { SetProperty("InstallDrive", ref installDrive, value); }
        }

        public virtual string NetworkAdapter1
        {
            get { return networkAdapter1; }
            set { SetProperty("NetworkAdapter1", ref networkAdapter1, value); }
        }

        public virtual string VideoMemory
        {
            get { return videoMemory; }
            set { SetProperty("VideoMemory", ref videoMemory, value); }
        }

        public virtual string VideoDisplay1
        {
            get { return videoDisplay1; }
            set { SetProperty("VideoDisplay1", ref videoDisplay1, value); }
        }

        public virtual string VideoDisplay2
        {
            get { return videoDisplay2; }
            set { SetProperty("VideoDisplay2", ref videoDisplay2, value); }
        }

        #endregion

        #region validation
        /// <summary>
        /// The base class asks for this validator. Returning the singleton means every
        /// ProductRegistration shares one Rules object, which holds no per-entity state.
        /// </summary>
        protected override IEntityValidator GetEntityValidator()
        {
            return Rules.Instance;
        }
        #endregion

        #region rules
        /// <summary>
        /// A singleton validator that holds the save rules. Each rule is a ValidationRule pairing a
        /// name, a message from DomainStrings, and a delegate that returns true when the
        /// registration passes.
        /// </summary>
        protected class Rules : EntityValidator
        {
            /// <summary>
            /// The private constructor, together with the static readonly field, keeps the single
            /// instance as the only one.
            /// </summary>
            private Rules()
            {
            }

            private static readonly ProductRegistration.Rules instance = new ProductRegistration.Rules();

            public static ProductRegistration.Rules Instance
            {
                get { return instance; }
            }

            /// <summary>
            /// Builds the rule set used when the entity is saved. The rules are created fresh on
            /// every call, because each static rule property builds a new ValidationRule when it is
            /// read. FirstName, LastName, Country, Institution and Address1 use the generic
            /// required-string rule unconditionally. Title, City, State and PostalCode use the
            /// custom rules below, which apply only to United States entries.
            /// </summary>
            public override IValidationRuleSet GetSaveRules()
            {
                return CreateValidationRuleSet<IProductRegistration>(
                    TitleRequiredRule,
                    GetStringRequiredRule<IProductRegistration>("FirstName", DomainStrings.ProductRegistrationEntityValidationRuleFirstNameRequired),
                    GetStringRequiredRule<IProductRegistration>("LastName", DomainStrings.ProductRegistrationEntityValidationRuleLastNameRequired),
                    ValidEmailRule,
                    GetStringRequiredRule<IProductRegistration>("Country", DomainStrings.ProductRegistrationEntityValidationRuleCountryRequired),
                    GetStringRequiredRule<IProductRegistration>("Institution", DomainStrings.ProductRegistrationEntityValidationRuleInstitutionRequired),
                    GetStringRequiredRule<IProductRegistration>("Address1", DomainStrings.ProductRegistrationEntityValidationRuleAddressLine1Required),
                    CityRequiredRule,
                    StateRequiredRule,
                    PostalCodeRequiredRule);
            }

            /// <summary>
            /// StringRequiredRule: Title
            /// </summary>
            public static IValidationRule<IProductRegistration> TitleRequiredRule
            {
                // Title is required only for the United States. For any other country, or a null
                // country, the rule passes.
                get
                {
                    return new ValidationRule<IProductRegistration>
                        ("TitleRequiredRule",
                            DomainStrings.ProductRegistrationEntityValidationRuleTitleRequired,
                            delegate(IProductRegistration productRegistration)
                            {
                                // Starts as a pass, so a non-US or missing country never fails
                                // this rule.
                                bool result = true;

                                // Country is upper-cased before it is compared, so "United States"
                                // and "united states" both match. "USA" or "United States " with a
                                // trailing space do not match, and the title check is skipped for
                                // them. The null test comes first because ToUpper would throw on
                                // null.
                                if (productRegistration.Country != null &&
                                    productRegistration.Country.ToUpper() == "UNITED STATES")
                                {
                                    // Builds the standard required-string rule for Title on the
                                    // spot and evaluates it against this registration, so the US
                                    // case gets the same emptiness check as the unconditional
                                    // fields.
                                    result = StandardValidationRules<IProductRegistration>.GetStringRequiredRule("Title",
                                                                DomainStrings.
                                                                    ProductRegistrationEntityValidationRuleTitleRequired).
                                                 IsSatisfiedBy(productRegistration);
                                }
                                return result;
                            });
                }
            }

            /// <summary>
            /// Valid email format
            /// </summary>
            public static IValidationRule<IProductRegistration> ValidEmailRule
            {
                // Checks the email format on every save, whatever the country.
                get
                {
                    return new ValidationRule<IProductRegistration>
                        ("ValidEmailRule",
                            DomainStrings.ProductRegistrationEntityValidationRuleInvalidEmail,
                            delegate(IProductRegistration productRegistration)
                            {
                                bool result = true;
                                // CheckEmail reports a bad format by throwing ArgumentException
                                // rather than returning a value, so the result is taken from
                                // whether it throws.
                                try
                                {
                                    validator.CheckEmail("Email", productRegistration.Email);
                                }
                                catch (ArgumentException e)
                                {
                                    // In headless data entry, the exception is re-thrown to the
                                    // caller instead of being turned into a failed rule. In any
                                    // other mode, the rule just reports false.
                                    if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                        throw;
                                    result = false;
                                }
                                return result;
                            });
                }
            }

            /// <summary>
            /// Required City for US
            /// </summary>
            public static IValidationRule<IProductRegistration> CityRequiredRule
            {
                // The same US-only pattern as TitleRequiredRule, applied to City.
                get
                {
                    return new ValidationRule<IProductRegistration>
                        ("CityRequiredRule",
                            DomainStrings.ProductRegistrationEntityValidationRuleCityRequired,
                            delegate(IProductRegistration productRegistration)
                            {
                                bool result = true;

                                // Country is matched the same way as in the Title rule: a null
                                // country, or any text other than "UNITED STATES" after
                                // upper-casing, leaves result true.
                                if (productRegistration.Country != null &&
                                    productRegistration.Country.ToUpper() == "UNITED STATES")
                                {
                                    result = StandardValidationRules<IProductRegistration>.GetStringRequiredRule("City",
                                                                DomainStrings.
                                                                    ProductRegistrationEntityValidationRuleCityRequired).
                                                 IsSatisfiedBy(productRegistration);
                                }
                                return result;
                            });
                }
            }

            /// <summary>
            /// Required State for US
            /// </summary>
            public static IValidationRule<IProductRegistration> StateRequiredRule
            {
                // The same US-only pattern, applied to State.
                get
                {
                    return new ValidationRule<IProductRegistration>
                        ("StateRequiredRule",
                            DomainStrings.ProductRegistrationEntityValidationRuleStateRequired,
                            delegate(IProductRegistration productRegistration)
                            {
                                bool result = true;

                                // A null or non-US country skips the State check and passes.
                                if (productRegistration.Country != null &&
                                    productRegistration.Country.ToUpper() == "UNITED STATES")
                                {
                                    result = StandardValidationRules<IProductRegistration>.GetStringRequiredRule("State",
                                                                DomainStrings.
                                                                    ProductRegistrationEntityValidationRuleStateRequired).
                                                 IsSatisfiedBy(productRegistration);
                                }
                                return result;
                            });
                }
            }

            /// <summary>
            /// Required PostalCode for US
            /// </summary>
            public static IValidationRule<IProductRegistration> PostalCodeRequiredRule
            {
                // The same US-only pattern, applied to PostalCode. For example, Country "Canada"
                // with an empty PostalCode passes, while Country "united states" with an empty
                // PostalCode fails.
                get
                {
                    return new ValidationRule<IProductRegistration>
                        ("PostalCodeRequiredRule",
                            DomainStrings.ProductRegistrationEntityValidationPostalCodeRequired,
                            delegate(IProductRegistration productRegistration)
                            {
                                bool result = true;

                                // The null test must stay ahead of ToUpper, otherwise a
                                // registration with no country would throw here instead of
                                // passing.
                                if (productRegistration.Country != null &&
                                    productRegistration.Country.ToUpper() == "UNITED STATES")
                                {
                                    result = StandardValidationRules<IProductRegistration>.GetStringRequiredRule("PostalCode",
                                                                DomainStrings.
                                                                    ProductRegistrationEntityValidationPostalCodeRequired).
                                                 IsSatisfiedBy(productRegistration);
                                }
                                return result;
                            });
                }
            }
        }  
        #endregion

    }
}
