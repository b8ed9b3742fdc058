/*
 * Checks credentials, hands out session ids and turns a session id back into a user for privilege
 * checks. Authorize validates the password, then calls GetAuthorization, which reuses or creates
 * the user's session and stamps it as used. Every later call with that id goes through
 * GetAuthorizedUser, which rejects sessions idle longer than the lifespan and refreshes LastUsed,
 * so each successful demand also extends the session. All DemandPrivileges overloads end in the
 * one taking a user, an authorizor and names. Repositories are resolved from the container on each
 * use, not kept.
 */
using System;
using System.Linq;
using System.Security;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using static garviNo.Cornerstone.Domain.Entities.Privilege;

namespace garviNo.Cornerstone.Domain
{
    /// <summary>
    /// Authorizes users by their stored credentials and keeps their auth sessions; a session stays
    /// valid while it is used within the server settings' AuthSessionTimeoutMinutes. Privileges
    /// are those of the user's role. A failed demand throws a SecurityException.
    /// </summary>
    public class AuthorizationManager : IAuthorizationManager
    {
        private IServerSettings serverSettings;

        public IServerSettings ServerSettings
        {
            get
            {
                // An empty repository leaves the field null, so the lookup repeats on every read
                // until settings exist or the setter supplies them.
                if (serverSettings == null)
                    serverSettings = ApplicationContainer.Instance.ResolveConcrete<IServerSettingsRepository>().GetAll().FirstOrDefault();
                return serverSettings;
            }
            set { serverSettings = value; }
        }

        /// <summary>
        /// Without stored server settings, the settings' own default applies.
        /// </summary>
        public int AuthorizationSessionLifeSpanMinutes
        {
            get { return (ServerSettings ?? new ServerSettings()).AuthSessionTimeoutMinutes; }
        }

        /// <summary>
        /// Wrong credentials give Guid.Empty.
        /// </summary>
        public Guid Authorize(string username, string password)
        {
            if (!ApplicationContainer.Instance.ResolveConcrete<IUserRepository>().ValidateUser(username, password))
                return Guid.Empty;
            return GetAuthorization(username);
        }

        /// <summary>
        /// Reuses the user's current session, or starts one; an unknown user gives Guid.Empty.
        /// </summary>
        public Guid GetAuthorization(string username)
        {
            // Only the username is checked here; Authorize is the path that also checks the
            // password.
            IUser user = ApplicationContainer.Instance.ResolveConcrete<IUserRepository>().GetByUsername(username);
            if (user == null)
                return Guid.Empty;

            IAuthSessionRepository sessions = Sessions;
            IAuthSession session = sessions.GetCurrentSession(user);
            if (session == null)
            {
                session = sessions.Create();
                session.AuthorizedUser = user;
            }
            // This is set for reused and new sessions alike, so a reused session restarts its idle
            // timer.
            session.LastUsed = DateTime.Now;
            sessions.Save(session);
            return session.Id;
        }

        /// <summary>
        /// Null for an unknown or expired session; a valid session counts as used now.
        /// </summary>
        public IUser GetAuthorizedUser(Guid authSessionId)
        {
            IAuthSession session = Sessions.GetById(authSessionId);
            // Example: with a 30-minute lifespan the cutoff is 30 minutes ago. A session last used
            // 31 minutes ago is older and gives null, while one used 29 minutes ago passes. An
            // expired session is left stored.
            if (session == null || session.LastUsed < DateTime.Now.AddMinutes(-AuthorizationSessionLifeSpanMinutes))
                return null;
            session.LastUsed = DateTime.Now;
            Sessions.Save(session);
            return session.AuthorizedUser;
        }

        public void DemandPrivileges(Guid authSessionId, params string[] privilegeNames)
        {
            // Resolving the session through DemandUser throws for an unknown or expired id, and
            // refreshes LastUsed before any privilege is checked.
            DemandPrivileges(DemandUser(authSessionId), null, privilegeNames);
        }

