namespace garviNo.FlowUtils
{
    /// <summary>
    /// Supported Window Events. 
    /// Open
    /// Minimice
    /// Pin
    /// Maximice
    /// Restore
    /// Close
    /// Redimension
    /// </summary>
    public enum EventWindows
    {
        /// <summary>
        /// Window events the tool distinguishes. Member names are kept as spelled, since callers
        /// refer to them.
        /// </summary>
        Open, Minimice, Pin, Maximice, Restore, Close, Redimension, Move,
        // Names the Flow windows send beside the window actions above.
        None, Hide, End, Init, Preload, AdvancedModeOn, AdvancedModeOff, AdvancedModeTagOn, AssistedRegistryChange, HomeButtonClicked, Edit, EditQuestion, NewQuestion, Question, QuestionEnded, QuestionLaunchPage, Export, Select, Settings, OpenSettingsPanel, OpenSessionResults, OpenTestResults, ShowAbout, LicenseInfo, LockScreen, MainEnable, NoInformation, RosterLoading, LMSConnection, FlowMain, FlowTouchMain
    }
}
