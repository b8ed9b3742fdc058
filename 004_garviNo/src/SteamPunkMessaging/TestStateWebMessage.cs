namespace SteamPunkMessaging
{
    /// <summary>
    /// Message that will be shared with web students via SignalR and clickers to reflect whether a
    /// test is running or the session is just running.
    /// </summary>
    public class TestStateWebMessage : WebMessage
    {

        public TestStateWebMessage()
        {
            // Persistent, so a late-connecting client learns whether a test is running.
            this.IsPersistentState = true;
        }

        public bool IsTestRunning { get; set; }
    }
}
