namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Result codes of the expression parser (WPEQParse).
    /// </summary>
    public enum EquationErrors
    {
        EQUATION_SUCCESS = 0,
        EQUATION_SYNTAX_ERROR = 1,
        EQUATION_UNDEFINED_VARIABLE = 2,
        EQUATION_DIVIDE_BY_ZERO = 3,
        EQUATION_DOMAIN_ERROR = 4,
        EQUATION_CONDITION_NOT_MET = 5
    }
}
