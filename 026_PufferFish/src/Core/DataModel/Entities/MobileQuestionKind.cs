namespace PufferFish.Core.DataModel.Entities {
    /// <summary>
    /// Unknown is the first value, so it is the default.
    /// </summary>
    public enum MobileQuestionKind {
        Unknown,
        ExamView,
        // Names the Desktop code uses for the same kinds.
        Regular = Unknown,
        HandHelds = ExamView
    }
}
