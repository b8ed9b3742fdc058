/*
 * Connection state of a participant: Unknown is -1, so Connected is 0.
 */
namespace FlowDomain
{
    public enum FlowParticipantStatus
    {
        Unknown = -1,       //!< unknown
        Connected,          //!< Connected.
        Disconected         //!< Disconnected.
    }
}
