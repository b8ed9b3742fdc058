/*
 * Plain holder pairing a student's pad id with that student's result text.
 */
#region Using directives


#endregion

namespace Srs.Core
{
    public class TestResult : ITestResult
    {
        public TestResult()
        {
        }

        public int PadId { get; set; }
        public string ResultText { get; set; }
    }
}
