/*
 * Manages roles and six fixed roles, which are stored by name. At schema generation and at
 * application start, static methods resolve the registered role repository from the container. For
 * each fixed role they find it or create it by name, force its privileges to load, and cache it in
 * that instance's fields. The fixed-role getters, IsFixedRole and GetFixedRoles then read those
 * cached fields, so they hold null until one of the loaders has run. Other members look up a role
 * by name or by authorization session, and check whether any user holds a role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.Utility;
using NHibernate;
using NHibernate.Criterion;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class RoleHibernateRepository : HibernateRepository<IRole>, IRoleRepository
    {
        #region Instance Variables

        /// <summary>
        /// Cached fixed roles. Only GenerateFixedRoles or LoadFixedRoles fill them, on the instance
        /// the container returns for IRoleRepository.
        /// </summary>
        private IRole fixedAdminRole;
        private IRole fixedStudentRole;
        private IRole fixedTeacherRole;
        private IRole fixedGuestRole;
        private IRole fixedHelpdeskRole;
        private IRole fixedReleaseManagerRole;

        #endregion
        #region Constructors

        public RoleHibernateRepository()
        { }
        
        #endregion

        #region Properties

        public override string TableName
        {
            get
            { return "CornerstoneRole"; }
        }
        #endregion
        #region IRoleRepository Members

        /// <summary>
        /// Asks the authorization manager for the user authorized under the given id and returns
        /// that user's role, or null when no user is found.
        /// </summary>
        public IRole GetByAuthSessionId(Guid guid)
        {
            IRole retval = null;
            IUser u = ApplicationContainer.Instance.ResolveConcrete<IAuthorizationManager>().GetAuthorizedUser(guid);
            if (u != null)
                retval = u.Role;
            return retval;
        }

        #region Misc

        /// <summary>
        /// Runs as a schema generation step with Order 20. It first makes sure the six fixed roles
        /// exist, then calls User.CreateDefaultAdminUser with the same session.
        /// </summary>
        [SchemaGenerationMethod(Order = 20)]
        public static void GuaranteeFixedRolesExist(IPersistenceSession session)
        {
            GenerateFixedRoles(session);

            User.CreateDefaultAdminUser(session);
        }

        // This will NOT ensure that the permissions are set for the fixed roles.
        public static void GenerateFixedRoles(IPersistenceSession session)
        {
            // The roles are cached on the container's role repository, not on a new instance. If
            // the registered IRoleRepository is not a RoleHibernateRepository, the cast gives null
            // and nothing is generated or cached.
            RoleHibernateRepository thisAsRepository =
                ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>() as RoleHibernateRepository;

            if (thisAsRepository != null)
            {
                // GetFixedRole finds each role by name, or creates and saves it. Each role's
                // Privileges collection is then enumerated so that it loads while the session is
                // open.
                thisAsRepository.fixedAdminRole = thisAsRepository.GetFixedRole(session, "Administrator");
                foreach (IPrivilege priv in thisAsRepository.fixedAdminRole.Privileges)
                {
                    // just open priv objects to avoid a lazy loading exception
                }
                thisAsRepository.fixedTeacherRole = thisAsRepository.GetFixedRole(session, "Instructor");
                foreach (IPrivilege priv in thisAsRepository.fixedTeacherRole.Privileges)
                {
                    // just open priv objects to avoid a lazy loading exception
                }
                thisAsRepository.fixedStudentRole = thisAsRepository.GetFixedRole(session, "Student");
                foreach (IPrivilege priv in thisAsRepository.fixedStudentRole.Privileges)
                {
                    // just open priv objects to avoid a lazy loading exception
                }
                thisAsRepository.fixedGuestRole = thisAsRepository.GetFixedRole(session, "Guest");
                foreach (IPrivilege priv in thisAsRepository.fixedGuestRole.Privileges)
                {
                    // just open priv objects to avoid a lazy loading exception
                }

                thisAsRepository.fixedHelpdeskRole = thisAsRepository.GetFixedRole(session, "Helpdesk");
                foreach (IPrivilege priv in thisAsRepository.fixedHelpdeskRole.Privileges)
                {
                    // just open priv objects to avoid a lazy loading exception
                }

                thisAsRepository.fixedReleaseManagerRole = thisAsRepository.GetFixedRole(session, "ReleaseManager");
                foreach (IPrivilege priv in thisAsRepository.fixedReleaseManagerRole.Privileges)
                {
                    // just open priv objects to avoid a lazy loading exception
                }
            }
        }


        /// <summary>
        /// Runs at application initialization and does the same find-or-create for the six fixed
        /// roles as GenerateFixedRoles. It uses LoadRolePrivileges to force each privilege
        /// collection to load.
        /// </summary>
        [ApplicationInitializationMethod]
        public static void LoadFixedRoles(IPersistenceSession session)
        {
            RoleHibernateRepository thisAsRepository =
                ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>() as RoleHibernateRepository;
            if (thisAsRepository != null)
            {
                thisAsRepository.fixedAdminRole = thisAsRepository.GetFixedRole(session, "Administrator");
                LoadRolePrivileges(thisAsRepository.fixedAdminRole);
                thisAsRepository.fixedTeacherRole = thisAsRepository.GetFixedRole(session, "Instructor");
                LoadRolePrivileges(thisAsRepository.fixedTeacherRole);
                thisAsRepository.fixedStudentRole = thisAsRepository.GetFixedRole(session, "Student");
                LoadRolePrivileges(thisAsRepository.fixedStudentRole);
                thisAsRepository.fixedGuestRole = thisAsRepository.GetFixedRole(session, "Guest");
                LoadRolePrivileges(thisAsRepository.fixedGuestRole);
                thisAsRepository.fixedHelpdeskRole = thisAsRepository.GetFixedRole(session, "Helpdesk");
                LoadRolePrivileges(thisAsRepository.fixedHelpdeskRole);
                thisAsRepository.fixedReleaseManagerRole = thisAsRepository.GetFixedRole(session, "ReleaseManager");
                LoadRolePrivileges(thisAsRepository.fixedReleaseManagerRole);

            }
        }


        /// <summary>
        /// The loop never uses its items; the iteration itself triggers the lazy load.
        /// </summary>
        private static void LoadRolePrivileges(IRole role)
        {
            foreach (IPrivilege priv in role.Privileges)
            {
                ;   // just assess the section to avoid a lazy loading exception
            }
        }

    #endregion

        /// <summary>
        /// Returns false until the database manager reports the application initialized. After that
        /// it matches by Id against the six cached roles, so a separate object with the same Id
        /// still counts as fixed.
        /// </summary>
        public bool IsFixedRole(IRole role)
        {
            return ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().IsApplicationInitialized &&
                   (
                       role.Id == GetFixedAdminRole().Id ||
                       role.Id == GetFixedStudentRole().Id ||
                       role.Id == GetFixedTeacherRole().Id ||
                       role.Id == GetFixedGuestRole().Id ||
                       role.Id == GetFixedHelpdeskRole().Id ||
                       role.Id == GetFixedReleaseManagerRole().Id
                   );
        }

        public IRole GetFixedAdminRole()
        {
            return fixedAdminRole;
        }
        public IRole GetFixedStudentRole()
        {
            return fixedStudentRole;
        }
        public IRole GetFixedTeacherRole()
        {
            return fixedTeacherRole;
        }
        public IRole GetFixedGuestRole()
        {
            return fixedGuestRole;
        }
        public IRole GetFixedHelpdeskRole()
        {
            return fixedHelpdeskRole;
        }
        public IRole GetFixedReleaseManagerRole()
        {
            return fixedReleaseManagerRole;
        }

        public IRole GetByName(string name)
        {
            return GetByUniqueProperty("Name", name);
        }

        /// <summary>
        /// Counts the users whose Role equals the given role and reports whether there is at least
        /// one. Validation mode is off during the query, and the finally block keeps Begin and End
        /// paired even if the query throws.
        /// </summary>
        public bool IsRoleInUse(IRole role)
        {
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                bool retval = false;
                ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

                long i = session
                    .CreateCriteria(typeof(User))
                    .Add(Restrictions.Eq("Role", role))
                    .SetProjection(
                        Projections.Count("Id"))
                    .UniqueResult<Int32>();
                retval = (i > 0);
                return retval;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        /// <summary>
        /// An exact, case-sensitive match against the six stored names. The teacher role is stored
        /// as "Instructor", so "Teacher" returns false.
        /// </summary>
        public bool IsFixedRoleName(string roleName)
        {
            return roleName == "Administrator" || roleName == "Student" || roleName == "Instructor" || roleName == "Guest" || roleName == "Helpdesk" || roleName == "ReleaseManager";
        }
        #endregion

        #region private Members

        /// <summary>
        /// Looks the role up by its unique Name and, if none exists, creates a role with only that
        /// name and saves it. Repeated calls with the same name therefore return the stored role
        /// instead of adding another. Validation mode is off for the whole step.
        /// </summary>
        private IRole GetFixedRole(IPersistenceSession session, string name)
        {
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                IRole role = null;

                role = GetByUniqueProperty("Name", name);

                if (role == null)
                {
                    role = Create(); 
                    role.Name = name;

                    Save(role);
                }
                return role;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        #endregion

        #region IRoleRepository Members


        /// <summary>
        /// Yields the cached roles lazily, in the order admin, teacher, student, guest, helpdesk,
        /// release manager. Before a loader has run, each entry is null.
        /// </summary>
        public IEnumerable<IRole> GetFixedRoles()
        {
            yield return fixedAdminRole;
            yield return fixedTeacherRole;
            yield return fixedStudentRole;
            yield return fixedGuestRole;
            yield return fixedHelpdeskRole;
            yield return fixedReleaseManagerRole;
        }

        #endregion
    }
}
