using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using NHibernate;
using NHibernate.Criterion;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.Query;
using NHibernate.Transform;

namespace garviNo.Cornerstone.Hibernate
{
    /// <summary>
    /// A repository implementation for the HibernateDataProvider.
    /// </summary>
    /// <typeparam name="T">The type of entity the repository is for.</typeparam>
    public class HibernateRepository<T> : BaseRepository<T>
        where T : IEntity
    {
        /// <summary>
        /// A static field in a generic class exists once per closed type T, so this caches the
        /// concrete class name resolved for this T only. It is set lazily without a lock, and
        /// concurrent first calls write the same value.
        /// </summary>
        private static string entityClassName;

        /// <summary>
        /// Field to hold reference to sessionManager.
        /// </summary>
        protected IPersistenceSessionManager sessionManager;
        
        /// <summary>
        /// Create a new instance of the IEntity implementation.
        /// </summary>
        /// <returns>A new instance of the IEntity implementation.</returns>
        public override T Create()
        {
            // The container supplies the concrete implementation of T, and InitializeNewInstance
            // must run before the entity is used.
            T result = ApplicationContainer.Instance.ResolveConcrete<T>();
            result.InitializeNewInstance();
            return result;
        }

        /// <summary>
        /// Saves an entity instance.
        /// </summary>
        /// <param name="entity">The entity instance to save.</param>
        public override void Save(T entity)
        {
            // The base implementation runs before the entity is handed to the NHibernate session.
            base.Save(entity);
            ((HibernateDatabaseSession)GetSession()).HibernateSession.Save(entity);
        }

        /// <summary>
        /// Deletes an entity instance.
        /// </summary>
        /// <param name="entity">The entity instance to delete.</param>        
        public override void Delete(T entity)
        {
            base.Delete(entity);
            ((HibernateDatabaseSession)GetSession()).HibernateSession.Delete(entity);
        }

        /// <summary>
        /// Gets an entity by ID.
        /// </summary>
        /// <param name="id">The ID of the entity.</param>
        /// <returns>An entity instance, or null if no entity with that ID is found.</returns>
        public override T GetById(Guid id)
        {
            // Validation mode is paired with EndValidationMode in finally, so the mode ends even
            // when the load throws.
            DomainLibrary.Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                T result = default(T);
                ISession session = ((HibernateDatabaseSession)ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().GetSession()).HibernateSession;
                // An instance is resolved only to learn its runtime type. session.Get by entity
                // name needs the mapped concrete class, not the type T.
                if (entityClassName == null)
                {
                    T firstResult = ApplicationContainer.Instance.ResolveConcrete<T>();
                    entityClassName = firstResult.GetType().FullName;
                }

                // Get returns null when no row has this id, and default(T) is then returned.
                object getResult = session.Get(entityClassName, id);
                if (getResult != null)
                {
                    result = (T)getResult;
                }

                return result;
            }
            finally
            {
                DomainLibrary.Entity.EndValidationMode();
            }
        }

        /// <summary>
        /// Gets an entity by ID and passes it to the result handler.
        /// </summary>
        /// <param name="id">The ID of the entity.</param>
        /// <param name="resultHandler">The handler to deal with the resulting entity, which is null if no entity with that ID is found.</param>
        public override void GetByIdAsync(Guid id, RepositoryResultHandler<T> resultHandler)
        {
            // Runs synchronously: the handler is called on the caller's thread before this method
            // returns.
            resultHandler(GetById(id));
        }

