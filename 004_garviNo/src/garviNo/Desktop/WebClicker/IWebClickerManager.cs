/*
 * Declares start and stop control plus a handler for incoming web messages.
 */
using SteamPunkMessaging;

namespace garviNo.Desktop.WebClicker
{
    public interface IWebClickerManager
    {
        void Start();
        void Stop();

        void HandleWebMessageReceived(WebMessage m);

        IWebSelfHost WebSelfHost { get; set; }
    }
}
