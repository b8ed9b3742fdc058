/*
 * Declares sending a WebMessage to one connection id or to every student.
 */
namespace garviNo.Desktop
{
    using SteamPunkMessaging;

    public interface IWebSelfHost
    {
        void SendMessageToStudent(string connectionId, WebMessage msg);

        void SendMessageToAllStudents(WebMessage msg);
    }
}
