namespace PufferFish.Core.DataModel.Entities {
    /// <summary>
    /// Unknown and Unsupported are separate values at the end of the enumeration.
    /// </summary>
    public enum MobileQuestionType {
        MultipleChoice,
        MultipleSelect,
        Numeric,
        ShortAnswer,
        Sequence,
        TrueFalse,
        Survey,
        Essay,
        YesNo,
        Unknown,
        Unsupported
    }
}
