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
        // Names the Desktop code uses: the same kinds under other names, then kinds with no counterpart.
        MC = MultipleChoice,
        TF = TrueFalse,
        YN = YesNo,
        MixedMathMix = YesNo,
        FreeText = ShortAnswer,
        FreeResponse = ShortAnswer,
        NumericGroup = Numeric,
        NumericResponse = Numeric,
        Number = Numeric,
        MultipleResponse = MultipleSelect,
        MultipleChoiceMultipleSelect = MultipleSelect,
        LongAnswer = Essay,
        Review = Unsupported,
        Custom = 15,
        CustomMultipleChoice = Custom,
        AgreeDisagree = 16,
        Scaled1 = 17,
        Scaled2 = 18,
        Rating = 19,
        Multipart = 20
    }
}
