/*
 * True/false response stored as letters, with "a" for True and "b" for False in display and
 * fixed-choice handling. Grading adds up the credit values of the question's response choices,
 * keyed by lowercased identifier, caps the sum at 1, and needs it to reach 1 within the base
 * epsilon. CleanString also drops repeated characters, so each choice is counted once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace garviNo.Cornerstone.Domain.Entities
{
	public class TeachingSessionTrueFalseResponse : TeachingSessionResponse, ITeachingSessionTrueFalseResponse
	{
		#region Constructors

		public TeachingSessionTrueFalseResponse()
			: base()
		{
		}

		#endregion

		#region Base Class Members

		public override bool IsResponseCorrect()
		{
			string currentResponse = CleanString(Response);

			double currentScore = 0;
			Dictionary<string, double> availableOptions = new Dictionary<string, double>();

			// The true/false responses are to give full-credit
			const double targetScore = 1;

			foreach (IResponseChoice choice in this.TeachingSessionQuestion.Question.ResponseChoices)
			{
				// Two identifiers that are equal after lowercasing would make Dictionary.Add
				// throw.
				availableOptions.Add(choice.ResponseIdentifier.ToLower(), choice.CreditValue);
			}

			// Each character is looked up on its own, so only single-character identifiers can
			// match; with a worth 1 and b worth 0, "ab" scores 1 and is correct, while "b" scores
			// 0.
			foreach (char c in currentResponse)
			{
				if (availableOptions.ContainsKey(c.ToString()))
				{
					currentScore += availableOptions[c.ToString()];
					currentScore = Math.Min(currentScore, targetScore);
				}
				// Duplicate answers are discarded
			}

			return Math.Abs(currentScore - targetScore) < ErrorEpsilon;
		}

		public override string DisplayValue
		{
			get
			{
				string displayValue = string.Empty;

				// If both letters are present, both display strings are joined.
				if (this.Response != null && this.Response.ToLower().Contains("a"))
				{
					displayValue += DomainStrings.TeachingSessionTrueFalseResponseEntityTrueDisplayValue;
				}

				if (this.Response != null && this.Response.ToLower().Contains("b"))
				{
					displayValue += DomainStrings.TeachingSessionTrueFalseResponseEntityFalseDisplayValue;
				}

				return displayValue;
			}
		}

		public override bool IncludedInResponse(ResponseFixedChoice fixedChoice)
		{
			bool retVal = false;
			if (Response == null)
			{
				return false;
			}

			switch (fixedChoice)
			{
				case ResponseFixedChoice.True:
					retVal = Response.ToLower().Contains("a");
					break;
				case ResponseFixedChoice.False:
					retVal = Response.ToLower().Contains("b");
					break;
				default:
					break;
			}
			return retVal;
		}

		public override void IncludeInResponse(ResponseFixedChoice fixedChoice)
		{
			if (fixedChoice == ResponseFixedChoice.True)
			{
				// Replaces the whole response with the single letter, dropping any other choice.
				Response = "a";
			}
			else if (fixedChoice == ResponseFixedChoice.False)
			{
				Response = "b";
			}
		}

		public override void ExcludeFromResponse(ResponseFixedChoice fixedChoice)
		{
			if (IncludedInResponse(fixedChoice))
			{
				// Clears to an empty string, not null, so the student's aggregates still count a
				// response.
				Response = string.Empty;
			}
		}

		protected override string CleanString(string input)
		{
			string retVal = base.CleanString(input);
			// Distinct keeps first occurrences in order, so "aab" becomes "ab".
			retVal = new String(retVal.Distinct().ToArray());
			return retVal;
		}

		#endregion
	}
}
