using System;
using System.Collections.Generic;
using System.Security;
using System.Linq;

using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Domain.Entities
{
    public class Role : CornerstoneEntity, IRole
    {
        public const string FixedAdminRoleName = "Administrator";
        public const string FixedStudentRoleName = "Student";
        public const string FixedTeacherRoleName = "Instructor";
        public const string FixedHelpdeskRoleName = "Helpdesk";
        public const string FixedReleaseManagerRoleName = "ReleaseManager";
        public const string FixedGuestRoleName = "Guest";

        private string name;
        
        public Role()
            : base()
        {
            // Privileges starts out as an empty set, so grant and revoke calls never meet a null
            // collection.
            this.Privileges = new HashSet<IPrivilege>();
        }

        #region IRole Members

        /// <summary>
        /// Name of the role.
        /// </summary>
        public virtual string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.SetProperty("Name", ref this.name, value);
            }
        }
        #endregion

        #region Validation
        /// <summary>
        /// Validation rule set for the entity. By subclassing EntityValidator
        /// the entire set of validation rules can be replaced if needed.
        /// </summary>
        /// <returns></returns>
        protected override IEntityValidator GetEntityValidator()
        {
            return Rules.Instance;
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
                return new Dictionary<string, IValidationRuleSet>()
                    {
                        {
                            "Name",
                            CreateValidationRuleSet<IRole>(ValidRoleName, PreventFixedRoleEdit)
                        },
                    };
            }

            /// <summary>
            /// A set of rules for validation when the entity is saved.
            /// </summary>
            /// <returns></returns>
            public override IValidationRuleSet GetSaveRules()
            {
                // Just call CreateValidationRuleSet<Role> to test each rule in
                // a rule set. ***Even if a rule set contains only a single rule, you should
                // call CreateValidationRuleSet so that tests will test rule behavior within
                // a rule set.
                return CreateValidationRuleSet<IRole>(UniqueRoleName);
            }
            public static IValidationRule<IRole> ValidRoleName
            {
                get
                {
                    // Name must be 1 to 30 characters. CheckString signals a failure by throwing.
                    // Headless entry mode passes that exception on, and other modes turn it into a
                    // false result.
                    return new ValidationRule<IRole>("Name",
                        "Name must be between 1 and 30 characters",
                        delegate(IRole role)
                        {
                            try
                            {
                                Entity.validator.CheckString("Name", role.Name, 1, 30);
                                return true;
                            }
                            catch (Exception)
                            {
                                if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                {
                                    throw;
                                }
                                return false;
                            }
                        });
                }
            }
            public static IValidationRule<IRole> UniqueRoleName
            {
                get
                {
                    return new ValidationRule<IRole>("Name",
                        "Role name must be unique.",
                        delegate (IRole role)
                        {
                            bool result = true;
                            // Uniqueness is checked only in Headless entry mode, and a clash throws
                            // instead of returning false. In other modes this rule always passes.
                            if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                            {
                                IRoleRepository roleRepository = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>();
                                IList<IRole> roles= roleRepository.GetByProperty("Name", role.Name).ToList();
                                foreach (IRole si in roles)
                                {
                                    // Any stored role with the same name and a different Id is a
                                    // clash, so re-saving the same role does not trip it.
                                    if (si.Id != role.Id)
                                    {
                                        throw new ArgumentException("Role name must be unique.");
                                    }
                                }
                            }
                            return result;
                        });
                }
            }

            /// <summary>
            /// A rule to prevent editing the fixed roles.
            /// </summary>
            public static IValidationRule<IRole> PreventFixedRoleEdit
            {
                get
                {
                    return new ValidationRule<IRole>
                        (
                            "PreventFixedRoleEdit",
                            "It is not possible to change any of the system defined roles",
                            delegate(IRole role)
                            {
                                var result = true;

                                var roleRepository = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>();
                                // This fails only when a fixed role is being renamed to a name
                                // that is not one of the fixed names. Fixed roles can still carry
                                // any fixed name.
                                if (roleRepository.IsFixedRole(role) && !roleRepository.IsFixedRoleName(role.Name))
                                {
                                    result = false;
                                    if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                    {
                                        throw new ArgumentException("It is not possible to change any of the system defined roles");
                                    }
                                }
                                return result;
                            }
                        );
                }
            }

            /// <summary>
            /// A rule to disallow use of reserved roles.
            /// </summary>
            public static IValidationRule<IRole> PreventReserved
            {
                get
                {
                    return new ValidationRule<IRole>
                        (
                            "PreventReservedName",
                            "It is not possible to use any of the system defined role names",
                            delegate(IRole role)
                            {
                                var result = true;

                                var roleRepository = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>();
                                // This fails for any fixed role, whatever its name. It is not
                                // included in GetPropertyRules.
                                if (roleRepository.IsFixedRole(role))
                                {
                                    result = false;
                                    if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                    {
                                        throw new ArgumentException("It is not possible to use any of the system defined role names");
                                    }
                                }
                                return result;
                            }
                        );
                }
            }
        }
        #endregion

        /// <summary>
        /// Adds a permission on this role. Will not do anything if the privilege
        /// is already granted. This method will not allow the user to modify
        /// a predefined role.
        /// </summary>
        /// <param name="privilege">The privilege to be given to the role.</param>
        /// <param name="force">Allows modification of predefined roles. Use with caution!</param>
        public virtual void GrantPrivilege(IPrivilege privilege, bool force)
        {
            IRoleRepository rolesRepository = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>();
            // force skips the fixed-role guard. Without it, built-in roles can never gain
            // privileges through this method.
            if (!force && rolesRepository.IsFixedRole(this))
            {
                throw new UnauthorizedAccessException("It is not possible to change any of the system defined roles");
            }
            else
            {
                // The set already ignores duplicates, and this check makes that explicit.
                if (!Privileges.Contains(privilege))
                {
                    Privileges.Add(privilege);
                }
            }
        }

        /// <summary>
        /// Removes a privilege from this role. Will not do anything if the priviledge is not
        /// currently granted. This method will not allow the user to modify
        /// a predefined role.
        /// </summary>
        /// <param name="privilege">The privilege to be revoked: if not present, ignored.</param>
        /// <param name="force">Allows modification of predefined roles. Use with caution!</param>
        public virtual void RevokePrivilege(IPrivilege privilege, bool force)
        {
            IRoleRepository rolesRepository = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>();
            // This uses the same fixed-role guard as GrantPrivilege. Removing a privilege the role
            // does not hold has no effect.
            if (!force && rolesRepository.IsFixedRole(this))
            {
                throw new UnauthorizedAccessException("It is not possible to change any of the system defined roles");
            }
            else
            {
                Privileges.Remove(privilege);
            }
        }

        #region IRole Members

        public virtual ISet<IPrivilege> Privileges { get; set; }

        #endregion

        public virtual bool DemandPrivilege(string demandedPrivilegeName)
        {
            bool found = false;

            // The name match is exact and case-sensitive. An empty privilege set always returns
            // false.
            IPrivilege ret = this.Privileges.FirstOrDefault( (x) => { return x.Name == demandedPrivilegeName; } );
            if (ret != null)
            {
                found = true;
            }

            return found;
        }

        
        public override string ToString()
        {
            return "Privilege [" +
                this.Name + "]";
        }

    }



}
