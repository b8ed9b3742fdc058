/*
 * Grades and edits a constructed response whose Response text holds one of two fixed words,
 * "Correct" or "Incorrect", which the fixed-choice methods set and clear. IsResponseCorrect looks
 * the whole cleaned text up among the question's response choices and requires full credit.
 * DisplayValue shows a marker only once an annotation Guid has been set.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public class TeachingSessionConstructedResponse : TeachingSessionResponse, ITeachingSessionConstructedResponse
    {
        public TeachingSessionConstructedResponse() : base()
        {
 
        }

        private Guid annotationMetaDataGuid;
        private Guid fullImageId;
        /// <summary>
        /// Shows "CR" only when AnnotationMetaDataGuid is non-empty, so a response that has text
        /// but no annotation displays as an empty string.
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                string displayValue = String.Empty;
                if (AnnotationMetaDataGuid != Guid.Empty)
                {
                    displayValue = "CR";
                }
                return displayValue;
            }
        }

        /// <summary>
        /// Compares exactly and case-sensitively against the two stored words. A null Response
        /// gives false, and so does any fixed choice other than Correct or Incorrect.
        /// </summary>
        public override bool IncludedInResponse(ResponseFixedChoice fixedChoice)
        {
            bool isIncluded = false;

            //check response values
            if (Response == null)
                return false;

            switch (fixedChoice)
            {
                case ResponseFixedChoice.Correct:
                    isIncluded = (Response.Equals("Correct"));
                    break;
                
                case ResponseFixedChoice.Incorrect:
                    isIncluded = (Response.Equals("Incorrect"));
                    break;
            }
            return isIncluded;
        }

        /// <summary>
        /// Overwrites the whole Response, so Correct and Incorrect replace each other; any other
        /// fixed choice leaves Response unchanged.
        /// </summary>
        public override void IncludeInResponse(ResponseFixedChoice fixedChoice)
        {
            if (fixedChoice == ResponseFixedChoice.Correct)
                Response = "Correct";
            else if(fixedChoice == ResponseFixedChoice.Incorrect)
                Response = "Incorrect";
        }

        /// <summary>
        /// Clears the text only when the response currently holds the given choice, so excluding
        /// Correct while Response is "Incorrect" does nothing.
        /// </summary>
        public override void ExcludeFromResponse(ResponseFixedChoice fixedChoice)
        {
            if(IncludedInResponse(fixedChoice))
                Response = string.Empty;
        }


        /// <summary>
        /// This methods assists in determining if the current TeachingSessionResponse 
        /// should be considered correct for the current TeachingSessionQuestion.
        /// All of the valid correct answers are currently a string representation of
        /// the fixed choice response element though the method does not need to know
        /// this.  It compares the cleaned string to the correct values.
        /// </summary>
        public override bool IsResponseCorrect()
        {
            string cleanedResponse = CleanString(Response);
            double credit = 0.0;
            var validResponses = new Dictionary<string, double>();
            double valueToDetectFullCredit = 1.0;

            //get what the correct answers are
            foreach (var choice in TeachingSessionQuestion.Question.ResponseChoices)
            {
                // Identifiers are lowercased and must stay unique after that, because
                // Dictionary.Add throws on a repeated key. The cleaned response matches only if
                // CleanString yields exactly the lowercased identifier.
                validResponses.Add(choice.ResponseIdentifier.ToLower(), choice.CreditValue);
            }

            if (validResponses.ContainsKey(cleanedResponse.ToString()))
            {
                credit += validResponses[cleanedResponse.ToString()];
                // The cap turns any credit value above 1.0 into full credit. A partial value such
                // as 0.5 passes the check below only if ErrorEpsilon exceeds 0.5.
                credit = Math.Min(credit, valueToDetectFullCredit); 
            }

            return Math.Abs(credit - valueToDetectFullCredit) < ErrorEpsilon;
        }

        #region Implementation of CaptureResponseImageId

        public virtual Guid AnnotationMetaDataGuid
        {
            get { return annotationMetaDataGuid; }
            set { SetProperty("AnnotationMetaDataGuid", ref annotationMetaDataGuid, value); }
        }

        public virtual Guid FullImageId
        {
            get { return fullImageId; }
            set { SetProperty("FullImageId", ref fullImageId, value);}
        }
        #endregion

    }
}
