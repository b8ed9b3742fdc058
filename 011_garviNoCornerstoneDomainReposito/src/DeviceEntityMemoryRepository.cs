/*
 * Finds device entities through the generic MemoryRepository base. It returns either all of them,
 * or the first whose unique identifier or Vid and Pid pair matches. Each single lookup returns
 * null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
  public class DeviceEntityMemoryRepository : MemoryRepository<IDeviceEntity>, IDeviceEntityRepository
  {
    public IEnumerable<IDeviceEntity> GetDevices()
    {
      return GetAll();
    }

    public IDeviceEntity GetDeviceByUid(string uniqueIdentifier)
    {
      // String == compares ordinally and case-sensitively, and a null argument matches a device
      // whose UniqueIdentifier is null.
      return GetAll().Cast<IDeviceEntity>().Where(e => e.UniqueIdentifier == uniqueIdentifier).FirstOrDefault();
    }

    public IDeviceEntity GetDeviceByVidPid(int vid, int pid)
    {
      return GetAll().Cast<IDeviceEntity>().Where(e => e.Vid == vid && e.Pid == pid).FirstOrDefault();
    }
  }
} 
