using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Hibernate Repository that all repositories can inherit from. This is useful for setting 
    /// up repository interfaces that can apply to all repositories.
    /// </summary>
    public class CornerstoneHibernateRepository<T> : HibernateRepository<T> where T : IEntity
    {

    }
}
