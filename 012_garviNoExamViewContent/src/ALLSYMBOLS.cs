namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Symbol group codes that may stand in equation text.
    /// </summary>
    public enum ALLSYMBOLS
    {
        PUNCTUATION = 20
    }
}
