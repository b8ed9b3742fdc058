/*
 * A user repository over the CornerstoneUser table. Reads switch entity validation off while they
 * run, and they eager-fetch Role, plus privileges and allowed organizations when the current
 * persistence session has LoadHeavyEntities set. The class also checks login passwords through the
 * container's hasher and resolves users from an authorization session id.
 */
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Hibernate;
using System;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class UserHibernateRepository:CornerstoneHibernateRepository<IUser>, IUserRepository
    {
        public UserHibernateRepository()
        {
            
        }

        public override string TableName
        {
        	get { return "CornerstoneUser"; }
        }

        public override IEnumerable<IUser> GetAll()
        {
            // Because this is an iterator, validation is switched off only when the caller starts
            // enumerating. The finally block restores it when enumeration completes or the
            // enumerator is disposed, so validation stays off for as long as the caller is
            // iterating.
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                var criteria = CreateCriteria();
                // Eager joins on collections such as Role.Privileges return one row per child, so
                // this transformer collapses those rows back to one User per user.
                criteria.SetResultTransformer(new DistinctRootEntityResultTransformer());
                DecorateCriteria(criteria);
                IList<User> users = criteria.List<User>();
                foreach (var user in users)
                {
                    yield return user;
                }
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        public IEnumerable<IUser> GetRecent(int numberOfMostRecentEntities)
        {
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                var criteria = CreateCriteria();
                criteria.SetResultTransformer(new DistinctRootEntityResultTransformer());
                DecorateCriteria(criteria);
                IList<User> users = criteria.List<User>();
                int count = 0;
                foreach (var user in users)
                {
                    yield return user;
                    // The whole list is loaded before any user is returned. The limit is checked
                    // after each yield, so a limit of 0 or less still yields the first user when
                    // one exists.
                    if (++count >= numberOfMostRecentEntities)
                        break;
                }
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        protected override void DecorateCriteria(ICriteria criteria)
        {
            //Fetch eagerly to reduce the number of queries
            var workspaceConfigProvider = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>();
            // When heavy entities are on, the role, its privileges and the allowed organizations
            // are fetched in one query. Otherwise only Role is fetched.
            if (workspaceConfigProvider.GetSession().LoadHeavyEntities)
            {
                criteria.SetFetchMode("Role", FetchMode.Eager);
                criteria.SetFetchMode("Role.Privileges", FetchMode.Eager);
                criteria.SetFetchMode("AllowedOrganizations", FetchMode.Eager);
            } else
            {
                criteria.SetFetchMode("Role", FetchMode.Eager);
            }
        }

        protected override string MungePropertyName(string propertyName)
        {
            // Sorting or filtering on RoleName becomes the association path Role.Name, and every
            // other name passes through unchanged.
            if (propertyName == "RoleName")
            {
                propertyName = "Role.Name";
            }
            return propertyName;
        }

        public IUser GetByUsername(string username)
        {
            return GetByUniqueProperty("Username", username);
        }

        public IUser GetByUsernameNoRestrictions(string username)
        {
            // This lookup builds its criteria without DecorateCriteria, so no eager fetches are
            // added. It returns null when no user has this username.
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                User user = null;
                var users = CreateCriteria()
                    .Add(Restrictions.Eq("Username", username))
                    .SetMaxResults(1)
                    .List<User>();
                if (users.Count > 0)
                {
                    user = users[0];
                }
                return user;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }
        public bool ValidateUser(string username, string password)
        {
            IUser user = GetByUsername(username);
            // An unknown username gives false without consulting the hasher.
            if (user != null)
            {
                var hasher = ApplicationContainer.Instance.ResolveConcrete<Cryptography.IHasher>();
                return hasher.CheckPassword(password, user.PasswordHash);
            }
            return false;
        }

        public IUser GetByAuthSessionId(Guid id)
        {
            // The user is looked up through the authorization manager, not through this
            // repository's queries.
            var authManager = ApplicationContainer.Instance.ResolveConcrete<IAuthorizationManager>();
            var user = authManager.GetAuthorizedUser(id);
            return user;
        }
    }
}
