#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// Disconnecting comes first and Disconnected follows.
    /// </summary>
    public enum DisconnectionState
    {
        Disconnecting,
        Disconnected,
        /// <summary>
        /// Why a student left: a web student unjoined, was removed by the teacher, or a tablet asked to leave.
        /// </summary>
        Unjoined,
        Kicked,
        RequestipadDisconnect,
        Disconnect = Disconnecting,
        StudentDeviceDisconnected = Disconnected
    }

    /// <summary>
    /// Reports a student leaving a session.
    /// </summary>
    public class StudentDisconnectMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public System.Guid TeachingSessionStudentId { get; set; }

        public DisconnectionState State { get; set; }

        #endregion
    }
}
