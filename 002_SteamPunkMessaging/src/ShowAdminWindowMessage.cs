#region Using Directives

using garviNo.Cornerstone.Messaging;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// Carries no data; it tells the admin window to show itself.
    /// </summary>
    public class ShowAdminWindowMessage : Message
    {
    }
}
