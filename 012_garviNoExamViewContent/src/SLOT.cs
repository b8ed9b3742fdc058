namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Slot marker codes in equation text.
    /// </summary>
    public enum SLOT
    {
        EQ_ROW_SLOT = 21
    }
}
