/*
 * Yes/no response stored as letters, "a" for Yes and "b" for No. It is graded by summing the
 * matching choices' credit values, capped at 1 and compared with 1 within the base epsilon, after
 * cleaning drops repeated characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace garviNo.Cornerstone.Domain.Entities
{
	public class TeachingSessionYesNoResponse : TeachingSessionResponse, ITeachingSessionYesNoResponse
	{
		#region Constructors

		public TeachingSessionYesNoResponse()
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

			// The yes/no responses are to give full-credit
			const double targetScore = 1;

			foreach (IResponseChoice choice in this.TeachingSessionQuestion.Question.ResponseChoices)
			{
				// Identifiers are lowercased to match the cleaned response; two that collide after
				// lowercasing would make Add throw.
				availableOptions.Add(choice.ResponseIdentifier.ToLower(), choice.CreditValue);
			}

			// Characters are matched one at a time; with a worth 1 and b worth 0, "ba" scores 1
			// and is correct, while an empty response scores 0.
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

				// A response holding both letters shows both display strings one after the other.
				if (this.Response != null && this.Response.ToLower().Contains("a"))
				{
					displayValue += DomainStrings.TeachingSessionYesNoResponseEntityYesDisplayValue;
				}

				if (this.Response != null && this.Response.ToLower().Contains("b"))
				{
					displayValue += DomainStrings.TeachingSessionYesNoResponseEntityNoDisplayValue;
				}

				return displayValue;
			}
		}

		/// <summary>
		/// A null response includes no choice; any other ResponseFixedChoice value returns false.
		/// </summary>
		public override bool IncludedInResponse(ResponseFixedChoice fixedChoice)
		{
			bool retVal = false;
			if (Response == null)
			{
				return false;
			}

			switch (fixedChoice)
			{
				case ResponseFixedChoice.Yes:
					retVal = Response.ToLower().Contains("a");
					break;
				case ResponseFixedChoice.No:
					retVal = Response.ToLower().Contains("b");
					break;
				default:
					break;
			}
			return retVal;
		}

		public override void IncludeInResponse(ResponseFixedChoice fixedChoice)
		{
			if (fixedChoice == ResponseFixedChoice.Yes)
			{
				// Overwrites the whole response with one letter, so only one choice is held
				// afterwards.
				Response = "a";
			}
			else if (fixedChoice == ResponseFixedChoice.No)
			{
				Response = "b";
			}
		}

		public override void ExcludeFromResponse(ResponseFixedChoice fixedChoice)
		{
			if (IncludedInResponse(fixedChoice))
			{
				// Clears only when the given choice is present, leaving an empty string rather
				// than null.
				Response = string.Empty;
			}
		}

		protected override string CleanString(string input)
		{
			string retVal = base.CleanString(input);
			// Repeated characters are dropped in first-seen order, so "bba" becomes "ba" and
			// credit is not counted twice.
			retVal = new String(retVal.Distinct().ToArray());
			return retVal;
		}

		#endregion
	}
}
