/*
 * Holds the mobile-access settings record: an enabled flag, a computer name, a password pair with
 * its hash, session-code fields and two flags. The Enabled, Password and ConfirmPassword setters
 * store the value, call Validate, then try to recompute the hash. Assigning a non-empty
 * HashedPassword fills both password fields with a fixed constant that SetHashedPassword refuses
 * to hash, so a loaded hash survives. The nested Rules singleton supplies validators keyed by
 * property name. Two static schema methods create the record with defaults and, for databases
 * below major version 2, make sure it exists with UseConstructedResponse set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Domain.Entities {
    public class MobileSettings : Entity, IMobileSettings {
        /// <summary>
        /// Constant written into Password and ConfirmPassword whenever a non-empty hash is
        /// assigned; SetHashedPassword compares against it so that value is never hashed.
        /// </summary>
        private const string tempPassword = "9f650a0Z";

        private bool enabled;
        private string computerName;
        private string password;
        private string confirmPassword;
        /// <summary>
        /// SetHashedPassword writes this field directly, so the HashedPassword setter's side
        /// effects on the password fields don't run during hashing.
        /// </summary>
        private string hashedPassword;
        private bool useConstructedResponse;
        private bool requireSessionCode;
        private string sessionCode;
        private string fingerprintUsedForSessionCode;
        private string urlUsedForSessionCode;
        private bool allowWebStudents;

        public MobileSettings() {}

        /// <summary>
        /// The logger is resolved through ApplicationContainer once, when the type is first used,
        /// and is only written to in SetHashedPassword.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1823:AvoidUnusedPrivateFields", Justification = "The field is used for logging")]
        static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(MobileSettings));

        #region Properties

        public virtual bool AllowWebStudents {
            get { return allowWebStudents; }
            set { SetProperty("AllowWebStudents", ref allowWebStudents, value); }
        }

        public virtual string FingerprintUsedForSessionCode {
            get { return fingerprintUsedForSessionCode; }
            set { SetProperty("FingerprintUsedForSessionCode", ref fingerprintUsedForSessionCode, value); }
        }

        public virtual string UrlUsedForSessionCode {
            get { return urlUsedForSessionCode; }
            set { SetProperty("UrlUsedForSessionCode", ref urlUsedForSessionCode, value); }
        }

        public virtual bool RequireSessionCode {
            get { return requireSessionCode; }
            set { SetProperty("RequireSessionCode", ref requireSessionCode, value); }
        }

        public virtual string SessionCode {
            get { return sessionCode; }
            set { SetProperty("SessionCode", ref sessionCode, value); }
        }

        public virtual bool Enabled {
            get { return enabled; }
            set { 
                // SetProperty runs first, so Validate and the hash step below see the new Enabled
                // value; the value stays stored even if validation then throws.
                SetProperty("Enabled", ref enabled, value);                
                Validate();
                // Turning off clears the hash through the property; because the value is null,
                // that setter leaves Password and ConfirmPassword unchanged.
                if(!Enabled) {
                    HashedPassword = null;
                } else {
                    // Turning on hashes the current Password when the entity is valid. If Password
                    // still holds the constant from a loaded hash, nothing is recomputed and the
                    // stored hash stays.
                    SetHashedPassword();
                }
            }
        }

        public virtual bool UseConstructedResponse {
            get { return useConstructedResponse; }
            set { SetProperty("UseConstructedResponse", ref useConstructedResponse, value); }
        }

        public virtual string ComputerName {
            get { return computerName; }
            set { SetProperty("ComputerName", ref computerName, value); }
        }

        public virtual string Password {
            get { return password; }
            set { 
                // A same-value assignment does nothing, so repeated writes skip Validate and
                // rehashing.
                if(password != value) {
                    SetProperty("Password", ref password, value);
                    Validate();
                    // Each accepted change tries to rehash, but SetHashedPassword acts only when
                    // the entity is valid, so hashedPassword keeps the last value that passed.
                    SetHashedPassword();
                }
            }
        }

        public virtual string ConfirmPassword {
            get { return confirmPassword; }
            set { 
                if(confirmPassword != value) {
                    SetProperty("ConfirmPassword", ref confirmPassword, value);                
                    Validate();
                    // ConfirmPassword changes also rehash, because the match rules can only pass
                    // once both fields agree; a pair that first becomes equal on this write is
                    // hashed here.
                    SetHashedPassword();
                }
            }
        }

        public virtual string HashedPassword {
            get { return hashedPassword; }
            set {
                // The hash goes straight into the field with no SetProperty call, so the hash
                // value itself is never validated.
                hashedPassword = value;                
                // Null or empty leaves the password fields alone. Any other value overwrites both
                // with the constant through their setters, which run Validate, but
                // SetHashedPassword then skips because Password equals the constant.
                if(!String.IsNullOrEmpty(hashedPassword)) {
                    Password = tempPassword;
                    ConfirmPassword = tempPassword;
                } 
            }
        }

        #endregion

        private void SetHashedPassword() {            
            // All five conditions must hold: server side (IsClient false), enabled, valid, a
            // non-null Password, and not the constant. Otherwise hashedPassword keeps its previous
            // value rather than being cleared.
            if(!ApplicationContainer.Instance.IsClient 
                && Enabled 
                && IsValid
                && Password != null
                && Password != tempPassword) {          
                log.Debug("Updating HashedPassword");
                // The hasher is resolved from the container on every call; the backing field
                // password is equal to Password at this point.
                hashedPassword = ApplicationContainer.Instance.ResolveConcrete<Cryptography.IHasher>().HashPassword(password);
            }
        }

        #region Upgradable Methods
        
        [SchemaGenerationMethod(Order = 26)]
        public static void CreateMobileSettings(IPersistenceSession session) {
            IMobileSettings mobileSettings = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().Create();            
            // With Enabled false, every password and computer-name rule passes, and the Enabled
            // setter clears the hash through HashedPassword = null.
            mobileSettings.Enabled = false;
            mobileSettings.UseConstructedResponse = true;
            ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().Save(mobileSettings);
        }

        [SchemaGenerationMethod(Order = 27, IsUpgrade = true, SchemaGenerationEvent = SchemaGenerationEventType.PostSchemaGeneration)]
        public static void UpgradeMobileSettings() {            
            // Parsed with System.Version. For example, a DatabaseVersion of "1.4.0" gives Major 1
            // and runs the block, while "2.0" skips it. Version's constructor throws on a null or
            // malformed string.
            Version version = new Version(ApplicationContainer.Instance.ResolveConcrete<IApplicationProperties>().DatabaseVersion);
            if(version.Major < 2) {
                // The lookup, possible creation and flag change all run inside one read-write
                // transaction from the session manager.
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, delegate(IPersistenceSession session) {                    
                    IMobileSettings mobileSettings = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().GetMobileSettings();
                    if(mobileSettings == null) {
                        // If no record exists yet, one is created and fetched again so the next
                        // line acts on the stored instance.
                        CreateMobileSettings(session);
                        mobileSettings = ApplicationContainer.Instance.ResolveConcrete<IMobileSettingsRepository>().GetMobileSettings();
                    }
                    // This is applied whether the record was found or just created.
                    mobileSettings.UseConstructedResponse = true;                    
                });

            }            
        }

        #endregion

        protected override IEntityValidator GetEntityValidator() {
            // Returns the shared Rules singleton, so every MobileSettings instance validates
            // against the same rule table.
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
            /// Keys are property names, and each call builds a fresh dictionary. Password carries
            /// four rules: trimmed length, letter and digit, no whitespace, and equality with
            /// ConfirmPassword. ConfirmPassword repeats the equality check so a change on either
            /// side is caught.
            /// </summary>
            public override Dictionary<string, IValidationRuleSet> GetPropertyRules() {
                return new Dictionary<string, IValidationRuleSet> {
                    {"ComputerName", CreateValidationRuleSet(new[] {ValidComputerNameLengthRule})},
                    {"Password", CreateValidationRuleSet(new[] {ValidPasswordLengthRule, PasswordCharacterAndNumberRule, PasswordNoSpacesRule, PasswordMatchesConfirmPasswordRule})},
                    {"ConfirmPassword", CreateValidationRuleSet(new[] {ConfirmPasswordMatchesPasswordRule})}
                    };
            }            

            #region Property Validation Rules

            /// <summary>
            /// In UserInterface mode every rule throws on failure instead of returning false. Outside UserInterface
            /// mode it returns false. A rule that is disabled always passes.
            /// </summary>
            public static IValidationRule<IMobileSettings> ValidComputerNameLengthRule {
                // Every get builds a new rule object. The check always passes while Enabled is
                // false.
                get {
                    return new ValidationRule<IMobileSettings>(
                        "ValidComputerNameLengthRule", DomainStrings.MobileSettingsEntityValidationComputerNameLength,
                        delegate(IMobileSettings settings) {
                            bool valid = true;
                            if(settings.Enabled) {
                                // Trimmed before counting: "  abcd  " trims to 4 characters and
                                // fails, while "abcde" passes. A null name fails only while
                                // Enabled.
                                valid = (settings.ComputerName != null && settings.ComputerName.Trim().Length >= 5);
                            }
                            if(!valid && Entity.CurrentDataEntryMode == DataEntryMode.UserInterface) {
                                throw new ValidationException(DomainStrings.MobileSettingsEntityValidationComputerNameLength);
                            }
                            return valid;
                        });
                }
            }

            public static IValidationRule<IMobileSettings> ValidPasswordLengthRule {
                get {
                    return new ValidationRule<IMobileSettings>(
                        "ValidPasswordLengthRule", DomainStrings.MobileSettingsEntityValidationPasswordLength,
                        delegate(IMobileSettings settings) {
                            bool valid = true;
                            if(settings.Enabled) {
                                // Same trim-and-count with a minimum of 6: "abc12" fails and "
                                // abc123 " trims to 6 and passes. A null Password fails here while
                                // Enabled.
                                valid = (settings.Password != null && settings.Password.Trim().Length >= 6);
                            }
                            if(!valid && Entity.CurrentDataEntryMode == DataEntryMode.UserInterface) {
                                throw new ValidationException(DomainStrings.MobileSettingsEntityValidationPasswordLength);
                            }
                            return valid;
                        });
                }
            }

            public static IValidationRule<IMobileSettings> PasswordCharacterAndNumberRule {
                get {
                    return new ValidationRule<IMobileSettings>(
                        "PasswordCharacterAndNumberRule", DomainStrings.MobileSettingsEntityValidationPasswordCharacterAndNumberRule,
                        delegate(IMobileSettings settings) {
                            bool valid = true;
                            // This rule skips a null Password, which leaves that case to the
                            // length rule.
                            if(settings.Enabled && settings.Password != null) {
                                // The two lookaheads require at least one digit and one ASCII
                                // letter anywhere: "abc123" passes, while "abcdef" and "123456"
                                // fail. Accented letters don't satisfy [a-zA-Z].
                                valid = Regex.IsMatch(settings.Password, @"^.*(?=.*\d)(?=.*[a-zA-Z]).*$", RegexOptions.IgnorePatternWhitespace);
                            }
                            if(!valid && Entity.CurrentDataEntryMode == DataEntryMode.UserInterface) {
                                throw new ValidationException(DomainStrings.MobileSettingsEntityValidationPasswordCharacterAndNumberRule);
                            }
                            return valid;
                        });
                }
            }            

            public static IValidationRule<IMobileSettings> PasswordNoSpacesRule {
                get {
                    return new ValidationRule<IMobileSettings>(
                        "PasswordNoSpacesRule", DomainStrings.MobileSettingsEntityValidationPasswordCannotContainSpaces,
                        delegate(IMobileSettings settings) {
                            bool valid = true;
                            // Whitespace means any \s character such as a space or tab, so "abc
                            // 123" and "abc\t123" fail; a null Password is skipped.
                            if(settings.Enabled && settings.Password != null) {
                                // no space chars
                                valid = !Regex.IsMatch(settings.Password, @"^.*(?=.*\s).*$", RegexOptions.IgnorePatternWhitespace);                                
                            }
                            if(!valid && Entity.CurrentDataEntryMode == DataEntryMode.UserInterface) {
                                throw new ValidationException(DomainStrings.MobileSettingsEntityValidationPasswordCannotContainSpaces);
                            }
                            return valid;
                        });
                }
            } 

            public static IValidationRule<IMobileSettings> PasswordMatchesConfirmPasswordRule {
                get {
                    return new ValidationRule<IMobileSettings>(
                        "PasswordMatchesConfirmPasswordRule", DomainStrings.MobileSettingsEntityValidationPasswordsMustMatch,
                        delegate(IMobileSettings settings) {
                            bool valid = true;
                            // The comparison runs only when both fields are non-null, so a missing
                            // ConfirmPassword passes. Unlike the other rules, the throw sits
                            // inside this check. The comparison is case-sensitive under the
                            // current culture: "Abc123" against "abc123" fails.
                            if(settings.Enabled && settings.Password != null && settings.ConfirmPassword != null) {
                                valid = settings.Password.Equals(settings.ConfirmPassword, StringComparison.CurrentCulture);
                                if(!valid && Entity.CurrentDataEntryMode == DataEntryMode.UserInterface) {
                                    throw new ValidationException(DomainStrings.MobileSettingsEntityValidationPasswordsMustMatch);
                                }
                            }
                            return valid;
                        });
                }
            }

            public static IValidationRule<IMobileSettings> ConfirmPasswordMatchesPasswordRule {
                get {
                    return new ValidationRule<IMobileSettings>(
                        "ConfirmPasswordMatchesPasswordRule", DomainStrings.MobileSettingsEntityValidationPasswordsMustMatch,
                        delegate(IMobileSettings settings) {
                            bool valid = true;
                            // Same check and message as PasswordMatchesConfirmPasswordRule,
                            // registered under the ConfirmPassword key.
                            if(settings.Enabled && settings.Password != null && settings.ConfirmPassword != null) {
                                valid = settings.Password.Equals(settings.ConfirmPassword, StringComparison.CurrentCulture);
                                if(!valid && Entity.CurrentDataEntryMode == DataEntryMode.UserInterface) {
                                    throw new ValidationException(DomainStrings.MobileSettingsEntityValidationPasswordsMustMatch);
                                }
                            } 
                            return valid;
                        });
                }
            }           

            #endregion
            
        }
        
    }
}
