/*
 * Three disconnect reasons; General comes first, so it is the default value.
 */
namespace SteamPunkMessaging
{
    using garviNo.Cornerstone.Messaging;

    public enum DisconnectReason
    {
        General,
        PadIdClaimed,
        Explicit
    }
}
