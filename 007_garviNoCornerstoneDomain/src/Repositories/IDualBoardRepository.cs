/*
 * Dual board device storage that adds one call listing the stored devices.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IDualBoardRepository : IEntityRepository, IRepository<IDualBoardEntity>
    {
        IEnumerable<IDualBoardEntity> GetDevices();

    }
}
