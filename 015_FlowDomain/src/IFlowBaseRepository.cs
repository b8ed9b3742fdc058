namespace FlowDomain
{
    using System;
    using System.Collections.Generic;
    using garviNo.Cornerstone.DomainLibrary;

    /// <summary>
    /// In-process store of one entity type, kept by Id for the life of the application.
    /// </summary>
    public interface IFlowBaseRepository<T> where T : IEntity
    {
        void Save(T entity);

        void Delete(T entity);

        T GetById(Guid id);

        IEnumerable<T> GetAll();
    }
}
