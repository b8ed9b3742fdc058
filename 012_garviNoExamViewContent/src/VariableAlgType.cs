namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Value kinds of a variable as stored in the file (algType): 1 numeric, 2 text.
    /// </summary>
    public enum VariableAlgType
    {
        TYPE_NUMBER = 1,
        TYPE_STRING = 2
    }
}
