namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Result kinds reported by the expression parser.
    /// </summary>
    public enum VariableDataType
    {
        TYPE_NUMBER = 1,
        TYPE_STRING = 2
    }
}
