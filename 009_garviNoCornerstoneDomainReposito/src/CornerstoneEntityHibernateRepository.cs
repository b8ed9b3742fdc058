using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// This provides the methods that allow CRUD operations on the 
    /// CornerstoneEntity entity.
    /// </summary>
    public class CornerstoneEntityHibernateRepository : CornerstoneHibernateRepository<ICornerstoneEntity>, ICornerstoneEntityRepository
    {

    }
}
