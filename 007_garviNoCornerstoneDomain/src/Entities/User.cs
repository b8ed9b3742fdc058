/*
 * Represents an application user account: a username, email, password hash, a single role and
 * login bookkeeping, with role checks by name or id. A singleton Rules validator maps four
 * properties (Username, PasswordHash, Role and Email) to their rule sets. In headless data entry
 * mode, each rule throws ArgumentException instead of quietly returning false. The username
 * uniqueness check only looks at the repository in that mode. A static factory makes sure an
 * "admin" account with the fixed admin role exists, resolving repositories and the password hasher
 * from ApplicationContainer.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Repositories;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using garviNo.Cornerstone.Configuration;
using Cryptography;

namespace garviNo.Cornerstone.Domain.Entities
{    /// <summary>
    /// Represents an entity containing User information.
    /// </summary>
    public class User : CornerstoneEntity, IEntity, IUser
    {
        #region fields
        /// <summary>
        /// Username and password hash start as empty strings rather than null, so a new user fails
        /// the length, required and hash rules instead of hitting null paths.
        /// </summary>
        private string username = string.Empty;
        private string passwordHash = string.Empty;
        private IRole role;
        private DateTime lastLoginDate;
        private bool requiresPasswordChange;
        private string email;

        #endregion

        #region constructors
        /// <summary>
        /// Seeds the last-login date with the base class's DefaultDate, so a user who has never
        /// logged in still carries that default instead of DateTime's zero value.
        /// </summary>
        public User()
        {
            lastLoginDate = DefaultDate;
        }

        #endregion

        #region public methods
        /// <summary>
        /// Falls back to the literal "user" when the username is null, empty or only whitespace.
        /// For example, "   " trims to length 0 and yields "user".
        /// </summary>
        public override string ToString()
        {
            string val = string.Empty;

            if (!string.IsNullOrEmpty(username) && username.Trim().Length > 0)
            {
                val = username;
            }
            else
            {
                val = "user";
            }

            return val;
        }

        #endregion

        #region validation

        protected override IEntityValidator GetEntityValidator()
        {
            return Rules.Instance;
        }

        #endregion

        #region properties

        public virtual string Username
        {
            get { return username; }
            set { SetProperty("Username", ref username, value); }
        }

        public virtual string Email
        {
            get { return email; }
            set { SetProperty("Email", ref email, value); }
        }

        public virtual string PasswordHash
        {
            get { return passwordHash; }
            set { SetProperty("PasswordHash", ref passwordHash, value); }
        }

        public virtual IRole Role
        {
            get
            {
                return role;
            }
            set { SetProperty("Role", ref role, value); }
        }

        public virtual ICollection<IAuthSession> AuthSessions { get; set; }

        /// <summary>
        /// Matches by role name with an exact, case-sensitive string comparison. A user with no
        /// role is never in any role.
        /// </summary>
        public virtual bool IsInRole(string roleName)
        {
            return Role != null && Role.Name == roleName;
        }

        /// <summary>
        /// Matches by role id rather than by reference, so two role objects loaded separately still
        /// compare as equal.
        /// </summary>
        public virtual bool IsInRole(IRole candidateRole)
        {
            return Role != null && Role.Id == candidateRole.Id;
        }

        public virtual bool RequiresPasswordChange
        {
            get { return requiresPasswordChange; }
            set { SetProperty("RequiresPasswordChange", ref requiresPasswordChange, value); }
        }

        public virtual DateTime LastLoginDate
        {
            get { return lastLoginDate; }
            set { SetProperty("LastLoginDate", ref lastLoginDate, value); }
        }

        /// <summary>
        /// Currently the same as Username.
        /// </summary>
        public virtual string DisplayableName
        {
            get { return Username; }
        }

        /// <summary>
        /// Gives an empty string instead of null when no role is assigned, so callers can display
        /// it directly.
        /// </summary>
        public virtual string RoleName
        {
            get
            {
                return (Role == null) ? string.Empty : Role.Name;
            }
        }

        #endregion

        #region rules

        /// <summary>
        /// A singleton validator for User. Every rule is built as a new ValidationRule each time
        /// its static property is read.
        /// </summary>
        protected class Rules : EntityValidator
        {
            private Rules()
            {
            }

            private static readonly User.Rules instance = new User.Rules();

            public static User.Rules Instance
            {
                get { return instance; }
            }

            /// <summary>
            /// Run Validation on properties
            /// </summary>
            /// <returns></returns>
            public override System.Collections.Generic.Dictionary<string, IValidationRuleSet> GetPropertyRules()
            {
               return new Dictionary<string, IValidationRuleSet>
                    {
                        {"Username", CreateValidationRuleSet<IUser>(ValidUsernameLength, UsernameUnique, ValidUsername)},
                        {"PasswordHash", CreateValidationRuleSet<IUser>(PasswordRequired, HashedPassword)},
                        {"Role", CreateValidationRuleSet<IUser>(RoleRequired)},
                        {"Email", CreateValidationRuleSet<IUser>(ValidEmail)}
                    };
            }

            /// <summary>
            /// Valid email format
            /// </summary>
            public static IValidationRule<IUser> ValidEmail
            {
                // An empty or null email passes, so the address is optional. Only a non-empty
                // value is sent to CheckEmail, which signals a bad format by throwing
                // ArgumentException.
                get
                {
                    return new ValidationRule<IUser>
                        ("Email",
                            "Invalid email format",
                            delegate(IUser user)
                            {
                                try
                                {
                                    if (String.IsNullOrEmpty(user.Email))
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        validator.CheckEmail("Email", user.Email);
                                        return true;
                                    }
                                }
                                catch (ArgumentException e)
                                {
                                    // Headless mode re-throws the format error. Other modes turn
                                    // it into a failed rule.
                                    if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                        throw;
                                    return false;
                                }
                            });
                }
            }

            /// <summary>
            /// Valid username
            /// </summary>
            public static IValidationRule<IUser> ValidUsernameLength
            {
                // CheckString is called with bounds 2 and 60, and it is treated as throwing when
                // the username falls outside them.
                get
                {
                    return new ValidationRule<IUser>
                        ("Username",
                            "Username must be between 1 and 60 characters",
                            delegate(IUser user)
                            {
                                try
                                {
                                    validator.CheckString("Username", user.Username, 2, 60);
                                    return true;
                                }
                                catch
                                {
                                    if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                        throw;
                                    return false;
                                }
                            });
                }
            }

            /// <summary>
            /// Valid username
            /// </summary>
            public static IValidationRule<IUser> ValidUsername
            {
                // Rejects a null username and any username with a space inside it. Because the
                // value is trimmed first, " bob " passes, while "bo b" fails.
                get
                {
                    return new ValidationRule<IUser>
                        ("Username",
                            "Username cannot contain spaces.",
                            delegate(IUser user)
                            {
                                bool result = true;
                                if (user.Username == null || user.Username.Trim().Contains(" "))
                                {
                                    result = false;
                                    if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                        throw new System.ArgumentException("Username cannot contain spaces.");
                                }
                                return result;
                            });
                }
            }

            /// <summary>
            /// Password cannot be empty.
            /// </summary>
            public static IValidationRule<IUser> PasswordRequired
            {
                // Fails on a null, empty or whitespace-only hash. In headless mode it throws an
                // ArgumentException carrying the same message.
                get
                {
                    return new ValidationRule<IUser>
                        ("PasswordHash",
                            "PasswordHash cannot be empty.",
                            delegate(IUser user)
                            {
                                bool result = true;
                                if (user.PasswordHash == null || user.PasswordHash.Trim().Length == 0)
                                {
                                    result = false;
                                    if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                        throw new System.ArgumentException("PasswordHash cannot be empty.");
                                }
                                return result;
                            });
                }
            }

            /// <summary>
            /// Make sure PasswordHash has been hashed before entering it into the field
            /// </summary>
            public static IValidationRule<IUser> HashedPassword
            {
                // Tells hashed values from plaintext by their prefix. The value must start with
                // "$2a$", the marker of a bcrypt hash, and be at least 5 characters long. For
                // example, "$2a$" alone is 4 characters and fails, while "secret" fails on the
                // prefix. A null hash passes here and is left to PasswordRequired.
                get
                {
                    return new ValidationRule<IUser>
                        ("PasswordHash",
                            "PasswordHash must be the hashed value, not the plaintext. Use IHasher to hash the value before assigning it.",
                            delegate(IUser user)
                            {
                                bool result = true;
                                if(user.PasswordHash != null)
                                {
                                    if (!user.PasswordHash.StartsWith("$2a$") || user.PasswordHash.Length < 5)
                                    {
                                        result = false;
                                        if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                            throw new System.ArgumentException("PasswordHash must be the hashed value, not the plaintext. Use IHasher to hash the value before assigning it.");
                                    }
                                }

                                return result;
                            });
                }
            }

            public static IValidationRule<IUser> RoleRequired
            {
                get
                {
                    return new ValidationRule<IUser>
                        ("Role",
                            "Role must be specified",
                            delegate(IUser user)
                            {
                                // Starts as a failure and turns true only when a role is present.
                                bool result = false;

                                if (user.Role != null)
                                {
                                    result = true;
                                }
                                else
                                {
                                    if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                        throw new System.ArgumentException("Role must be specified");
                                }

                                return result;
                            });
                }
            }

            /// <summary>
            /// Checks uniqueness only in headless mode. In every other mode the delegate returns
            /// true without touching the repository.
            /// </summary>
            public static IValidationRule<IUser> UsernameUnique
            {
                get
                {
                    return new ValidationRule<IUser>
                        ("Username",
                            "Username must be unique.",
                            delegate(IUser user)
                            {
                                bool result = true;
                                if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                {
                                    IUserRepository repository = ApplicationContainer.Instance.ResolveConcrete<IUserRepository>();

                                    // Looks the name up with GetByUsernameNoRestrictions. A match
                                    // with a different Id is a clash. A match with the same Id is
                                    // this user being saved again, which is allowed.
                                    IUser actualUser = repository.GetByUsernameNoRestrictions(user.Username);
                                    if (actualUser != null && (actualUser.Id != user.Id))
                                    {
                                        // A clash is reported only by throwing; this rule never
                                        // returns false.
                                        throw new ArgumentException("Username must be unique.");
                                    }
                                }
                                return result;
                            });
                }
            }
        }
        #endregion

        #region static factory

        /// <summary>
        /// Ensures an account named "admin" with the fixed admin role exists; the session argument
        /// is not used. Its password is drawn at random for each database, so none is known ahead.
        /// </summary>
        public static void CreateDefaultAdminUser(IPersistenceSession session)
        {
            // The fixed admin role is taken from the role repository resolved through
            // ApplicationContainer.
            IRole role = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>().GetFixedAdminRole();

            // Guid.NewGuid().ToString("N") gives 32 hex digits with no hyphens, which serves as
            // the one-time password. It is hashed inside GuaranteeUserExists and not kept anywhere
            // else.
            GuaranteeUserExists("admin", Guid.NewGuid().ToString("N"), "admin ", "defaultadmin@vendor.example", "Default", "Admin", role);
        }

        /// <summary>
        /// Creates and saves a user only when no user with that username exists. An existing
        /// account, including its password and role, is left unchanged, so calling this again does
        /// nothing.
        /// </summary>
        private static void GuaranteeUserExists(string userName, string password, string identifier,
                                                     string email, string firstName, string lastName, IRole role)
        {
            IUserRepository userRepository = ApplicationContainer.Instance.ResolveConcrete<IUserRepository>();
            IUser user = userRepository.GetByUsername(userName);

            if (user == null)
            {
                // The repository's Create supplies the new user instance, and the fields are
                // filled in before Save.
                user = ApplicationContainer.Instance.ResolveConcrete<IUserRepository>().Create();
                user.Username = userName;
                // The password is hashed through IHasher before assignment, because the
                // HashedPassword rule rejects any value that does not carry the "$2a$" prefix.
                user.PasswordHash = ApplicationContainer.Instance.ResolveConcrete<IHasher>().HashPassword(password);
                user.Role = role;
                ApplicationContainer.Instance.ResolveConcrete<IUserRepository>().Save(user);
            }
        }

        #endregion
    }
}
