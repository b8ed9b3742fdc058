namespace garviNo.ExamViewContent
{
    /// <summary>
    /// How a dual-mode (bi) question shows its response: its DisplayMode value.
    /// </summary>
    public static class SetViewMode
    {
        /// <summary>The question shows its answer choices.</summary>
        public const int MultipleChoice = 0;

        /// <summary>The question shows an edit box for a typed answer.</summary>
        public const int EditBox = 1;
    }
}
