/*
 * Names the device kinds a transceiver can be, numbered from 0 in declaration order. The explicit
 * 2 on MobiFishUSB equals its position, so appending keeps existing numbers, while inserting
 * shifts every later member.
 */
namespace garviNo.Device
{
    public enum DeviceSubType
    {
        Unknown,
        MobiRFHub,
        MobiFishUSB = 2,
        PulseReceiver,
        MobiFish,

        MobiKwikLearnerUSBDevice,
        MobiKwik,
        MobiLearner,
        Pulse,
        Spark,

        DualBoard,
        DualBoardUSBDevice,
        DualBoardSecondary,

        MobiView,
        MobiViewUSB,

        iFish,
        Pulse360Receiver,
        Pulse360,
        Spark360,

        MobiViewRFHub,

        SoftMobiLearner,
        // Receivers and handsets the desktop status bar and session controller name.
        HandsetLink,
        WarnerXP,
        Synchronous,
        Asynchronous
    }
}
