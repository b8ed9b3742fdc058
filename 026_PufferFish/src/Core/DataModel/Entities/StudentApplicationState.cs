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
        // Names the Desktop code uses: the same states under other names, then identity confirmed.
        None = Wait,
        WaitingForTeacher = ConstructedTeaching,
        Active = VerbalQuestion,
        SelfPacedTesting = SMA,
        Validated = 8
    }
}
