namespace FlowDomain
{
    /// <summary>
    /// Values are numbered, so keep the explicit 5 to avoid shifting the later ones.
    /// </summary>
    public enum FlowSessionStatus
    {
        Unknow,                 //!< Unknow.
        Ready,                  //!< Ready to goto next slide (when slide kind is ppt timer, etc).
        OperationProcess,       //!< Assessp Busy
        AssistedRegistration,   //!< Student registration mode.
        /// <summary>
        /// Fixed at 5, which leaves 4 unused and sets TestLoaded to 6 through EditingTag at 10.
        /// </summary>
        Voting = 5,             //!< Voting.
        TestLoaded,
        TestVoting,             //!< Student is about to answer a question.
        TestQuestionVoting,     //!< Student is finalizing a question (time-ssup) but there are responses from other students still in the air.
        End,                    //!< End
        EditingTag, //!< When editing a change in a "tagging slide" that allows students to move or delete a TAG.
        Results,
        TestReview,
        NoLicense,
        InLmsInProgress,
        StoppingForClass,
        Break,
        Locked,
        PartialSession
    }
}
