namespace PufferFish.Core.DataModel.Entities {
    /// <summary>
    /// The kind of input used to answer a question.
    /// </summary>
    public enum MobileAnswerFormat {
        NUMERIC,
        ALPHA,
        LET_USER_CHOOSE_KEY_TYPE,
        SMS_TEXT_MESSAGING,
        // Names the Desktop code uses: the same formats under other names, then fractions only.
        DecimalAndFraction = NUMERIC,
        Letter = ALPHA,
        LetterOrFractionAndDecimal = LET_USER_CHOOSE_KEY_TYPE,
        Fraction = 4
    }
}
