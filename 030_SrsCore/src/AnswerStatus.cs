namespace Srs.Core
{
   /// <summary>
   /// The state of the answer and the support of the device
   /// </summary>
   public enum AnswerStatus
   {
      /// <summary>
      /// The answer is can be and is known to be correct
      /// </summary>
      Correct,

      /// <summary>
      /// The answer status cannot be determined based on the device capabilities or configuration.
      /// </summary>
      Unknown,

      /// <summary>
      /// The answer is known to be incorrect
      /// </summary>
      Incorrect,
      // Marks the student performance report shows.
      CheckMark = Correct,
      IncorrectMark = Incorrect,
      AjarMark = Unknown
   }
}
