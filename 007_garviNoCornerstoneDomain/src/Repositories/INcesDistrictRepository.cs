using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Storage for NCES school districts.
    /// </summary>
    public interface INcesDistrictRepository : IEntityRepository, IRepository<INcesDistrict>
    {
    }
}
