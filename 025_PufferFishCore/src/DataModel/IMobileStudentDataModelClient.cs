/*
 * Extends the device transceiver contract with read-only access to a student entity.
 */
using PufferFish.Core.DataModel.Entities;
using garviNo.Device;

namespace PufferFish.Core.DataModel
{
    public interface IMobileStudentDataModelClient : IDeviceTransceiver
    {
        StudentEntity StudentData { get; }
    }
}
