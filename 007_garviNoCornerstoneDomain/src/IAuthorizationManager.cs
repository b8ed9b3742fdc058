using System;
using garviNo.Cornerstone.Domain.Entities;
using static garviNo.Cornerstone.Domain.Entities.Privilege;

namespace garviNo.Cornerstone.Domain
{
    /// <summary>
    /// An enumeration that details how the system verifies each specified demand privilege against a user's set of privileges.
    /// </summary>
    public enum DemandPrivilegeMatch
    {
        /// <summary>
        /// Indicates that all specified privileges must exist in a user's privilege set.
        /// </summary>
        ContainsAll,

        /// <summary>
        /// Indicates that only one of the specified privileges must exist in the user's privilege set.
        /// </summary>
        ContainsAny
    }

    /// <summary>
    /// Impelements authorization logic used to service authorization requests.
    /// </summary>
    public interface IAuthorizationManager
    {
        /// <summary>
        /// Attempts authentication based on the given credentials and returns an identifier
        /// that can be used to do secure work using the authenticated identity.
        /// </summary>
        /// <param name="username">The user's username.</param>
        /// <param name="password">The user's password in clear text.</param>
        /// <returns>A session identifier used to identify a user's security context within the system.</returns>
        Guid Authorize(string username, string password);

        /// <summary>
        /// Returns the user associated with the given session id.
        /// </summary>
        /// <param name="authSessionId">The session id in use by the user.</param>
        /// <returns>The user associated with the session id.</returns>
        IUser GetAuthorizedUser(Guid authSessionId);

        /// <summary>
        /// Gets an authorization session id for the given username without requiring seeding data.
        /// </summary>
        /// <param name="username">The username of the user to be authorized.</param>
        /// <returns>A valid auth session id.</returns>
        Guid GetAuthorization(string username);

        /// <summary>
        /// Gets/sets a reference to the application server's settings.
        /// </summary>
        IServerSettings ServerSettings { get; set; }

        /// <summary>
        /// Determines whether the user associated with the given session id has the privileges specified and whether an insufficient privilege exception is thrown when the requestor doesn't.
        /// By default, the privilege condition that is tested is that the user has a super set of the given privilege names (calls the DemandPrivileges overload that specifies DemandPrivilegeMatch.ContainsAll).
        /// </summary>
        /// <param name="authSessionId">The session id.</param>
        /// <param name="privilegeNames">The privilege names against which the condition is to be tested.</param>
        void DemandPrivileges(Guid authSessionId, params string[] privilegeNames);

        /// <summary>
        /// Determines whether the given user has the privileges specified and whether an insufficient privilege exception is thrown when the requestor doesn't.
        /// By default, the privilege condition that is tested is that the user has a super set of the given privilege names (calls the DemandPrivileges overload that specifies DemandPrivilegeMatch.ContainsAll).
        /// </summary>
        /// <param name="user">The user in question.</param>
        /// <param name="privileges">The privileges against which the condition is to be tested.</param>
        void DemandPrivileges(IUser user, params string[] privileges);

        /// <summary>
        /// Determines whether the user associated with the given session id has the privileges specified and whether an insufficient privilege exception is thrown when the requestor doesn't.
        /// By default, the privilege condition that is tested is that the user has a super set of the given privileges (calls the DemandPrivileges overload that specifies DemandPrivilegeMatch.ContainsAll).
        /// </summary>
        /// <param name="authSessionId">The session id in use by the requestor.</param>
        /// <param name="privileges">A set of Privilege objects, each representing a privilege condition to which the user should comply.</param>
        void DemandPrivileges(Guid authSessionId, params StandardPrivilege[] privileges);

        /// <summary>
        /// Determines whether the given user has the privileges specified and whether an insufficient privilege exception is thrown when the requestor doesn't.
        /// By default, the privilege condition that is tested is that the user has a super set of the given privileges (calls the DemandPrivileges overload that specifies DemandPrivilegeMatch.ContainsAll).
        /// </summary>
        /// <param name="user">The User in question.</param>
        /// <param name="privileges">A set of Privilege objects, each representing a privilege condition to which the user should comply.</param>
        void DemandPrivileges(IUser user, params StandardPrivilege[] privileges);

        /// <summary>
        /// Determines whether the user associated with the given session id has the privileges specified and whether an insufficient privilege exception is thrown when the user associated with the given session id doesn't.
        /// </summary>
        /// <param name="authSessionId">The session id in use by the requestor.</param>
        /// <param name="authorizor">The authorizor used during the lookup of the user's privileges.</param>
        /// <param name="privilegeNames">The privilege names against which the condition is to be tested.</param>
        void DemandPrivileges(Guid authSessionId, Authorizor authorizor, params string[] privilegeNames);

        /// <summary>
        /// Determines whether the given user has the privileges specified and whether an insufficient privilege exception is thrown when the given user doesn't.
        /// </summary>
        /// <param name="user">The user in question.</param>
        /// <param name="authorizor">The authorizor used during the lookup of the user's privileges.</param>
        /// <param name="privileges">The privileges against which the condition is to be tested.</param>
        void DemandPrivileges(IUser user, Authorizor authorizor, params string[] privileges);

        /// <summary>
        /// Determines whether the user associated with the given session id has the privileges specified and whether an insufficient privilege exception is thrown when the requestor doesn't.
        /// By default, the privilege condition that is tested is that the user has a super set of the given privileges (calls the DemandPrivileges overload that specifies DemandPrivilegeMatch.ContainsAll).
        /// </summary>
        /// <param name="authSessionId">The session id in use by the requestor.</param>
        /// <param name="authorizor">The Authorizor used during the lookup of the user's privileges.</param>
        /// <param name="privileges">A set of Privilege objects, each representing a privilege condition to which the user should comply.</param>
        void DemandPrivileges(Guid authSessionId, Authorizor authorizor, params StandardPrivilege[] privileges);

        /// <summary>
        /// Determines whether the given user has the privileges specified and whether an insufficient privilege exception is thrown when the requestor doesn't.
        /// By default, the privilege condition that is tested is that the user has a super set of the given privileges (calls the DemandPrivileges overload that specifies DemandPrivilegeMatch.ContainsAll).
        /// </summary>
        /// <param name="user">The User in question.</param>
        /// <param name="authorizor">The Authorizor used during the lookup of the user's privileges.</param>
        /// <param name="privileges">A set of Privilege objects, each representing a privilege condition to which the user should comply.</param>
        void DemandPrivileges(IUser user, Authorizor authorizor, params StandardPrivilege[] privileges);

        /// <summary>
        /// The time in minutes that an authorization session is valid after it has been used.
        /// </summary>
        int AuthorizationSessionLifeSpanMinutes { get; }
        /// <summary>
        /// Ends every session of the user, either given directly or found from the session id.
        /// </summary>
        void EndAllUserSessions(IUser user);
        void EndAllUserSessions(Guid authSessionId);
        /// <summary>
        /// Ends only the given session.
        /// </summary>
        void EndSession(Guid authSessionId);
        /// <summary>
        /// Determines whether the user associated with the given session id has the admin privilege specified and whether an insufficient privilege exception is thrown when the user associated with the given session id doesn't.
        /// </summary>
        /// <param name="authSessionId">The session id.</param>
        void DemandAdminUser(Guid authSessionId);
        /// <summary>
        /// Demands that the session belongs to the named user.
        /// </summary>
        void DemandUser(Guid authSessionId,string userName);
    }
}
