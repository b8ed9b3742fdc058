/*
 * Declares start and show calls plus an asynchronous session-code request paired with a string
 * event.
 */
namespace garviNo.Desktop
{
    using System;

    public interface ISessionControlManager
    {
        void GetSessionCodeAsync();
        void Start();
        event Action<string> OnSessionCodeReceived;
        void ShowSessionControl();
    }
}
