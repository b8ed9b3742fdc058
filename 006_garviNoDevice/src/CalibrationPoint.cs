/*
 * Holds one calibration point as a pair of integer coordinates, x and y.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.Device
{
    public struct CalibrationPoint
    {
        public int x;
        public int y;
    }
}
