using System;
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary.Query;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// The repository pattern allows us to create a common API to read and write to various storage solutions.  The key interface 
    /// in the Domain Model (implemented) pattern this library uses is IPersistenceSession, which is wrapped by the low level IRepository
    /// APIs to work with a PersistenceSession.  IRepository is at the appropriate level to support development of Commands (services) that
    /// end up using it to round out all the serivice and test cases we need for the system to be robust, flexible, and feature complete.
    /// </summary>
    public interface IRepository<T> : IEntityRepository where T: IEntity
    {
        /// <summary>
        /// The object is returned by reference, so the repository must be an actual PersistenceSession, not an inproc cache of a session.
        /// </summary>
        /// <returns></returns>
        T Create();

        /// <summary>
        /// If it is a new entity, this creates it, otherwise it updates the existing entity located by Id.
        /// </summary>
        /// <param name="entity"></param>
        void Save(T entity);

        /// <summary>
        /// Update or Logically delete, regardless of whether it is new or existing.
        /// </summary>
        /// <param name="entity"></param>
        void Update(T entity);

        /// <summary>
        /// Logically delete, regardless of whether it is new or existing.
        /// </summary>
        /// <param name="entity"></param>
        void Delete(T entity);

        /// <param name="entity"></param>
        void Reload(T entity);

        /// <summary>
        /// Retrieves an entity from the data source and builds all the references between it and other entities so that we have a tree structure starting
        /// at it and working and branching down to all sub-entities, and branches off of them and down until we reach the end of the trees.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        T GetById(Guid id);

	    /// <summary>
	    /// Gets an entity with the objects properties but not it's children or parents.
	    /// </summary>
	    /// <param name="id">The id of the object to retrive</param>
	    /// <returns>An instance of the object</returns>
	    T GetShallowById(Guid id);

        /// <summary>
        /// Retrieves an entity from the data source or from the in-process cache of previously accessed objects (which are uniquely identified) based on
        /// a unique property (within the data source implementation).
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        T GetByUniqueProperty(string propertyName, object val);

        /// <summary>
        /// Returns a set of entities which has a property with a particular value, loading all objects which link to it, cache style.  Note that the returned
        /// collection of entities may popoulate in place if called from any number of repositories, so the outer loop is not garanteed to read all 
        /// elements of the result.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        IEnumerable<T> GetByProperty(string propertyName, object val);

        /// <summary>
        /// Typically only used in testing.
        /// </summary>
        /// <returns></returns>
        IEnumerable<T> GetAll();

	    /// <summary>
		/// Get all objects corresponding to the filters with the sort.  Note: you may run out of heap when the number of objects for this type is too large.
		/// In these cases, you'll have to make a filter and apply to pieces of the data set.
		/// </summary>
		/// <param name="filters"></param>
		/// <param name="sorts"></param>
		/// <returns></returns>
		IEnumerable<T> GetFiltered(ICollection<IDataFilter> filters, IList<ISortOrder> sorts);

	    /// <summary>
	    /// Get all objects corresponding to the filters with the sort.  Note: you may run out of heap when the number of objects for this type is too large.
	    /// In these cases, you'll have to make a filter and apply to pieces of the data set.  The Ids only will be populated on these objects.
	    /// </summary>
	    /// <param name="filters"></param>
	    /// <param name="sorts"></param>
		/// <param name="maxNumberOfEntitiesToGet">The maximum number of entities to actually return</param>
	    /// <returns></returns>
	    IEnumerable<T> GetShallowFiltered(ICollection<IDataFilter> filters, IList<ISortOrder> sorts, int maxNumberOfEntitiesToGet);
	}
}
