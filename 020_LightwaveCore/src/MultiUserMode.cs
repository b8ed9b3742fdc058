namespace Lightwave.Core
{
    /// <summary>
    /// Represents the MultiUser (MUL) modes that are being used in classroom
    /// </summary>
    public enum MultiUserMode
    {
        /// <summary>
        /// Multi-user not enabled
        /// </summary>
        None,

        /// <summary>
        /// One user
        /// </summary>
        OneUser,

        /// <summary>
        /// Two users
        /// </summary>
        TwoUsers,

        /// <summary>
        /// Four users
        /// </summary>
        FourUsers,
        // Names used by the desktop annotation code.
        NotConnected = None,
        SingleUser = None,
        Presenter = OneUser,
        DualView = TwoUsers,
        QuadView = FourUsers,
        /// <summary>
        /// Four users, each in a region of its own.
        /// </summary>
        FourWayView
    }
}
