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
        Unsupported,
        // Used by the Desktop code; no member above means the same.
        AgreeOrDisagree = 11,
        Scaled1 = 13,
        Scaled2 = 14,
        Rating = 15,
        MultiPart = 16
    }
}