        /// <summary>
        /// Gets an entity by ID with only properties on the object itself loaded and none of its children.
        /// </summary>
        /// <param name="id">The ID of the entity.</param>
        /// <returns>An instance of T, or null if no entity with that ID is found.</returns>
        public override T GetShallowById(Guid id)
        {
            DomainLibrary.Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                T result = default(T);
                HibernateDatabaseSession hDbSession = (HibernateDatabaseSession)ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().GetSession();
                // The flag is set on the session returned by the session manager and stays false
                // after this call.
                hDbSession.LoadHeavyEntities = false;
                ISession session = hDbSession.HibernateSession;
                if (entityClassName == null)
                {
                    T firstResult = ApplicationContainer.Instance.ResolveConcrete<T>();
                    entityClassName = firstResult.GetType().FullName;
                }

                object getResult = session.Get(entityClassName, id);
                if (getResult != null)
                {
                    result = (T)getResult;
                }

                return result;
            }
            finally
            {
                DomainLibrary.Entity.EndValidationMode();
            }
        }

        /// <summary>
        /// Gets an entity instance by some property value that is expected to be unique.
        /// </summary>
        /// <param name="propertyName">The property to search on.</param>
        /// <param name="val">The value of the property.</param>
        /// <returns>An instance of T if a match is found, or null if there is no match.</returns>
        public override T GetByUniqueProperty(string propertyName, object val)
        {
            DomainLibrary.Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                T result = default(T);
                // With SetMaxResults(1), several matching rows yield one of them rather than an
                // error.
                IList<T> matches = CreateCriteria().Add(Restrictions.Eq(propertyName, val)).SetMaxResults(1).List<T>();
                if (matches.Count > 0)
                {
                    result = matches[0];
                }

                return result;
            }
            catch (Exception exception)
            {
                throw exception;
            }
            finally
            {
                DomainLibrary.Entity.EndValidationMode();
            }
        }

        /// <summary>
        /// Gets a list of entities based on a match for a property.
        /// </summary>
        /// <param name="propertyName">The name of the property to search on.</param>
        /// <param name="val">The value of the property to match.</param>
        /// <returns>A list of entities. This can be empty if there are no matching entities.</returns>        
        public override IEnumerable<T> GetByProperty(string propertyName, object val)
        {
            // This is an iterator, so nothing here runs, including BeginValidationMode and the
            // query, until enumeration starts. The finally block runs when enumeration ends or the
            // enumerator is disposed.
            DomainLibrary.Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                // The whole result list is loaded before the first entity is yielded.
                IList<T> matches = CreateCriteria().Add(Restrictions.Eq(propertyName, val)).List<T>();
                foreach (T entity in matches)
                {
                    yield return entity;
                }
            }
            finally
            {
                DomainLibrary.Entity.EndValidationMode();
            }
        }

        /// <summary>
        /// Gets all entities currently in the database. Be very cautious using this method on a repository that could contain a lot of entities.
        /// Consider using GetFiltered to apply data filters to the results.
        /// </summary>
        /// <returns>Instances of T.</returns>
        public override IEnumerable<T> GetAll()
        {
            // As an iterator, this begins validation mode only when enumeration starts, and loads
            // every row at that point.
            DomainLibrary.Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                foreach (T entity in CreateCriteria().List<T>())
                {
                    yield return entity;
                }
            }
            finally
            {
                DomainLibrary.Entity.EndValidationMode();
            }
        }

        /// <summary>
        /// Builds up sub-criteria for all specified filters and sorts.
        /// </summary>
        /// <param name="criteria">The parent criteria to extend.</param>
        /// <param name="filters">The filters.</param>
        /// <param name="sorts">The sorts.</param>
        protected void BuildSubCriteria(ICriteria criteria, ICollection<IDataFilter> filters, IList<ISortOrder> sorts)
        {
            // Joins are keyed by alias, which is the path segment plus "Alias", so each segment is
            // joined only once. A segment name reached by two different paths maps to whichever
            // join was created first.
            Dictionary<string,ICriteria> addedCriteria = new Dictionary<string,ICriteria>();
            List<string> queriedProperties = new List<string>();
            if (filters != null)
            {
                foreach (IDataFilter filter in filters)
                {
                    // Names are munged here because ApplyFilterAndSort munges filters and sorts
                    // the same way afterwards, so joins and restrictions see identical paths.
                    string name = MungePropertyName(filter.FieldName);
                    if (!queriedProperties.Contains(name))
                    {
                        queriedProperties.Add(name);
                    }
                }
            }

            if (sorts != null)
            {
                foreach (ISortOrder sort in sorts)
                {
                    string name = MungePropertyName(sort.SortPropertyName);
                    if (!queriedProperties.Contains(name))
                    {
                        queriedProperties.Add(name);
                    }
                }
            }

            foreach (string queriedProperty in queriedProperties)
            {
                if (queriedProperty.Contains("."))
                {
                    string[] queriedSubProperties = queriedProperty.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                    ICriteria currParent = criteria;
                    // The last segment is the property itself and is not joined. For example,
                    // "Vendor.Address.City" joins Vendor as VendorAlias, then Address under it as
                    // AddressAlias.
                    for (int i = 0; i < queriedSubProperties.Length - 1; i++)
                    {
                        string alias = queriedSubProperties[i] + "Alias";
                        if (addedCriteria.ContainsKey(alias))
                        {
                            currParent = addedCriteria[alias];
                        }
                        else
                        {
                            currParent = currParent.CreateCriteria(queriedSubProperties[i], alias);
                            addedCriteria[alias] = currParent;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a path to the alias of its last parent segment, matching BuildSubCriteria.
        /// "Vendor.Address.City" becomes "AddressAlias.City", "Vendor.Name" becomes
        /// "VendorAlias.Name", and a name without dots is returned unchanged.
        /// </summary>
        private string GetAliasedPropertyName(string unaliasedPropertyName)
        {
            string result = unaliasedPropertyName;
            if (result.Contains("."))
            {
                string propertyName = result.Substring(result.LastIndexOf(".") + 1);
                while (result.IndexOf(".") != result.LastIndexOf("."))
                {
                    result = result.Substring(result.IndexOf(".") + 1);
                }

                result = result.Substring(0, result.IndexOf("."));
                result = result + "Alias." + propertyName;
            }

            return result;
        }

        /// <summary>
        /// Gets a reference type object.
        /// </summary>
        /// <param name="referenceType">The type of entity.</param>
        /// <param name="id">The ID of the entity.</param>
        /// <returns>An instance of T, or null if no entity with that ID is found.</returns>
        protected virtual IEntity GetReferenceById(Type referenceType, Guid id)
        {
            // This base version yields null, so a filter on an IEntity-typed property compares
            // against null unless a subclass overrides this.
            return null;
        }

        /// <summary>
        /// Builds a where-clause restriction based on the specified filter.
        /// </summary>
        /// <param name="criteria">The parent criteria to add the restriction to.</param>
        /// <param name="filter">The filter to build the restriction from.</param>
        /// <returns>The AbstractCriterion that was applied.</returns>
        protected AbstractCriterion BuildRestriction(ICriteria criteria, IDataFilter filter)
        {
            // A dotted path finds no property on either type, so its operands stay as the raw
            // strings from the filter.
            System.Reflection.PropertyInfo propInfo = typeof(T).GetProperty(filter.FieldName);
            if (propInfo == null)
            {
                propInfo = typeof(IEntity).GetProperty(filter.FieldName);
            }

            object op1 = filter.Operand1;
            object op2 = filter.Operand2;
            ICollection opList = null;
            // The raw string list is the default. It is replaced with converted values below when
            // the property is found.
            if (filter.OperandStringList.Count > 0)
            {
                List<object> operandList = new List<object>();
                foreach (string str in filter.OperandStringList)
                {
                    operandList.Add(str);
                }

                opList = operandList;
            }

            DateTime? op1Time = null;
            DateTime? op2Time = null;
            if (propInfo != null)
            {
                if (!string.IsNullOrEmpty(filter.Operand1))
                {
                    if (propInfo.PropertyType == typeof(Guid))
                    {
                        op1 = new Guid(filter.Operand1);
                    }
                    else if (typeof(IEntity).IsAssignableFrom(propInfo.PropertyType))
                    {
                        op1 = GetReferenceById(propInfo.PropertyType, new Guid(filter.Operand1));
                    }
                    else
                    {
                        // The invariant culture makes numbers and dates parse the same regardless
                        // of the thread's culture.
                        op1 = Convert.ChangeType(filter.Operand1, propInfo.PropertyType, CultureInfo.InvariantCulture);
                    }
                }

                if (!string.IsNullOrEmpty(filter.Operand2))
                {
                    op2 = Convert.ChangeType(filter.Operand2, propInfo.PropertyType, CultureInfo.InvariantCulture);
                }

                if (filter.OperandStringList.Count > 0)
                {
                    List<object> operandList = new List<object>();
                    foreach (string str in filter.OperandStringList)
                    {
                        operandList.Add(Convert.ChangeType(str, propInfo.PropertyType, CultureInfo.InvariantCulture));
                    }

                    opList = operandList;
                }

                // Date handling below applies only when the property type converted an operand to
                // DateTime.
                op1Time = (op1 is DateTime) ? (DateTime?)op1 : null;
                op2Time = (op2 is DateTime) ? (DateTime?)op2 : null;
            }

            AbstractCriterion restriction = null;
            string propertyName = GetAliasedPropertyName(filter.FieldName);
            if (filter.Operator == Operator.Equal)
            {
                if (op1Time.HasValue)
                {
                    // Equality on a date matches the whole day, from midnight of that day through
                    // 23:59:59.999.
                    restriction = Restrictions.Between(propertyName, op1Time, op1Time.Value.AddDays(1).AddMilliseconds(-1));
                }
                else if (propertyName.EndsWith("Id") && op1 != null)
                {
                    restriction = Restrictions.Eq(propertyName, new Guid(op1.ToString()));
                }
                else
                {
                    restriction = Restrictions.Eq(propertyName, op1);
                }
            }
            else if (filter.Operator == Operator.NotEqual)
            {
                if (op1Time.HasValue)
                {
                    restriction = Restrictions.Not(Restrictions.Between(propertyName, op1Time, op1Time.Value.AddDays(1).AddMilliseconds(-1)));
                }
                else
                {
                    restriction = Restrictions.Not(Restrictions.Eq(propertyName, op1));
                }
            }
            else if (filter.Operator == Operator.GreaterThan)
            {
                if (op1Time.HasValue)
                {
                    // Greater-than on a date means a later day: it matches from midnight of the
                    // following day.
                    restriction = Restrictions.Ge(propertyName, op1Time.Value.AddDays(1));
                }
                else
                {
                    restriction = Restrictions.Gt(propertyName, op1);
                }
            }
            else if (filter.Operator == Operator.GreaterThanOrEqual)
            {
                restriction = Restrictions.Ge(propertyName, op1);
            }
            else if (filter.Operator == Operator.LessThan)
            {
                restriction = Restrictions.Lt(propertyName, op1);

            }
            else if (filter.Operator == Operator.LessThanOrEqual)
            {
                if (op1Time.HasValue)
                {
                    restriction = Restrictions.Lt(propertyName, op1Time.Value.AddDays(1).AddMilliseconds(-1));
                }
                else
                {
                    restriction = Restrictions.Le(propertyName, op1);
                }
            }
            else if (filter.Operator == Operator.BetweenInclusive)
            {
                if (op1Time.HasValue && op2Time.HasValue)
                {
                    // Only the upper bound is widened, to the last millisecond of op2's day. The
                    // lower bound is used as given.
                    restriction = Restrictions.Between(propertyName, op1Time, op2Time.Value.AddDays(1).AddMilliseconds(-1));
                }
                else
                {
                    restriction = Restrictions.Between(propertyName, op1, op2);
                }
            }
            else if (filter.Operator == Operator.Contains)
            {
                // op1 is wrapped in % on both sides, so it matches anywhere in the value.
                restriction = Restrictions.Like(propertyName, "%" + op1 + "%");
            }
            else if (filter.Operator == Operator.IsNotNull)
            {
                restriction = Restrictions.IsNotNull(propertyName);
            }
            else if (filter.Operator == Operator.IsNull)
            {
                restriction = Restrictions.IsNull(propertyName);
            }
            else if (filter.Operator == Operator.InStringList)
            {
                // No In clause is built for a null or empty list, and restriction stays null.
                if (opList != null && opList.Count > 0)
                {
                    restriction = Restrictions.In(propertyName, opList);
                }
            }
            else if (filter.Operator == Operator.Length)
            {
                // This and the following length operators compare the database length() of the
                // column with op1.
                restriction = Restrictions.Eq(Projections.SqlFunction("length", NHibernateUtil.Int32, Projections.Property(propertyName)), op1);
            }
            else if (filter.Operator == Operator.LengthGreaterThan)
            {
                restriction = Restrictions.Gt(Projections.SqlFunction("length", NHibernateUtil.Int32, Projections.Property(propertyName)), op1);
            }
            else if (filter.Operator == Operator.LengthGreaterThanOrEqual)
            {
                restriction = Restrictions.Ge(Projections.SqlFunction("length", NHibernateUtil.Int32, Projections.Property(propertyName)), op1);
            }
            else if (filter.Operator == Operator.LengthLessThan)
            {
                restriction = Restrictions.Lt(Projections.SqlFunction("length", NHibernateUtil.Int32, Projections.Property(propertyName)), op1);
            }
            else if (filter.Operator == Operator.LengthLessThanOrEqual)
            {
                restriction = Restrictions.Le(Projections.SqlFunction("length", NHibernateUtil.Int32, Projections.Property(propertyName)), op1);
            }
            else
            {
                // Any operator not handled above throws.
                throw new NotImplementedException();
            }

            if (restriction != null)
            {
                criteria.Add(restriction);
            }

            return restriction;
        }

        /// <summary>
        /// Builds an order clause based on the specified sort.
        /// </summary>
        /// <param name="criteria">The criteria to add the order to.</param>
        /// <param name="sort">The sort order to build an order from.</param>
        /// <returns>The Order object that was applied.</returns>
        protected Order BuildOrder(ICriteria criteria, ISortOrder sort)
        {
            string propertyName = GetAliasedPropertyName(sort.SortPropertyName);
            Order order = new Order(propertyName, sort.IsAscending);
            criteria.AddOrder(order);
            return order;
        }

        /// <summary>
        /// Replaces the property name in the supplied filter object with the munged name.
        /// </summary>
        /// <param name="filter">The filter to munge.</param>
        protected void MungeFilter(IDataFilter filter)
        {
            filter.FieldName = MungePropertyName(filter.FieldName);
        }

        /// <summary>
        /// Replaces the property name in the supplied sort object with the munged name.
        /// </summary>
        /// <param name="sort">The sort to munge.</param>
        protected void MungeSort(ISortOrder sort)
        {
            sort.SortPropertyName = MungePropertyName(sort.SortPropertyName);
        }

        /// <summary>
        /// Changes the name of the specified property before it is used in filters and sorts.
        /// This base implementation returns the property name it is supplied; override it to munge the property.
        /// </summary>
        /// <param name="propertyName">The original property name.</param>
        /// <returns>The munged property name.</returns>
        protected virtual string MungePropertyName(string propertyName)
        {
            return propertyName;
        }

        /// <summary>
        /// Decorates the query criteria with additional details for a single query result.
        /// </summary>
        /// <param name="criteria">The criteria to decorate.</param>
        protected virtual void DecorateCriteria(NHibernate.ICriteria criteria)
        {
        }

        /// <summary>
        /// Applies a filter AND sort to query criteria.
        /// </summary>
        /// <param name="criteria">The criteria to apply.</param>
        /// <param name="filters">The filters to apply.</param>
        /// <param name="sorts">The sorts to apply.</param>
        protected void ApplyFilterAndSort(ICriteria criteria, ICollection<IDataFilter> filters, IList<ISortOrder> sorts)
        {
            // Sub-criteria must be built first, so the aliases exist before restrictions and
            // orders refer to them.
            BuildSubCriteria(criteria, filters, sorts);
            if (filters != null)
            {
                foreach (IDataFilter filter in filters)
                {
                    // MungeFilter writes the munged name back into the caller's filter object.
                    MungeFilter(filter);
                    BuildRestriction(criteria, filter);
                }
            }

            if (sorts != null)
            {
                foreach (ISortOrder sort in sorts)
                {
                    MungeSort(sort);
                    BuildOrder(criteria, sort);
                }
            }
        }

        /// <summary>
        /// Gets all instances of an entity based on specified data filters. For instance, you might want to show a list of vendors
        /// where the name contains the string "bob", and sort the results by the vendor's name.
        /// </summary>
        /// <param name="filters">A collection of data filters to apply to the query.</param>
        /// <param name="sorts">A list of sort objects to apply to the query, which will be applied in order.</param>
        /// <param name="maxNumberOfEntitiesToGet">The maximum number of entities to retrieve.</param>
        /// <returns>Instances of T matching the filters and sorts.</returns>
        public override IEnumerable<T> GetShallowFiltered(ICollection<IDataFilter> filters, IList<ISortOrder> sorts, int maxNumberOfEntitiesToGet)
        {
            DomainLibrary.Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                // Passing false skips DecorateCriteria for shallow loads.
                ICriteria criteria = BuildFilteredCriteria(filters, sorts, false);
                // Zero or a negative value means no limit.
                if (maxNumberOfEntitiesToGet > 0)
                {
                    criteria.SetMaxResults(maxNumberOfEntitiesToGet);
                }

                foreach (T entity in criteria.List<T>())
                {
                    yield return entity;
                }
            }
            finally
            {
                DomainLibrary.Entity.EndValidationMode();
            }
        }

        /// <summary>
        /// Gets all instances of an entity based on specified data filters. For instance, you might want to show a list of vendors
        /// where the name contains the string "bob", and sort the results by the vendor's name.
        /// </summary>
        /// <param name="filters">A collection of data filters to apply to the query.</param>
        /// <param name="sorts">A list of sort objects to apply to the query, which will be applied in order.</param>
        /// <returns>Instances of T matching the filters and sorts.</returns>        
        public override IEnumerable<T> GetFiltered(ICollection<IDataFilter> filters, IList<ISortOrder> sorts)
        {
            // As an iterator, this builds and runs the query only when enumeration starts.
            DomainLibrary.Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                ICriteria criteria = BuildFilteredCriteria(filters, sorts);
                foreach (T entity in criteria.List<T>())
                {
                    yield return entity;
                }
            }
            finally
            {
                DomainLibrary.Entity.EndValidationMode();
            }
        }

        /// <summary>
        /// Builds a criteria based on the supplied filters and sorts; the criteria is decorated.
        /// </summary>
        /// <param name="filters">A collection of data filters to apply to the query.</param>
        /// <param name="sorts">A list of sort objects to apply to the query, which will be applied in order.</param>
        /// <returns>An ICriteria configured with the filters and sorts.</returns>
        protected ICriteria BuildFilteredCriteria(ICollection<IDataFilter> filters, IList<ISortOrder> sorts)
        {
            return BuildFilteredCriteria(filters, sorts, true);
        }

        /// <summary>
        /// Builds a criteria based on the supplied filters and sorts.
        /// </summary>
        /// <param name="filters">A collection of data filters to apply to the query.</param>
        /// <param name="sorts">A list of sort objects to apply to the query, which will be applied in order.</param>
        /// <param name="shouldDecorate">Whether or not the criteria should be decorated using DecorateCriteria.</param>
        /// <returns>An ICriteria configured with the filters and sorts.</returns>
        protected ICriteria BuildFilteredCriteria(ICollection<IDataFilter> filters, IList<ISortOrder> sorts, bool shouldDecorate)
        {
            ICriteria criteria = CreateCriteria();
            ApplyFilterAndSort(criteria, filters, sorts);

            if (shouldDecorate)
            {
                DecorateCriteria(criteria);
            }

            return criteria;
        }

        /// <summary>
        /// Creates a configured ICriteria object for the composite type.
        /// </summary>
        /// <returns>The ICriteria instance.</returns>
        protected virtual ICriteria CreateCriteria()
        {
            // The session manager is resolved once and kept for later calls.
            if (sessionManager == null)
            {
                sessionManager = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>();
            }

            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            // The criteria targets typeof(T) directly, unlike GetById, which looks up the resolved
            // concrete class name.
            ICriteria criteria = session.CreateCriteria(typeof(T));
            return criteria;
        }
    }
}
