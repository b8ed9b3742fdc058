using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary.Query;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// Repositories are responsible for all CRUD operations against its entity type. Uses IPersistenceSession to execute persistence tier calls, and requires validation and business rules be enforced and succeed before making persistence layer call. Should emit events when entities are created, updated, and deleted. 
    /// </summary>
    public abstract partial class BaseRepository<T> : IEntityRepository, IRepository<T>
        where T : IEntity
    {
        static readonly ILog log;

        private IPersistenceSessionManager sessionManager = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>();
        
        /// <summary>
        /// ALWAYS ALWAYS ALWAYS create all persistent members in static field initializers and DO NOT write a constructor
        /// </summary>
        protected BaseRepository()
        {
        }

        /// <summary>
        /// Runs once per closed T. It resolves a T so that T can set up persistence. A failure is
        /// logged at Info level and not rethrown, so the repository stays usable.
        /// </summary>
        static BaseRepository()
        {
            log = ApplicationContainer .Instance
                                        .ResolveConcrete<ILogManager>()
                                        .GetLogger(typeof(BaseRepository<T>));

            try
            {
                T instanceT = ApplicationContainer.Instance.ResolveConcrete<T>();
                instanceT.InitializePersistence();
            }
            catch (Exception ex)
            {
                log.Info("Repository of " + typeof(T) + " is unable to build prototypes", ex);
            }
        }

        /// <summary>
        /// Returns the current persistence session, without any explicitly managed other management process having created a read only or read write session
        /// </summary>
        protected IPersistenceSession GetSession()
        {
            // Under the concurrent manager GetSession creates a session when none exists, so this
            // check only fails for managers that can return null.
            IPersistenceSession session = sessionManager.GetSession();
            if (session == null)
                throw new ArgumentNullException("Unable to perform database operation because no persistence session is currently active; consider doing this work within the context of a call to IPersistenceSessionFactory.DoTransactedWork");

            return session;
        }

        /// <summary>
        /// persist entity to database - apply validation and business rules before entity save
        /// </summary>
        public virtual void Save(T entity)
        {
            // Business rules are checked only on client hosts, and only while validation mode is
            // on. Schema generation turns it off, so seeding bypasses CanSave.
            if (ApplicationContainer.Instance.IsClient && Entity.CurrentDataEntryMode != DataEntryMode.Off)
            {
                // check business rules
                CanSave(entity);
            }
        }

        /// <summary>
        /// Updates the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        public virtual void Update(T entity)
        {
            throw new NotSupportedException("Update not supported.  Transactions should handle this");
        }

        /// <summary>
        /// remove entity from database
        /// </summary>
        public virtual void Delete(T entity)
        {
            List<string> errors;

            // A refused delete throws a plain Exception with the errors joined by newlines, not a
            // ValidationException as Save does.
            if (!entity.CanDelete(out errors))
                throw new Exception(errors.ToNewLineSeparatedString());
        }

        /// <summary>
        /// reloads the specified entity, but does not reload any children
        /// </summary>
        /// <param name="entity"></param>
        public virtual void Reload(T entity)
        {
            throw new NotSupportedException("Reload not supported");
        }

        /// <summary>
        /// make sure entity is ready to be saved and call whenever an entity save is going to occur to ensure business rules are enforced
        /// </summary>
        private static void CanSave(T entity)
        {
            List<string> errors;

            if (! entity.CanSave(out errors))
            {
                ValidationResult vr = new ValidationResult();
                // All rule errors are joined into one entry with an empty property name, so they
                // are not tied to any field.
                vr.AddError(string.Empty, errors.ToNewLineSeparatedString());

                throw new ValidationException(vr);
            }
        }

        /// <summary>
        /// indicates, for debugging purposes, which table in the database the repository uses for persistence
        /// </summary>
        public virtual string TableName
        {
            get 
            { 
                string typeName = typeof(T).Name;

                if ( typeName.Contains (",") ) 
                {
                    typeName = typeName.Substring (0, typeName.IndexOf (","));
                }

                if ( typeName.Contains (".") )
                {
                    typeName = typeName.Substring (typeName.LastIndexOf (".") + 1);
                }
                
                if ( typeName.StartsWith ("I") ) 
                {
                    typeName = typeName.Substring (1);
                }
                
                return typeName;
            }
        }

        public virtual Dictionary<string, List<string>> GetAssociations()
        {
            return new Dictionary<string, List<string>>();
        }
    }
}
