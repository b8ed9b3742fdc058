namespace FlowDomain
{
    /// <summary>
    /// Format a test was loaded from; 0 is Unknown.
    /// </summary>
    public enum FlowTestSource
    {
        Unknown,                //!< Unknown
        FlowTestFile,           //!< TstX file from Flow 2012.
        TestBuilderTestFile,    //!< T File from TestBuilder.
        PPT, //!< Questions from PowerPoint Presentation.
        Session
    }
}
