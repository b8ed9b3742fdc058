namespace PufferFish.Core.DataModel.Entities {
    /// <summary>
    /// Which screen the student application is showing.
    /// </summary>
    public enum StudentApplicationState {
        Wait,
        ConstructedTeaching,
        VerbalQuestion,
        SMA,
        MultiUser,
        Disconnect,
        TMAResults,
        SMAResults,
        // Used by the Desktop code; no member above means the same.
        Validated = 8
    }
}
