namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// The answer style of a question; scoring depends on it.
    /// </summary>
    public enum QuestionType
    {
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
        ConstructedResponse,
        Informative,
        Visual,
        PowerPoint,
        // Used by the Desktop code; no member above means the same.
        AgreeDisagree = 16,
        Scaled1 = 17,
        Scaled2 = 18,
        Rating = 19,
        Multipart = 20
    }
}
