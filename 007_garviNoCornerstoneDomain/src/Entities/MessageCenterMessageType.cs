/*
 * Fifteen message kinds with implicit values 0 to 14; the default value is UserMustRegister, so an
 * unset field reads as that kind.
 */
namespace garviNo.Cornerstone.Domain.Entities
{
    public enum MessageCenterMessageType
    {
        UserMustRegister,
        UserMustActivate,
        ProductExpiry,
        ProductHasExpired,
        SoftwareUpdate,
        Mobi360Update,
        Mobi360HubUpdate,
        Pulse360HandsetUpdate,
        Pulse360ReceiverUpdate,
        DualBoardUpdate,
        MobiKwikUpdate,
        MobiLearnerUpdate,
        MobiViewUpdate,
        MobiViewRfHubUpdate,
        StandardsUpdate
        
    }
}
