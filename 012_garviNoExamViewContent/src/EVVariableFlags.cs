namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Bits of a variable's format flags (ExamViewVariables.flags).
    /// </summary>
    public static class EVVariableFlags
    {
        public const int FLAG_LEADINGZEROS = 0x0001;
        public const int FLAG_SHOWPLUSSIGN = 0x0002;
    }
}
