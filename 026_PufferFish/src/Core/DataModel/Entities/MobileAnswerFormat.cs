namespace PufferFish.Core.DataModel.Entities {
    /// <summary>
    /// The kind of input used to answer a question.
    /// </summary>
    public enum MobileAnswerFormat {
        NUMERIC,
        ALPHA,
        LET_USER_CHOOSE_KEY_TYPE,
        SMS_TEXT_MESSAGING,
        // Used by the Desktop code; no member above means the same.
        Fraction = 4
    }
}
