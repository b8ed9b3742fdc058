namespace Srs.Core
{
   /// <summary>
   /// The test result for one student in a submission session
   /// </summary>
   public interface ITestResult
   {
      /// <summary>
      /// The pad id of the student
      /// </summary>
      int PadId { get; set; }

      /// <summary>
      /// The results for the test
      /// </summary>
      string ResultText { get; set; }
   }
}
