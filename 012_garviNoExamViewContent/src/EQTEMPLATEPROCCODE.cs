namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Requests sent to a template procedure beside the EQ_TMSG_* messages (1 to 8).
    /// </summary>
    public enum EQTEMPLATEPROCCODE
    {
        EQREQUEST_FIRST_POSITION_FOR_FIRST_SLOT = 12,
        EQREQUEST_EMBELLISHMENT_DIMENSIONS = 13
    }
}
