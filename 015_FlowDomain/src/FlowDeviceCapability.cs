/*
 * Holds per-question-type flags that say which question kinds a device class can take, set from a
 * FlowDevicesCapabilities value by one of two ChangeCapability overloads. Both constructors route
 * through ChangeCapability, and later calls overwrite the flags and the stored capability in
 * place. A value other than vPad, Pulse or Ping updates the stored capability but leaves every
 * flag as it was.
 */
using garviNo.Cornerstone.Domain.Entities;

namespace FlowDomain
{
    public class FlowDeviceCapability
    {
        public bool Pulse;
        public bool vPad;
        public bool Ping;
        public bool TfQuestions, MaQuestions, McQuestions, StQuestions, NuQuestions, CoQuestions;
        /// <summary>
        /// Last capability passed in, kept in step with the flags by each ChangeCapability call.
        /// </summary>
        private FlowDevicesCapabilities capabilities;

        public FlowDeviceCapability()
        {
            // The field is still at its enum default here, so the flags set depend on which member
            // has value zero; if that member matches no case, all flags stay false.
            ChangeCapability(capabilities);
        }

        public FlowDeviceCapability(FlowDevicesCapabilities cap)
        {
            capabilities = cap;
            ChangeCapability(capabilities);
        }

        /// <summary>
        /// Unlike the one-argument overload, Co inverts CoQuestions for vPad.
        /// </summary>
        public void ChangeCapability(FlowDevicesCapabilities cap, bool Co)
        {
            capabilities = cap;
            switch (cap)
            {
                case FlowDevicesCapabilities.vPad:
                    TfQuestions = true;
                    MaQuestions = true;
                    McQuestions = true;
                    StQuestions = true;
                    NuQuestions = true;
                    // Example: vPad with Co true leaves CoQuestions false, while Co false sets it
                    // true, as the one-argument overload does.
                    CoQuestions = !Co;
                    break;
                case FlowDevicesCapabilities.Pulse:
                    TfQuestions = true;
                    MaQuestions = true;
                    McQuestions = true;
                    StQuestions = true;
                    NuQuestions = true;
                    CoQuestions = false;
                    break;
                // Ping sets only TfQuestions and McQuestions; the other four are cleared, so
                // switching from vPad or Pulse leaves none of them set.
                case FlowDevicesCapabilities.Ping:
                    TfQuestions = true;
                    McQuestions = true;
                    MaQuestions = false;
                    StQuestions = false;
                    NuQuestions = false;
                    CoQuestions = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the same flags as the two-argument overload with Co false.
        /// </summary>
        public void ChangeCapability(FlowDevicesCapabilities cap)
        {
            capabilities = cap;
            switch (cap)
            {
                case FlowDevicesCapabilities.vPad:
                    TfQuestions = true;
                    MaQuestions = true;
                    McQuestions = true;
                    StQuestions = true;
                    NuQuestions = true;
                    CoQuestions = true;
                    break;
                case FlowDevicesCapabilities.Pulse:
                    TfQuestions = true;
                    MaQuestions = true;
                    McQuestions = true;
                    StQuestions = true;
                    NuQuestions = true;
                    CoQuestions = false;
                    break;
                case FlowDevicesCapabilities.Ping:
                    TfQuestions = true;
                    MaQuestions = false;
                    McQuestions = true;
                    StQuestions = false;
                    NuQuestions = false;
                    CoQuestions = false;
                    break;
                default:
                    break;
            }
        }
    }
}
