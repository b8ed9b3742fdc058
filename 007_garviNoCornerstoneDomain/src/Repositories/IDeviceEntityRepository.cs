/*
 * Device storage with a listing call and single lookups by a unique identifier string or by an
 * integer vid and pid pair.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IDeviceEntityRepository : IEntityRepository, IRepository<IDeviceEntity>
    {
        IEnumerable<IDeviceEntity> GetDevices();
        IDeviceEntity GetDeviceByUid(string uniqueIdentifier);
        IDeviceEntity GetDeviceByVidPid(int vid, int pid);

        
    }
}
