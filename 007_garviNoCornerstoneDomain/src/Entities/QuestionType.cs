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
        PowerPoint
    }
}
