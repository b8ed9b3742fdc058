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
        // Names the Desktop code uses: on the roster and expected, then allowed to join.
        ExpectedToJoin = Registered,
        AllowedToJoin = 5
    }
}
