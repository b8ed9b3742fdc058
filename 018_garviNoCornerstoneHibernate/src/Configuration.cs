using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NHibernate;
using NHibernate.Id;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Hibernate
{
    #region Persistence Implementation

    /// <summary>
    /// Assembly attribute that marks an assembly as containing HBM files. 
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class HibernatePersistenceAssembly : Attribute
    {
    }

    /// <summary>
    /// Generates a guid comb identifier.
    /// </summary>
    public class CornerstoneGuidCombGenerator : IIdentifierGenerator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CornerstoneGuidCombGenerator"/> class.
        /// </summary>
        public CornerstoneGuidCombGenerator()
        {
        }

        /// <summary>
        /// Generates an identifier.
        /// </summary>
        /// <param name="session">The session attempting to save the entity.</param>
        /// <param name="obj">The entity object itself.</param>
        public object Generate(NHibernate.Engine.ISessionImplementor session, object obj)
        {
            // The comb guid is returned in its string form, so this generator suits only
            // identifiers mapped as strings.
            return new GuidCombGenerator().Generate(session, obj).ToString();
        }

        public Task<object> GenerateAsync(NHibernate.Engine.ISessionImplementor session, object obj, CancellationToken cancellationToken)
        {
            return Task.FromResult(Generate(session, obj));
        }
    }

    /// <summary>
    /// Generates a GUID comb ID for an entity if it hasn't already been assigned.
    /// </summary>
    public class EntityIdGenerator : IIdentifierGenerator
    {
        private GuidCombGenerator guidGenerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityIdGenerator" /> class.
        /// </summary>
        public EntityIdGenerator()
        {
            guidGenerator = new GuidCombGenerator();
        }

        /// <summary>
        /// Generates an identifier.
        /// </summary>
        /// <param name="session">The session attempting to save the entity.</param>
        /// <param name="obj">The entity object itself.</param>
        public object Generate(NHibernate.Engine.ISessionImplementor session, object obj)
        {
            object result = null;
            // Objects that are not IEntity always get a fresh comb guid.
            IEntity entity = obj as IEntity;
            if (entity == null)
            {
                result = guidGenerator.Generate(session, obj);
            }
            else
            {
                // Guid.Empty here means no predetermined id was set, so a new comb guid is
                // generated. Otherwise the predetermined id wins.
                Guid id = DomainLibrary.Entity.ConsumePredeterminedId(entity);
                if (id == Guid.Empty)
                {
                    // Both branches return a boxed Guid, so this generator suits identifiers
                    // mapped as Guid.
                    result = (Guid)guidGenerator.Generate(session, obj);
                }
                else
                {
                    result = id;
                }
            }

            return result;
        }

        public Task<object> GenerateAsync(NHibernate.Engine.ISessionImplementor session, object obj, CancellationToken cancellationToken)
        {
            return Task.FromResult(Generate(session, obj));
        }
    }

    /// <summary>
    /// Validates entities before they are saved and updates their ModifiedTime.
    /// </summary>
    public class EntityInterceptor : EmptyInterceptor
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(EntityInterceptor));

        /// <summary>
        /// Holds entries only for threads that turned sync off. A missing entry means sync is on.
        /// An entry stays until that same thread sets the flag back to true.
        /// </summary>
        private static Dictionary<Thread, bool> syncEnabled = new Dictionary<Thread, bool>();

        /// <summary>
        /// Gets or sets whether syncing is enabled on the current thread.
        /// </summary>
        public static bool IsSyncEnabled
        {
            get
            {
                bool result = true;
                // Dictionary is not thread-safe, and every thread reads and writes this shared
                // instance, so all access goes through this lock.
                lock (syncEnabled)
                {
                    if (syncEnabled.ContainsKey(Thread.CurrentThread))
                    {
                        result = syncEnabled[Thread.CurrentThread];
                    }
                }

                return result;
            }

            set
            {
                lock (syncEnabled)
                {
                    // Setting true removes the entry instead of storing true, which keeps the
                    // dictionary limited to threads with sync disabled.
                    if (!value)
                    {
                        syncEnabled[Thread.CurrentThread] = false;
                    }
                    else
                    {
                        syncEnabled.Remove(Thread.CurrentThread);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the current number of sync enabled trackers
        /// </summary>
        public static int NumberOfSyncEnabledTrackers
        {
            get
            {
                int result = 0;
                lock (syncEnabled)
                {
                    // Counts dictionary entries, and entries exist only for threads that set
                    // IsSyncEnabled to false.
                    result = syncEnabled.Count;
                }

                return result;
            }
        }

        /// <summary>
        /// Validates an entity using its CanSave method.
        /// </summary>
        /// <param name="entity">An IEntity instance to validate.</param>
        private void ValidateEntity(IEntity entity)
        {
            List<string> strErr;
            // Only the error list decides the outcome. A null or empty list lets the save proceed.
            entity.CanSave(out strErr);
            if ((strErr != null) && (strErr.Count > 0))
            {
                // All messages are joined one per line into a single exception. Throwing it from
                // the interceptor stops the save.
                ValidationException vex = new ValidationException(strErr.ToNewLineSeparatedString());
                throw vex;
            }
        }

        /// <summary>
        /// Executes when an entity is updated.
        /// </summary>
        /// <param name="entity">The entity being saved.</param>
        /// <param name="id">The Id of the entity being saved.</param>
        /// <param name="currentState">The current state.</param>
        /// <param name="previousState">The previous state.</param>
        /// <param name="propertyNames">The property names.</param>
        /// <param name="types">The property types.</param>
        /// <returns>
        /// true if the user modified the <tt>currentState</tt>
        /// in any way.
        /// </returns>
        public override bool OnFlushDirty(object entity, object id, object[] currentState, object[] previousState, string[] propertyNames, NHibernate.Type.IType[] types)
        {
            bool result = false;

            IEntity mdEntity = entity as IEntity;
            if (mdEntity != null)
            {
                // Validation runs before the timestamp is set, so a rejected entity has its state
                // left untouched.
                ValidateEntity(mdEntity);
                // Returning true tells NHibernate that currentState was changed, so the new
                // ModifiedTime is written in the update.
                result = this.UpdateState(mdEntity, currentState, propertyNames);
            }

            return result;
        }

        /// <summary>
        /// Executes when an entity is saved.
        /// </summary>
        /// <param name="entity">The entity being saved.</param>
        /// <param name="id">The Id of the entity being saved.</param>
        /// <param name="state">The state.</param>
        /// <param name="propertyNames">The property names.</param>
        /// <param name="types">The property types.</param>
        /// <returns>
        /// true if the <tt>state</tt> was modified.
        /// </returns>
        public override bool OnSave(object entity, object id, object[] state, string[] propertyNames, NHibernate.Type.IType[] types)
        {
            bool result = false;

            IEntity mdEntity = entity as IEntity;
            if (mdEntity != null)
            {
                ValidateEntity(mdEntity);
                // Same rule on insert: validate first, then stamp ModifiedTime into the state that
                // will be inserted.
                result = this.UpdateState(mdEntity, state, propertyNames);
            }

            return result;
        }

        private bool UpdateState(IEntity entity, object[] state, string[] propertyNames)
        {
            bool result = false;
            try
            {
                // Entities without a ModifiedTime property still save normally, and false is
                // returned because nothing changed.
                if (Array.IndexOf(propertyNames, "ModifiedTime") != -1)
                {
                    // The array index matches the property name's position, so only the
                    // ModifiedTime slot is overwritten, with local time.
                    state[Array.IndexOf(propertyNames, "ModifiedTime")] = DateTime.Now;
                    result = true;
                }
            }
            catch (Exception e)
            {
                // A failure to stamp is logged and swallowed. The save continues with the old
                // value, and false is returned.
                log.Error("Failed to update ModifiedTime on entity " + entity + ": " + e);
            }

            return result;
        }
    }

    /// <summary>
    /// Log source for the Hibernate repository.
    /// </summary>
    public class HibernateRepositoryLogSource
    {
    }

    /// <summary>
    /// A database manager for Hibernate.
    /// </summary>
    public class HibernateDatabaseManager : BaseDatabaseManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HibernateDatabaseManager"/> class.
        /// </summary>
        public HibernateDatabaseManager()
        {
        }

        public override void GenerateSchema(bool createTestData)
        {
            // Order matters: pre-generate tasks, then the NHibernate schema from the current
            // session, then the base step with createTestData. The session must be a
            // HibernateDatabaseSession or the cast throws InvalidCastException.
            ExecutePreGenerateSchemaTasks();
            ((HibernateDatabaseSession)ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().GetSession()).GenerateSchema();

            base.GenerateSchema(createTestData);
        }

        public override void UpdateSchema()
        {
            ((HibernateDatabaseSession)ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().GetSession()).UpdateSchema();
            // The NHibernate schema update runs before the base update step.
            base.UpdateSchema();
        }

        public override void InitializeDomain()
        {
            base.InitializeDomain();
        }
    }
    #endregion
}
