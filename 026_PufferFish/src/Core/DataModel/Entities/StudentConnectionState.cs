namespace PufferFish.Core.DataModel.Entities {
    /// <summary>
    /// The order of these values is not the order in which a connection moves between them.
    /// </summary>
    public enum StudentConnectionState {
        Disconnecting,
        Registered,
        Connected,
        Disconnected,
        RemovedFromRoster,
        // Used by the Desktop code; no member above means the same.
        AllowedToJoin = 5
    }
}
