namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Symbol-list codes in equation text; each spaces as an ordinary character.
    /// </summary>
    public enum SYMBOLLIST
    {
        EQ_SLIST_AA = 14,
        EQ_SLIST_LOGIC = 15,
        EQ_SLIST_SET = 16,
        EQ_SLIST_ARROW = 17,
        EQ_SLIST_MISC = 18,
        EQ_SLIST_UNDEF = 19
    }
}
