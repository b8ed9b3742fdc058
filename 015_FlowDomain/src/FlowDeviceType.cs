namespace FlowDomain
{
    /// <summary>
    /// Unlike FlowDevicesCapabilities, 0 here is CPS.
    /// </summary>
    public enum FlowDeviceType
    {
        Unknown = -1,   //!< unknown
        CPS,            //!< Classroom Performance System.
        vPad,           //!< SNG Wireless Communications vPad Device.
        Ping,           //!< Daisy Interactive.
        MobiView,       //!< garviNo MobiView.
        Pulse,          //!< Information Station Specialists Pulse.
        Hitt,
        TurningTech,
        Cpsrf,
        Cpsir,
        Prs,
        vPad2,
        Other,
        FOCUS_SENMATIC,
        EIBEAM_UID
    }
}
