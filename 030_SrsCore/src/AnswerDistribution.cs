namespace Srs.Core
{
	/// <summary>
	/// Contains results for one specific answer
	/// </summary>
	public class AnswerDistribution : IAnswerDistribution
	{
		/// <summary>
		/// The parameterless constructor leaves Answer null, TotalResponses at 0 and IsCorrect
		/// false until they are set.
		/// </summary>
		public AnswerDistribution()		{
		}

		/// <summary>
		/// Gets or Sets The answer
		/// </summary>
		public string Answer {get;set;}

		/// <summary>
		/// Gets or Sets The number of responses for the answer
		/// </summary>
		public int TotalResponses			{
			get;
			set;
		}

		/// <summary>
		/// Gets or Sets If the answer is correct or not
		/// </summary>
		public bool IsCorrect		{
			get;
			set;
		}
		/// <summary>
		/// Overriding the base class implementation of ToString to provide
		/// the Details
		/// </summary>
		/// <returns>Detailed string</returns>
		public override string ToString()	{
			// A bool prints as True or False, so an example output is "Answer [B] Correct [True]
			// TotalResponses [12]".
			return "Answer [" + Answer + "] Correct [" + IsCorrect + "] TotalResponses [" + TotalResponses + "]";    
		}

	}
}
