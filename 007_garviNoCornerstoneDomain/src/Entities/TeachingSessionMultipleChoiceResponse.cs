/*
 * Grades and edits a multiple-choice response stored as a string of choice characters: letters
 * a–f, or digits 1–6 when the answer format is NUMERIC. IncludedInResponse tests one choice by
 * searching that string. IncludeInResponse and ExcludeFromResponse call it for all six choices and
 * rebuild Response in fixed A-to-F order, so the stored text stays sorted and holds no repeats.
 * IsResponseCorrect sums the credit of each distinct character against the question's response
 * choices, and the CleanString override drops repeated characters first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public class TeachingSessionMultipleChoiceResponse : TeachingSessionResponse, ITeachingSessionMultipleChoiceResponse
    {
        public TeachingSessionMultipleChoiceResponse() : base()
        {

        }

        #region Overrides of TeachingSessionResponse

        public override bool IsResponseCorrect()
        {
            string cleanedResponse = CleanString(Response);
            double credit = 0.0;
            var validResponses = new Dictionary<string, double>();
            double valueToDetectFullCredit = 1.0;

            foreach (var choice in TeachingSessionQuestion.Question.ResponseChoices)
            {
                // When two identifiers match ignoring case, the first choice wins; later
                // duplicates are skipped rather than making Add throw.
                if (!validResponses.ContainsKey(choice.ResponseIdentifier.ToLower()))
                    validResponses.Add(choice.ResponseIdentifier.ToLower(), choice.CreditValue);
            }

            // Each character is looked up on its own, so only single-character identifiers can
            // ever match. Example: choices a=0.5 and c=0.5 with response "ac" give 0.5 then 1.0,
            // which is full credit. "aac" scores the same, because CleanString has already removed
            // the second a.
            foreach (char response in cleanedResponse)
            {
                if (validResponses.ContainsKey(response.ToString()))
                {
                    credit += validResponses[response.ToString()];
                    // Capping after every addition makes order matter once credits exceed 1 or go
                    // negative. With a=1, c=1 and b=-1, the order a, c, b ends at 0, but b, a, c
                    // ends at 1.
                    credit = Math.Min(credit, valueToDetectFullCredit); 
                }
            }

            return Math.Abs(credit - valueToDetectFullCredit) < ErrorEpsilon;
        }

        /// <summary>
        /// Uppercases the stored text for display, so "ac" shows as "AC"; a null Response shows as
        /// empty.
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                if(Response==null)
                    return string.Empty;

                return Response.ToUpper();
            }
        }

        /// <summary>
        /// Letter formats match case-insensitively, while digit formats search the raw text.
        /// Choices outside A–F, such as Correct or Incorrect, fall through the switch and give
        /// false.
        /// </summary>
        public override bool IncludedInResponse(ResponseFixedChoice fixedChoice)
        {
            bool isIncluded = false;

            //check response values
            if(Response==null)
                return false;

            switch (fixedChoice)
            {
                case ResponseFixedChoice.MultipleChoiceA:
                    if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                        isIncluded = (Response.Contains("1"));
                    else
                        isIncluded = (Response.ToLower().Contains("a"));
                    break;
                case ResponseFixedChoice.MultipleChoiceB:
                    if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                        isIncluded = (Response.Contains("2"));
                    else
                        isIncluded = (Response.ToLower().Contains("b"));
                    break;

                case ResponseFixedChoice.MultipleChoiceC:
                    if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                        isIncluded = (Response.Contains("3"));
                    else
                        isIncluded = (Response.ToLower().Contains("c"));
                    break;

                case ResponseFixedChoice.MultipleChoiceD:
                    if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                        isIncluded = (Response.Contains("4"));
                    else
                        isIncluded = (Response.ToLower().Contains("d"));
                    break;

                case ResponseFixedChoice.MultipleChoiceE:
                    if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                        isIncluded = (Response.Contains("5"));
                    else
                        isIncluded = (Response.ToLower().Contains("e"));
                    break;

                case ResponseFixedChoice.MultipleChoiceF:
                    if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                        isIncluded = (Response.Contains("6"));
                    else
                        isIncluded = (Response.ToLower().Contains("f"));
                    break;
            }
            return isIncluded;
        }

        /// <summary>
        /// Every IncludedInResponse check reads the old Response, because Response is assigned only
        /// after all six checks. Example in letter format: Response "c" plus MultipleChoiceA yields
        /// "ac". Characters that are not one of the six choices are dropped, a null Response yields
        /// just the added choice, and a choice outside A–F simply rewrites the current choices in
        /// order.
        /// </summary>
        public override void IncludeInResponse(ResponseFixedChoice fixedChoice)
        {
            string newResponse = string.Empty;
            if (fixedChoice == ResponseFixedChoice.MultipleChoiceA || IncludedInResponse(ResponseFixedChoice.MultipleChoiceA))
            {
                // The format is read again for each choice. If AnswerFormat changes between calls,
                // stored letters are not found by the digit checks and vanish on the next rebuild.
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "1";
                else
                    newResponse += "a";
            }

            if (fixedChoice == ResponseFixedChoice.MultipleChoiceB || IncludedInResponse(ResponseFixedChoice.MultipleChoiceB))
            {
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "2";
                else
                    newResponse += "b";
            }


            if (fixedChoice == ResponseFixedChoice.MultipleChoiceC || IncludedInResponse(ResponseFixedChoice.MultipleChoiceC))
            {
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "3";
                else
                    newResponse += "c";
            }


            if (fixedChoice == ResponseFixedChoice.MultipleChoiceD || IncludedInResponse(ResponseFixedChoice.MultipleChoiceD))
            {
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "4";
                else
                    newResponse += "d";
            }


            if (fixedChoice == ResponseFixedChoice.MultipleChoiceE || IncludedInResponse(ResponseFixedChoice.MultipleChoiceE))
            {
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "5";
                else
                    newResponse += "e";
            }


            if (fixedChoice == ResponseFixedChoice.MultipleChoiceF || IncludedInResponse(ResponseFixedChoice.MultipleChoiceF))
            {
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "6";
                else
                    newResponse += "f";
            }

            Response = newResponse;
        }

        /// <summary>
        /// Keeps every currently included choice except the given one, again in A-to-F order:
        /// Response "bad" without MultipleChoiceB becomes "ad".
        /// </summary>
        public override void ExcludeFromResponse(ResponseFixedChoice fixedChoice)
        {
            string newResponse = string.Empty;

            if (fixedChoice != ResponseFixedChoice.MultipleChoiceA && IncludedInResponse(ResponseFixedChoice.MultipleChoiceA))
            {
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "1";
                else
                    newResponse += "a";
            }

            if (fixedChoice != ResponseFixedChoice.MultipleChoiceB && IncludedInResponse(ResponseFixedChoice.MultipleChoiceB))
            {
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "2";
                else
                    newResponse += "b";
            }


            if (fixedChoice != ResponseFixedChoice.MultipleChoiceC && IncludedInResponse(ResponseFixedChoice.MultipleChoiceC))
            {
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "3";
                else
                    newResponse += "c";
            }


            if (fixedChoice != ResponseFixedChoice.MultipleChoiceD && IncludedInResponse(ResponseFixedChoice.MultipleChoiceD))
            {
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "4";
                else
                    newResponse += "d";
            }


            if (fixedChoice != ResponseFixedChoice.MultipleChoiceE && IncludedInResponse(ResponseFixedChoice.MultipleChoiceE))
            {
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "5";
                else
                    newResponse += "e";
            }


            if (fixedChoice != ResponseFixedChoice.MultipleChoiceF && IncludedInResponse(ResponseFixedChoice.MultipleChoiceF))
            {
                if (TeachingSessionQuestion.Question.AnswerFormat == AnswerFormat.NUMERIC)
                    newResponse += "6";
                else
                    newResponse += "f";
            }

            Response = newResponse;
        }

        protected override string CleanString(string input)
        {
            string cleanedResponse = base.CleanString(input);
            // Distinct keeps the first occurrence of each character in its original order, so
            // "aca" becomes "ac" and each choice earns credit only once.
            cleanedResponse = new string(cleanedResponse.Distinct().ToArray());
            return cleanedResponse;
        }
        #endregion
    }
}
