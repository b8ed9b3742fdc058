namespace FlowDomain
{
    /// <summary>
    /// None is -1, so a zeroed value reads as Exception rather than no error.
    /// </summary>
    public enum FlowErrorCodes
    {
        None = -1,
        Exception,                          //!< General Exception.
        UnauthorizedAccessException,        //!< File Access Error.
        FileError,                          //!< File Access or Configuration Error.
        FunctionNotImplemented,             //!< Funtion Not Implemented
        PowerPointBusy,
        PowerPointException,
        UnsuportedQuestionContent,          //!< Question without valid content.
        /// <summary>
        /// Raised when a question has more options than the device can show.
        /// </summary>
        TooMuchOptions,                     //!< More Options that the hardware supports.
        EmptyRoster,
        MisconfiguredQuestion,
        HWConnectionError,
        FILE_NOT_FOUND
    }
}
