/*
 * Grades a numeric response against one expected value within a tolerance, and falls back to text
 * comparison when either value fails to parse. Fixed choices do not apply here: IncludedInResponse
 * always returns false, and the include and exclude methods change nothing.
 */
using System;
using System.Linq;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public class TeachingSessionNumericResponse : TeachingSessionResponse, ITeachingSessionNumericResponse
    {
        public TeachingSessionNumericResponse() : base()
        {

        }

        #region Overrides of TeachingSessionResponse

        public override bool IsResponseCorrect()
        {
            // The question needs at least one response choice, since the first one is read through
            // ToList()[0]. When that choice's GradeFormat is true, the cleaned texts are compared
            // ignoring case and no number is parsed.
            string cleanedResponse = CleanString(Response);

            //get the single numeric response
            if (TeachingSessionQuestion.Question.ResponseChoices.ToList()[0].GradeFormat)
            {
                //text based grading...there is only one choice...
                return cleanedResponse.Equals(CleanString(TeachingSessionQuestion.Question.ResponseChoices.ToList()[0].Stem), StringComparison.CurrentCultureIgnoreCase);
            }
            double credit = 0.0;
            decimal responseAsDecimal;
            bool responseAsDecimalValid = Decimal.TryParse(cleanedResponse, out responseAsDecimal);
            double valueToDetectFullCredit = 1.0;

            decimal responseFromQuestion = 0;
            decimal marginOfErrorFromQuestion = 0;
            bool responseFromQuestionValid = false;

            IResponseChoice responseChoice = null;
            // Each pass overwrites the expected value, the margin and the choice, so only the last
            // choice enumerated is used.
            foreach (var choice in TeachingSessionQuestion.Question.ResponseChoices)
            {
                responseChoice = choice;
                responseFromQuestionValid = Decimal.TryParse(CleanString(choice.Stem), out responseFromQuestion);
                marginOfErrorFromQuestion = choice.MarginOfError;
            }

            if (responseAsDecimalValid && responseFromQuestionValid)
            {
                // The margin is inclusive: stem "10" with margin 0.5 accepts "10.5" and rejects
                // "10.6".
                if (Math.Abs(responseAsDecimal - responseFromQuestion) <= marginOfErrorFromQuestion)
                    credit = responseChoice.CreditValue;
            }
            else
            {
                //both of these are not valid numeric values....try a simple string comparison
                if (responseChoice != null && cleanedResponse == CleanString(responseChoice.Stem))
                    credit = responseChoice.CreditValue;


            }

            // Credit is not capped here, so a credit value above 1 fails unless it lies within
            // ErrorEpsilon of 1.
            return Math.Abs(credit - valueToDetectFullCredit) < ErrorEpsilon;
        }

        public override string DisplayValue
        {
            get
            {
                if(Response==null)
                    return string.Empty;

                return Response;
            }
        }

        public override bool IncludedInResponse(ResponseFixedChoice fixedChoice)
        {
            return false;
        }

        public override void IncludeInResponse(ResponseFixedChoice fixedChoice)
        {
        }


        public override void ExcludeFromResponse(ResponseFixedChoice fixedChoice)
        {
        }
        #endregion
    }
}
