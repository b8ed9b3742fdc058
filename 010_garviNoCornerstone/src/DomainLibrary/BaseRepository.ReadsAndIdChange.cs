using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;
using garviNo.Cornerstone.DomainLibrary.Query;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// The reads each storage engine supplies, and the id change done through the native database.
    /// </summary>
    public abstract partial class BaseRepository<T>
    {
        public abstract T Create();

        public abstract T GetById(Guid id);

        /// <summary>
        /// Calls the handler with the entity, or null when none has the id.
        /// </summary>
        public virtual void GetByIdAsync(Guid id, RepositoryResultHandler<T> resultHandler)
        {
            resultHandler(GetById(id));
        }

        public abstract T GetShallowById(Guid id);

        public abstract T GetByUniqueProperty(string propertyName, object val);

        public abstract IEnumerable<T> GetByProperty(string propertyName, object val);

        public abstract IEnumerable<T> GetAll();

        public abstract IEnumerable<T> GetFiltered(ICollection<IDataFilter> filters, IList<ISortOrder> sorts);

        public abstract IEnumerable<T> GetShallowFiltered(ICollection<IDataFilter> filters, IList<ISortOrder> sorts, int maxNumberOfEntitiesToGet);

        /// <summary>
        /// Rewrites the id in this repository's table and in every column GetAssociations names,
        /// with constraints off while the rows disagree.
        /// </summary>
        public virtual void ChangeEntityId(Guid origId, Guid newId)
        {
            INativeDatabaseSupport nativeSupport = ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>();
            Dictionary<string, List<string>> associations = GetAssociations();
            List<string> tableNames = new List<string>(associations.Keys);
            tableNames.Add(TableName);

            nativeSupport.DisableConstraints(tableNames.ToArray());
            try
            {
                nativeSupport.ReplaceColumnIdValue(TableName, "Id", origId, newId);
                foreach (KeyValuePair<string, List<string>> association in associations)
                {
                    foreach (string columnName in association.Value)
                    {
                        nativeSupport.ReplaceColumnIdValue(association.Key, columnName, origId, newId);
                    }
                }
            }
            finally
            {
                nativeSupport.EnableConstraints(tableNames.ToArray());
            }
        }

        /// <summary>
        /// The current session as the engine's own session type.
        /// </summary>
        protected TSession GetSession<TSession>() where TSession : IPersistenceSession
        {
            return (TSession)GetSession();
        }
    }
}