        public void DemandPrivileges(IUser user, params string[] privileges)
        {
            DemandPrivileges(user, null, privileges);
        }

        public void DemandPrivileges(Guid authSessionId, params StandardPrivilege[] privileges)
        {
            DemandPrivileges(DemandUser(authSessionId), null, Names(privileges));
        }

        public void DemandPrivileges(IUser user, params StandardPrivilege[] privileges)
        {
            DemandPrivileges(user, null, Names(privileges));
        }

        public void DemandPrivileges(Guid authSessionId, Authorizor authorizor, params string[] privilegeNames)
        {
            DemandPrivileges(DemandUser(authSessionId), authorizor, privilegeNames);
        }

        public void DemandPrivileges(Guid authSessionId, Authorizor authorizor, params StandardPrivilege[] privileges)
        {
            DemandPrivileges(DemandUser(authSessionId), authorizor, Names(privileges));
        }

        public void DemandPrivileges(IUser user, Authorizor authorizor, params StandardPrivilege[] privileges)
        {
            DemandPrivileges(user, authorizor, Names(privileges));
        }

        /// <summary>
        /// The user's role must hold every named privilege (DemandPrivilegeMatch.ContainsAll), and
        /// the authorizor, when given, must agree as well.
        /// </summary>
        public void DemandPrivileges(IUser user, Authorizor authorizor, params string[] privileges)
        {
            if (user == null || user.Role == null)
                throw new SecurityException("The request is not authorized.");
            // Names are checked in the order given, and only the first missing one is reported. An
            // empty list passes this step.
            string missing = privileges.FirstOrDefault(name => !user.Role.DemandPrivilege(name));
            if (missing != null)
                throw new SecurityException("User " + user.Username + " lacks the privilege " + missing + ".");
            // The authorizor runs only after every privilege check has passed, and a false result
            // throws.
            if (authorizor != null && !authorizor())
                throw new SecurityException("User " + user.Username + " is not authorized for this request.");
        }

        public void EndAllUserSessions(IUser user)
        {
            Sessions.DeleteAllSessions(user);
        }

        public void EndAllUserSessions(Guid authSessionId)
        {
            IAuthSession session = Sessions.GetById(authSessionId);
            // Deletes every session of the session's user, including the given one. An unknown id
            // does nothing.
            if (session != null)
                Sessions.DeleteAllSessions(session.AuthorizedUser);
        }

        public void EndSession(Guid authSessionId)
        {
            IAuthSession session = Sessions.GetById(authSessionId);
            if (session != null)
                Sessions.Delete(session);
        }

        public void DemandAdminUser(Guid authSessionId)
        {
            IUser user = DemandUser(authSessionId);
            IRole admin = ApplicationContainer.Instance.ResolveConcrete<IRoleRepository>().GetFixedAdminRole();
            // Matching is by role id against the fixed admin role; without such a role no user
            // passes.
            if (admin == null || user.Role == null || user.Role.Id != admin.Id)
                throw new SecurityException("User " + user.Username + " is not an administrator.");
        }

        public void DemandUser(Guid authSessionId, string userName)
        {
            IUser user = DemandUser(authSessionId);
            // The comparison ignores case, so ADMIN and admin name the same user.
            if (!string.Equals(user.Username, userName, StringComparison.OrdinalIgnoreCase))
                throw new SecurityException("The session does not belong to user " + userName + ".");
        }

        private IUser DemandUser(Guid authSessionId)
        {
            IUser user = GetAuthorizedUser(authSessionId);
            if (user == null)
                throw new SecurityException("The session is unknown or has expired.");
            return user;
        }

        private static string[] Names(StandardPrivilege[] privileges)
        {
            // Each StandardPrivilege becomes its name through Privilege.GetStandardPrivilegeName,
            // so both overload families check the same strings.
            return privileges.Select(GetStandardPrivilegeName).ToArray();
        }

        private static IAuthSessionRepository Sessions
        {
            get { return ApplicationContainer.Instance.ResolveConcrete<IAuthSessionRepository>(); }
        }
    }
}
