namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// Fixed answers a device can send.
    /// </summary>
    public enum ResponseFixedChoice
    {
        MultipleChoiceA,
        MultipleChoiceB,
        MultipleChoiceC,
        MultipleChoiceD,
        MultipleChoiceE,
        MultipleChoiceF,
        True,
        False,
        Yes,
        No,
        Correct,
        Incorrect,
        // A constructed response, which has no fixed choice.
        ConstructedResponse
    }
}
