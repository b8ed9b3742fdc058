/*
 * Stores IRole entities and keeps six named fixed roles cached in instance fields. The static
 * GenerateFixedRoles and LoadFixedRoles resolve the registered IRoleRepository and, only when it
 * is a RoleMemoryRepository, look up each role by Name, create and save any that is missing, and
 * fill those fields. The getters, GetFixedRoles and IsFixedRole read the fields, so until one of
 * those static methods has run they see null. Other lookups reach the container for the
 * auth-session and user repositories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class RoleMemoryRepository : MemoryRepository<IRole>, IRoleRepository
    {
        public IRole GetByName(string name)
        {
            return this.GetAll().FirstOrDefault(x => x.Name == name);
        }

        /// <summary>
        /// Fills the fixed-role fields first, then passes the session to
        /// User.CreateDefaultAdminUser.
        /// </summary>
        [SchemaGenerationMethod(Order = 20)]
        public static void GuaranteeFixedRolesExist(IPersistenceSession session)
        {
            GenerateFixedRoles(session);
            User.CreateDefaultAdminUser(session);
        }        

        public IRole GetByAuthSessionId(Guid guid)
        {
            IRole role = null;
            // Resolves the auth-session repository from the container on every call; an unknown
            // guid leaves role null.
            IAuthSession authsession = ApplicationContainer.Instance.ResolveConcrete<IAuthSessionRepository>().GetById(guid);
            if (authsession != null)
            {
                role = authsession.AuthorizedUser.Role;
            }
            return role;
        }

        public static void GenerateFixedRoles(IPersistenceSession session)
        {
            // The as-cast yields null when the container holds a different IRoleRepository, and
            // then no field is set.
            RoleMemoryRepository roleMemoryRepository = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>() as RoleMemoryRepository;
            if (roleMemoryRepository != null)
            {
                roleMemoryRepository.fixedAdminRole = roleMemoryRepository.GetFixedRole(session, "Administrator");
                roleMemoryRepository.fixedTeacherRole = roleMemoryRepository.GetFixedRole(session, "Instructor");
                roleMemoryRepository.fixedStudentRole = roleMemoryRepository.GetFixedRole(session, "Student");
                roleMemoryRepository.fixedGuestRole = roleMemoryRepository.GetFixedRole(session, "Guest");
                roleMemoryRepository.fixedHelpdeskRole = roleMemoryRepository.GetFixedRole(session, "Helpdesk");
                roleMemoryRepository.fixedReleaseManagerRole = roleMemoryRepository.GetFixedRole(session, "ReleaseManager");                
            }
        }

        /// <summary>
        /// Sets the same six fields, through the same find-or-create lookups, as
        /// GenerateFixedRoles.
        /// </summary>
        [garviNo.Cornerstone.DomainLibrary.ApplicationInitializationMethod]
        public static void LoadFixedRoles(IPersistenceSession session)
        {
            RoleMemoryRepository roleMemoryRepository = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>() as RoleMemoryRepository;
            if (roleMemoryRepository != null)
            {
                roleMemoryRepository.fixedAdminRole = roleMemoryRepository.GetFixedRole(session, "Administrator");
                roleMemoryRepository.fixedTeacherRole = roleMemoryRepository.GetFixedRole(session, "Instructor");
                roleMemoryRepository.fixedStudentRole = roleMemoryRepository.GetFixedRole(session, "Student");
                roleMemoryRepository.fixedGuestRole = roleMemoryRepository.GetFixedRole(session, "Guest");
                roleMemoryRepository.fixedHelpdeskRole = roleMemoryRepository.GetFixedRole(session, "Helpdesk");
                roleMemoryRepository.fixedReleaseManagerRole = roleMemoryRepository.GetFixedRole(session, "ReleaseManager");
            }
        }

        /// <summary>
        /// Cached fixed roles, null until GenerateFixedRoles or LoadFixedRoles runs on this
        /// instance.
        /// </summary>
        private IRole fixedAdminRole = null;
        private IRole fixedStudentRole = null;
        private IRole fixedTeacherRole = null;
        private IRole fixedGuestRole = null;
        private IRole fixedHelpdeskRole = null;
        private IRole fixedReleaseManagerRole = null;

        public bool IsFixedRole(IRole role)
        {
            // False whenever the database manager reports the application as uninitialized;
            // otherwise a role matches by Id against each cached fixed role, and the check stops
            // at the first hit.
            return ApplicationContainer.Instance.ResolveConcrete<IDatabaseManager>().IsApplicationInitialized
                && (role.Id == this.GetFixedAdminRole().Id
                || role.Id == this.GetFixedStudentRole().Id
                || role.Id == this.GetFixedTeacherRole().Id
                || role.Id == this.GetFixedGuestRole().Id
                || role.Id == this.GetFixedHelpdeskRole().Id
                || role.Id == this.GetFixedReleaseManagerRole().Id);
        }

        public IRole GetFixedAdminRole()
        {
            return this.fixedAdminRole;
        }

        public IRole GetFixedStudentRole()
        {
            return this.fixedStudentRole;
        }

        public IRole GetFixedTeacherRole()
        {
            return this.fixedTeacherRole;
        }

        public IRole GetFixedGuestRole()
        {
            return this.fixedGuestRole;
        }

        public IRole GetFixedHelpdeskRole()
        {
            return this.fixedHelpdeskRole;
        }

        public IRole GetFixedReleaseManagerRole()
        {
            return this.fixedReleaseManagerRole;
        }


        public bool IsRoleInUse(IRole role)
        {
            bool roleInUse = false;
            IUserRepository userRepository = ApplicationContainer.Instance.ResolveConcrete<IUserRepository>();
            // Stops at the first user whose Role property equals the role, so only whether one
            // exists is checked, not how many.
            foreach (IUser user in userRepository.GetByProperty("Role", role))
            {
                roleInUse = true;
                break;
            }
            return roleInUse;
        }        

        public bool IsFixedRoleName(string roleName)
        {
            // Plain string equality, so the match is exact and case-sensitive; these are the same
            // six names GetFixedRole is called with.
            return roleName == "Administrator" || roleName == "Student" || roleName == "Instructor" || roleName == "Guest" || roleName == "Helpdesk" || roleName == "ReleaseManager";
        }

        private IRole GetFixedRole(IPersistenceSession session, string name)
        {
            IRole role = null;
            // An existing role with this Name is reused; only when none is found is a new one
            // created, named and saved.
            role = this.GetByUniqueProperty("Name", name);
            if (role == null)
            {
                role = this.Create();
                role.Name = name;
                this.Save(role);
            }
            return role;
        }

        public IEnumerable<IRole> GetFixedRoles()
        {
            // Yields the cached fields in a fixed order (admin, teacher, student, guest, helpdesk,
            // release manager), including any that are still null.
            yield return this.fixedAdminRole;
            yield return this.fixedTeacherRole;
            yield return this.fixedStudentRole;
            yield return this.fixedGuestRole;
            yield return this.fixedHelpdeskRole;
            yield return this.fixedReleaseManagerRole;
        }
    }
}
