/*
 * Implements a repository for entity type T entirely in memory, on top of BaseMemoryRepository's
 * sorted list and Id dictionary. Save gives a fresh Guid to entities that have none and stores
 * them. Delete removes an entity after its own CanDelete check, across linked repositories.
 * Queries scan the sorted list and read properties by reflection. GetFiltered applies every filter
 * with AND semantics, caching converted operands on the filter objects themselves, then sorts the
 * matches by the given sort orders. Update and Reload leave the store unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.Query;
using garviNo.Cornerstone.Utility;
using System.Data;

namespace garviNo.Cornerstone.Repositories
{
    public class MemoryRepository<T> : BaseMemoryRepository, IEntityRepository, IRepository<T>
        where T : IEntity
    {
        /// <summary>
        /// Caches a PropertyInfo per property name for filtering and sorting; it is filled on first
        /// use of each name and reused for every later entity.
        /// </summary>
        private Dictionary<string, PropertyInfo> propInfos = new Dictionary<string, PropertyInfo>();

        #region IRepository<T> Members

        public MemoryRepository()
        {
        }

        /// <summary>
        /// T must be resolvable from the application container. The new instance is initialised but
        /// not stored; Save adds it.
        /// </summary>
        public T Create()
        {
            T result = ApplicationContainer.Instance.ResolveConcrete<T>();
            result.InitializeNewInstance();
            return result;
        }

        private static object[] emptyObjectArray = new object[0];
        /// <summary>
        /// Static, so each closed MemoryRepository&lt;T&gt; type resolves its logger once, when the
        /// type is first used; the container must be configured by then.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(MemoryRepository<T>));

        /// <summary>
        /// Adds with propagation to linked repositories, but does not assign an Id or run CanSave.
        /// </summary>
        public void AddEntity(T entity)
        {
            base.AddEntity(entity);
        }

        public int Count
        {
            get { return allEntities.Count; }
        }

        /// <summary>
        /// CanSave throws with the entity's reasons joined one per line. Only entities with an
        /// empty Id are stored, after getting a new Guid, so saving an entity that already has an
        /// Id stores nothing here.
        /// </summary>
        public virtual void Save(T entity)
        {
            CanSave(entity);

            if( entity.Id == Guid.Empty )
            {
                entity.Id = Guid.NewGuid();
                AddEntity(entity);
            }
        } //Save

        public void Update(T entity)
        {
        } //Update

        /// <summary>
        /// If the entity vetoes deletion, an Exception is thrown whose message lists the reasons
        /// one per line. Otherwise the entity leaves this repository and every linked one.
        /// </summary>
        public void Delete(T entity)
        {
            List<string> nogoReasons;
            if( !entity.CanDelete(out nogoReasons) )
            {
                throw new Exception(nogoReasons.ToNewLineSeparatedString());
            }
            RemoveEntity(entity);
        }

        public void Reload(T entity)
        {
        }

        /// <summary>
        /// Returns default(T), which is null for reference types, when the Id is unknown.
        /// </summary>
        public T GetById(Guid id)
        {
            T ret = default(T);
            if (entities.ContainsKey(id))
            {
                IEntity o = entities[id];
                ret = (T)o;
            }
            return ret;
        }

        public T GetShallowById(Guid id)
        {
            return GetById(id);
        }

        /// <summary>
        /// Scans in sorted order and returns the first entity whose property equals val, where null
        /// matches null. The property is looked up on each candidate's runtime type, and a name
        /// missing there throws NullReferenceException. Returns default(T) when nothing matches.
        /// </summary>
        public T GetByUniqueProperty(string propertyName, object val)
        {
            T ret = default(T);
            foreach( IEntity e in allEntities )
            {
                T candidate = (T)e;
                if( candidate != null )
                {
                    PropertyInfo propInfo = candidate.GetType().GetProperty(propertyName);
                    object existingVal = propInfo.GetValue(candidate, emptyObjectArray);
                    if( existingVal == null && val == null )
                    {
                        ret = candidate;
                    }
                    else if( existingVal != null && val != null && existingVal.Equals(val) )
                    {
                        ret = candidate;
                    }
                }
                if( ret != null )
                {
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Runs lazily as the caller enumerates and yields every match in sorted order. Adding or
        /// removing entities during enumeration makes the list enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerable<T> GetByProperty(string propertyName, object val)
        {
            foreach( IEntity e in allEntities )
            {
                T candidate = (T)e;
                if( candidate != null )
                {
                    PropertyInfo propInfo = candidate.GetType().GetProperty(propertyName);
                    object existingVal = propInfo.GetValue(candidate, emptyObjectArray);
                    if( existingVal == null && val == null )
                    {
                        yield return candidate;
                    }
                    else if( existingVal != null && val != null && existingVal.Equals(val) )
                    {
                        yield return candidate;
                    }
                }
            }
        }

        /// <summary>
        /// Also lazy, with the same restriction on changing the repository mid-enumeration.
        /// </summary>
        public IEnumerable<T> GetAll()
        {
            foreach( IEntity e in allEntities )
            {
                yield return (T)e;
            }
        }

        public IEnumerable<T> GetShallowFiltered(ICollection<IDataFilter> filters, IList<ISortOrder> sorts,
                                          int maxNumberOfEntitiesToGet)
        {
            return GetFiltered(filters, sorts);
        }

        /// <summary>
        /// When the entity has no such property, logs an error and returns null, so a misspelt
        /// field behaves like a null value: IsNull passes it and most other operators reject it.
        /// </summary>
        private object GetPropertyValue(IEntity entity, string propName)
        {
            PropertyInfo inf = null;
            if (!propInfos.TryGetValue(propName, out inf))
            {
                inf = entity.GetType().GetProperty(propName);
                if (inf == null)
                {
                    log.Error("Failed to find property [" + propName + "] on entity [" + entity + "]");
                    return null;
                }
                propInfos[propName] = inf;
            }
            return inf.GetValue(entity, emptyObjectArray);
        }

        public IEnumerable<T> GetFiltered(ICollection<IDataFilter> filters, IList<ISortOrder> sorts)
        {
            return GetFiltered(allEntities, filters, sorts);
        }

        /// <summary>
        /// Each filter must be a DataFilter, because the loop casts to it. Operands are converted
        /// once, to the runtime type of the first non-null value seen, and kept in TmpValue1 and
        /// TmpValue2 on the filter. Reusing the same filter objects in a later query therefore
        /// reuses those converted values.
        /// </summary>
        public IEnumerable<T> GetFiltered(IEnumerable<IEntity> collection, ICollection<IDataFilter> filters, IList<ISortOrder> sorts)
        {
            List<T> ret = new List<T>();

            foreach (IEntity e in collection)
            {
                T candidate = (T)e;

                bool passedFilters = true;
                // Every filter must pass. A failed filter does not stop the loop, so later filters
                // still run, including their one-time conversions.
                foreach( DataFilter filter in filters )
                {
                    object val = GetPropertyValue(candidate, filter.FieldName);
                    // Inclusive range: with operands "10" and "20" on an int property, 10 and 20
                    // pass while 9 and 21 fail. A null or non-comparable value fails.
                    if( filter.Operator == Operator.BetweenInclusive )
                    {
                        IComparable com1 = val as IComparable;
                        if( com1 == null )
                        {
                            passedFilters = false;
                        }
                        else
                        {
                            if( filter.TmpValue1 == null )
                            {
                                // ChangeType targets the value's runtime type, such as Int32, and
                                // throws FormatException when the operand text does not parse as
                                // that type.
                                filter.TmpValue1 = Convert.ChangeType(filter.Operand1, val.GetType());
                            }
                            if( filter.TmpValue2 == null )
                            {
                                filter.TmpValue2 = Convert.ChangeType(filter.Operand2, val.GetType());
                            }

                            if( com1.CompareTo(filter.TmpValue1) < 0 || com1.CompareTo(filter.TmpValue2) > 0 )
                            {
                                passedFilters = false;
                            }
                        }
                    }
                    else if( filter.Operator == Operator.Contains )
                    {
                        // Matches on the value's ToString text with an ordinal, case-sensitive
                        // search.
                        if( val == null || !val.ToString().Contains(filter.Operand1) )
                        {
                            passedFilters = false;
                        }
                    }
                    else if( filter.Operator == Operator.Equal )
                    {
                        // The operand is converted only once a non-null value appears. A null
                        // value always fails Equal, so nulls are matched only by IsNull.
                        if( filter.TmpValue1 == null && val != null )
                        {
                            filter.TmpValue1 = Convert.ChangeType(filter.Operand1, val.GetType());
                        }
                        if( val == null || !val.Equals(filter.TmpValue1) )
                        {
                            passedFilters = false;
                        }
                    }
                    else if( filter.Operator == Operator.GreaterThan )
                    {
                        IComparable comp = val as IComparable;
                        if( comp == null )
                        {
                            passedFilters = false;
                        }
                        else
                        {
                            if( filter.TmpValue1 == null )
                            {
                                filter.TmpValue1 = Convert.ChangeType(filter.Operand1, val.GetType());
                            }
                            // GreaterThan rejects equality, where CompareTo returns 0, while
                            // GreaterThanOrEqual below accepts it.
                            if( comp.CompareTo(filter.TmpValue1) <= 0 )
                            {
                                passedFilters = false;
                            }
                        }
                    }
                    else if( filter.Operator == Operator.GreaterThanOrEqual )
                    {
                        IComparable comp = val as IComparable;
                        if( comp == null )
                        {
                            passedFilters = false;
                        }
                        else
                        {
                            if( filter.TmpValue1 == null )
                            {
                                filter.TmpValue1 = Convert.ChangeType(filter.Operand1, val.GetType());
                            }
                            if( comp.CompareTo(filter.TmpValue1) < 0 )
                            {
                                passedFilters = false;
                            }
                        }
                    }
                    else if( filter.Operator == Operator.InStringList )
                    {
                        if( filter.TmpValue1 == null )
                        {
                            // The comma list is split without trimming, so "a, b" holds " b" and
                            // does not match the value "b".
                            filter.TmpValue1 = new List<string>(filter.Operand1.ToString().Split(','));
                        }
                        if( val == null || !((List<string>)filter.TmpValue1).Contains(val.ToString()) )
                        {
                            passedFilters = false;
                        }
                    }
                    else if( filter.Operator == Operator.IsNotNull )
                    {
                        if( val == null )
                        {
                            passedFilters = false;
                        }
                    }
                    else if( filter.Operator == Operator.IsNull )
                    {
                        if( val != null )
                        {
                            passedFilters = false;
                        }
                    }
                    else if( filter.Operator == Operator.Length )
                    {
                        if( filter.TmpValue1 == null )
                        {
                            // Length operands are parsed as int once, and the value's ToString
                            // length is compared. For example, Length 3 passes both "abc" and the
                            // int 123.
                            filter.TmpValue1 = int.Parse(filter.Operand1);
                        }
                        if( val == null || val.ToString().Length != (int)filter.TmpValue1 )
                        {
                            passedFilters = false;
                        }
                    }
                    else if( filter.Operator == Operator.LengthGreaterThan )
                    {
                        if( filter.TmpValue1 == null )
                        {
                            filter.TmpValue1 = int.Parse(filter.Operand1);
                        }
                        if( val == null || val.ToString().Length <= (int)filter.TmpValue1 )
                        {
                            passedFilters = false;
                        }
                    }
                    else if( filter.Operator == Operator.LengthGreaterThanOrEqual )
                    {
                        if( filter.TmpValue1 == null )
                        {
                            filter.TmpValue1 = int.Parse(filter.Operand1);
                        }
                        if( val == null || val.ToString().Length < (int)filter.TmpValue1 )
                        {
                            passedFilters = false;
                        }
                    }
                    else if( filter.Operator == Operator.LengthLessThan )
                    {
                        if( filter.TmpValue1 == null )
                        {
                            filter.TmpValue1 = int.Parse(filter.Operand1);
                        }
                        if( val == null || val.ToString().Length >= (int)filter.TmpValue1 )
                        {
                            passedFilters = false;
                        }
                    }
                    else if( filter.Operator == Operator.LengthLessThanOrEqual )
                    {
                        if( filter.TmpValue1 == null )
                        {
                            filter.TmpValue1 = int.Parse(filter.Operand1);
                        }
                        if( val == null || val.ToString().Length > (int)filter.TmpValue1 )
                        {
                            passedFilters = false;
                        }
                    }
                    else if( filter.Operator == Operator.LessThan )
                    {
                        IComparable comp = val as IComparable;
                        if( comp == null )
                        {
                            passedFilters = false;
                        }
                        else
                        {
                            if( filter.TmpValue1 == null )
                            {
                                filter.TmpValue1 = Convert.ChangeType(filter.Operand1, val.GetType());
                            }
                            if( comp.CompareTo(filter.TmpValue1) >= 0 )
                            {
                                passedFilters = false;
                            }
                        }
                    }
                    else if( filter.Operator == Operator.LessThanOrEqual )
                    {
                        IComparable comp = val as IComparable;
                        if( comp == null )
                        {
                            passedFilters = false;
                        }
                        else
                        {
                            if( filter.TmpValue1 == null )
                            {
                                filter.TmpValue1 = Convert.ChangeType(filter.Operand1, val.GetType());
                            }
                            if( comp.CompareTo(filter.TmpValue1) > 0 )
                            {
                                passedFilters = false;
                            }
                        }
                    }
                    else if( filter.Operator == Operator.NotEqual )
                    {
                        // Converts the operand on every check instead of caching it. A null value
                        // fails, so nulls never count as not equal.
                        if( val == null || val.Equals(Convert.ChangeType(filter.Operand1, val.GetType())) )
                        {
                            passedFilters = false;
                        }
                    }
                    else
                    {
                        // An operator not handled above throws ArgumentException, ending the whole
                        // query.
                        throw new ArgumentException("Unknown filter operator");
                    }
                }
                if( passedFilters )
                {
                    ret.Add(candidate);
                }
            }

            // List.Sort is not stable, so entities that tie on every sort key may come out in any
            // order. With no sort orders, every pair compares equal.
            ret.Sort(delegate(T x, T y)
            {
                int comp = 0;

                foreach (ISortOrder sortOrder in sorts)
                {
                    object xval = GetPropertyValue(x, sortOrder.SortPropertyName);
                    object yval = GetPropertyValue(y, sortOrder.SortPropertyName);
                    // When xval is null, it sorts before a non-null yval. A non-null xval must
                    // implement IComparable, or the cast throws InvalidCastException. Descending
                    // order negates the result, and later sort orders only break ties.
                    comp = xval == null ? (yval == null ? 0 : -1) : ((IComparable)xval).CompareTo(yval);
                    if (!sortOrder.IsAscending)
                        comp = -comp;
                    if (comp != 0)
                        break;
                }
                return comp;
            });
            return ret;
        }

        private static void CanSave(T entity)
        {
            List<string> nogoReasons;
            if( !entity.CanSave(out nogoReasons) )
            {
                throw new Exception(nogoReasons.ToNewLineSeparatedString());
            }
        }

        /// <summary>
        /// Removes the entity under its current Id before changing it, because the dictionary
        /// removal is keyed on that Id, then re-adds it under the new one. Both steps reach linked
        /// repositories. An unknown origId does nothing.
        /// </summary>
        public virtual void ChangeEntityId(Guid origId, Guid newId)
        {
            IEntity ent = GetById(origId);
            if( ent != null )
            {
                RemoveEntity(ent);
                ent.Id = newId;
                base.AddEntity(ent);
            }
        }

        /// <summary>
        /// Cuts off anything after a comma and any dotted prefix, so "Ns.Student, Asm" becomes
        /// "Student". An ordinary Type.Name contains neither and is returned as is.
        /// </summary>
        public virtual string TableName
        {
            get
            {
                string nm = typeof(T).Name;
                if( nm.Contains(",") )
                {
                    nm = nm.Substring(0, nm.IndexOf(","));
                }
                if( nm.Contains(".") )
                {
                    nm = nm.Substring(nm.LastIndexOf(".") + 1);
                }
                return nm;
            }
        }

        public Dictionary<string, List<string>> GetAssociations()
        {
            //just return empty stuff for this
            return new Dictionary<string, List<string>>();
        }

        #endregion
    }
}
