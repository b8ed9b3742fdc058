namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Kinds of algorithmic variable records: plain definitions, constants, functions and conditions.
    /// </summary>
    public enum VariableType
    {
        VARTYPE_NORMAL = 0,
        VARTYPE_CONST = 1,
        VARTYPE_FUNC = 2,
        VARTYPE_CONDITION = 3
    }
}
