namespace FlowDomain
{
    /// <summary>
    /// Order differs from FlowDeviceType, so the two cannot be converted by numeric value.
    /// </summary>
    public enum FlowDevicesCapabilities
    {
        /// <summary>
        /// The default 0 is vPad, not Unknown.
        /// </summary>
        Unknown = -1,
        vPad,                   //!< SNG Wireless Communications vPad Device.
        Pulse,                  //!< Information Station Specialists Pulse.
        Ping,                   //!< Daisy Interactive.
        MobiView,               //!< garviNo MobiView.
        CPS,                    //!< Classroom Performance System.
        Hitt,
        TurningTech,
        Cpsrf,
        Cpsir,
        Prs,
        vPad2,
        Other
    }
}
