using System;

namespace Srs.Core
{
   /// <summary>
   /// Contains results for one specific answer
   /// </summary>
   public interface IAnswerDistribution
   {
      /// <summary>
      /// Gets or Sets The answer
      /// </summary>
      string Answer { get; set; }

      /// <summary>
      /// Gets or Sets The number of responses for the answer
      /// </summary>
      Int32 TotalResponses { get; set; }

      /// <summary>
      /// Gets or Sets If the answer is correct or not
      /// </summary>
      bool IsCorrect { get; set; }

   }
}
