/*
 * Extends the device contract with nine calibration points, numbered 0 through 8, each an integer
 * X and Y pair. DualBoardEntity implements it by keeping each coordinate in its own field.
 */
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IDualBoardEntity : IEntity, IDeviceEntity
    {
        int CalibrationPoint0X { get; set; }
        int CalibrationPoint0Y { get; set; }
        int CalibrationPoint1X { get; set; }
        int CalibrationPoint1Y { get; set; }
        int CalibrationPoint2X { get; set; }
        int CalibrationPoint2Y { get; set; }
        int CalibrationPoint3X { get; set; }
        int CalibrationPoint3Y { get; set; }
        int CalibrationPoint4X { get; set; }
        int CalibrationPoint4Y { get; set; }
        int CalibrationPoint5X { get; set; }
        int CalibrationPoint5Y { get; set; }
        int CalibrationPoint6X { get; set; }
        int CalibrationPoint6Y { get; set; }
        int CalibrationPoint7X { get; set; }
        int CalibrationPoint7Y { get; set; }
        int CalibrationPoint8X { get; set; }
        int CalibrationPoint8Y { get; set; }
    }
}
