namespace FlowDomain
{
    /// <summary>
    /// Origin of a question; values are stored by position.
    /// </summary>
    public enum FlowQuestionSource
    {
        PPT,        //!< Question from presentation.
        Response,
        Test,       //!< Question from test.
        Tag,
        impromptu,
        POWERPNT,
        WORKSPACE,
        QuestionBank,
        Session,
        Survey
    }
}
