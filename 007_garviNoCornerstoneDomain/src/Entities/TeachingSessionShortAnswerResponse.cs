/*
 * Short-answer response that shows its raw text (empty when null), never takes part in
 * fixed-choice selection, and is graded by matching the cleaned response against the cleaned Stem
 * of the question's first response choice.
 */
using System;
using System.Linq;

namespace garviNo.Cornerstone.Domain.Entities
{
	public class TeachingSessionShortAnswerResponse : TeachingSessionResponse, ITeachingSessionShortAnswerResponse
	{
		#region Constructors

		public TeachingSessionShortAnswerResponse()
			: base()
		{
		}

		#endregion

		#region Properties

		public override string DisplayValue
		{
			get
			{
				string retVal = string.Empty;

				if (Response != null)
				{
					retVal = Response;
				}

				return retVal;
			}
		}

		#endregion

		#region Base Class Members

		public override bool IncludedInResponse(ResponseFixedChoice fixedChoice)
		{
			return false;
		}

		public override void IncludeInResponse(ResponseFixedChoice fixedChoice)
		{
			// Do nothing
		}

		public override void ExcludeFromResponse(ResponseFixedChoice fixedChoice)
		{
			// Do nothing
		}

		public override bool IsResponseCorrect()
		{
			string cleanedResponse = this.CleanString(this.Response);
			// Both sides are trimmed and lowercased first, so " Paris" matches "paris "; a null
			// response counts only when the stem is also blank.
			return cleanedResponse.Equals(this.CleanString(this.TeachingSessionQuestion.Question.ResponseChoices.ToList()[0].Stem), StringComparison.CurrentCultureIgnoreCase);
		}

		#endregion
	}
}
