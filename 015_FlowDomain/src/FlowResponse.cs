/*
 * Grades one participant's response to a flow question and records it in that question's answer
 * statistics. CorrectQuestion is the entry point: it resets the score, drops an earlier teacher
 * grade unless a session is being loaded, turns a missing response into the localized "none" text,
 * and then dispatches by question type to one of the Correct* graders. The graders read the
 * definition through FlowQuestion.getQuestionDefinition() and set Value to the full question
 * value, a partial sum or a negative penalty of Penalty percent of Value. They record the response
 * through AddResponseInAnswersStat, which writes to the AnswerStats list held by the question
 * under a lock. Teacher grading and the localized display helpers work beside this path, using the
 * ResourceManager resolved in the constructor.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using System;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace FlowDomain
{
    public class FlowResponse : TeachingSessionResponse
    {
        /// Resource
        private ResourceManager rm;

        /// <summary>
        /// The ResourceManager is resolved once here and serves every localized string below.
        /// ResponseDate is stamped with local time when the object is built, not when a response
        /// arrives.
        /// </summary>
        public FlowResponse()
        {
            rm = ApplicationContainer.Instance.ResolveConcrete<ResourceManager>();
            this.Id = Guid.NewGuid();
            this.ResponseDate = DateTime.Now;
            this.Value = 0.0;
            this.TeacherValue = 0.0;
            this.CorrectResponseByTeacher = false;
            this.Comment = String.Empty;
            this.TeacherComment = String.Empty;
        }
        
        public string Comment { get; set; }
        public string TeacherComment { get; set; }

        public double Value { get; set; }
        public double TeacherValue { get; set; }

        public bool isChanged { get; set; }

        public DateTime ResponseDate { get; set; }

        /// <summary>
        /// This is a public field rather than a property, and it starts at zero.
        /// </summary>
        public TimeSpan TimeToResponse = new TimeSpan(0, 0, 0);

        public bool IsCorrectResponse { get; set; }

        public bool CorrectResponseByTeacher { get; set; }

        public string ConstructedResponse { get; set; }
        public string ConstructedResponseImagePath { get; set; }

        public void CorrectQuestion(bool loadingSession=false)
        {
            // Throws InvalidCastException if the session question is not a FlowQuestion; every
            // grader below relies on this cast.
            FlowQuestion question = (FlowQuestion)TeachingSessionQuestion;
            // Grading always starts from zero. Advanced mode and partial credit add onto this
            // value, and a grader whose branches match nothing leaves it at 0.
            this.Value = 0;

            // Re-grading discards a teacher grade by clearing the flag and TeacherValue. With
            // loadingSession true, a restored teacher grade is kept.
            if (this.CorrectResponseByTeacher && !loadingSession)
            {
                this.CorrectResponseByTeacher = false;
                this.TeacherValue = 0;
            }

            // Only multiple choice and true/false turn an empty string into the localized "none"
            // text. Other types go on to their graders with an empty string, for example
            // CorrectNumeric, which scores it 0.
            if (string.IsNullOrEmpty(this.Response))
            {
                if (question.getQuestionDefinition().QuestionType == QuestionType.MultipleChoice || question.getQuestionDefinition().QuestionType == QuestionType.TrueFalse)
                {
                    this.Response = rm.GetString("newq_none");
                    this.Value = 0;
                    return;
                }
            }

            // A null response of any type is replaced and scored 0. This also keeps the graders
            // from dereferencing null.
            if (this.Response == null)
            {
                this.Response = rm.GetString("newq_none");
                this.Value = 0;
                return;
            }

            // The dispatch reads TeachingSessionQuestion.Question.QuestionType, while the checks
            // above read the definition's type. Constructed-response, informative and other types
            // fall to default, so Value stays 0 and IsCorrectResponse is not touched.
            switch (TeachingSessionQuestion.Question.QuestionType)
            {
                case QuestionType.ShortAnswer:
                    CorrectShortText(question);
                    break;
                case QuestionType.TrueFalse:
                    CorrectTrueFalse(question);
                    break;
                case QuestionType.Numeric:
                    CorrectNumeric(question);
                    break;
                case QuestionType.MultipleChoice:
                    /// If is using letters to answer the question, changes the numeric value to 
                    /// letter value, else maintain the numeric value.
                    int tempValue = 0;
                    // Maps a numeric reply to a letter before grading. For example, "3" becomes
                    // "C". A value outside 1 to 10 becomes a single space through
                    // UpdateCorrectAnswer.
                    if (question.getQuestionDefinition().UseLetters && int.TryParse(this.Response, out tempValue))
                    {
                        this.Response = UpdateCorrectAnswer(tempValue).ToString();
                    }
                    if (question.getQuestionDefinition().AdvancedMode)
                    {
                        CorrectAdvancedMode(question);
                    }
                    else
                    {
                        CorrectMultipleChoice(question);
                    }
                    break;
                case QuestionType.MultipleSelect:
                    CorrectMultipleSelect(question);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Scores by summing per-answer percentages instead of requiring one exact choice. Because
        /// it adds onto the current Value, it depends on CorrectQuestion having reset Value to 0
        /// first. It reads this.Response directly.
        /// </summary>
        public void CorrectAdvancedMode(FlowQuestion quest)
        {
            if (this.Response == null) return;
            
            string newResponse = this.Response;
            // Makes choice ten a single character so that the loop can go character by character.
            // For example, "310" becomes "30", and an answer of "10" is compared as "0" below.
            newResponse = newResponse.Replace("10", "0");

            foreach (FlowAnswer fa in quest.getQuestionDefinition().Answers)
            {
                // Every response character is checked against every answer. A repeated character
                // such as "AA" adds that answer's share twice.
                for(int i = 0; i < newResponse.Length; i++) 
                {
                    string ans = fa.Answer;
                    if (ans == "10")
                    {
                        ans = "0";
                    }
                    if (ans.CompareTo(newResponse[i].ToString()) == 0)
                    {
                        // Example: with a question Value of 10 and answers A at 50% and C at 50%,
                        // the response "AC" adds 5 + 5 = 10. The response "A" adds only 5.
                        this.Value += quest.getQuestionDefinition().Value * fa.PercentValue / 100;
                    }
                }
            }
            // A total at or above the question value is capped at that value and marked correct. A
            // lower total keeps its partial score but is marked incorrect.
            if (this.Value >= quest.getQuestionDefinition().Value)
            {
                this.Value = quest.getQuestionDefinition().Value;
                this.IsCorrectResponse = true;
                AddResponseInAnswersStat(quest, this.Response, 0, true);
            }
            else
            {
                this.IsCorrectResponse = false;
                AddResponseInAnswersStat(quest, this.Response, 0, false);
            }
        }

        
        /// <summary>
        /// Correct short text question
        /// </summary>
        public void CorrectShortText(FlowQuestion quest)
        {
            foreach (FlowAnswer fa in quest.getQuestionDefinition().Answers)
            {
                // CompareTo is a case-sensitive, culture-aware comparison, so "paris" does not
                // match "Paris". The first correct answer that matches gives full value and stops
                // the loop.
                if (fa.Answer.CompareTo(this.Response) == 0 && fa.IsCorrect)
                {
                    this.Value = quest.getQuestionDefinition().Value;
                    this.IsCorrectResponse = true;
                    AddResponseInAnswersStat(quest, fa.Answer, fa.ChoosenCount, fa.IsCorrect);
                    return;
                }
            }
            AddResponseInAnswersStat(quest, this.Response, 0, false);
            // A miss costs Penalty percent of the value. Example: Penalty 25 on a Value of 4 gives
            // -1. IsCorrectResponse is not set on this path.
            this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
        }

        /// <summary>
        /// Correct multiple choice question
        /// </summary>
        public void CorrectMultipleChoice(FlowQuestion quest)
        {
            // A blank reply earns full value only when no answer is marked correct. If any answer
            // is correct, it scores 0 with no penalty.
            if (this.Response == string.Empty)
            {
                if (quest.getQuestionDefinition().Answers.Cast<FlowAnswer>().Any(asn => asn.IsCorrect))
                {
                    this.Value = 0;
                    this.IsCorrectResponse = false;
                }
                else
                {
                    this.Value = quest.getQuestionDefinition().Value;
                    this.IsCorrectResponse = true;
                }
            }
            else
            {
                // The loop does not stop at a match, so every answer is visited and passed to the
                // statistics. A response that matches no answer leaves Value and IsCorrectResponse
                // as they were.
                foreach (FlowAnswer fa in quest.getQuestionDefinition().Answers)
                {
                    if (fa.Answer.CompareTo(this.Response) == 0 && fa.IsCorrect)
                    {
                        this.Value = quest.getQuestionDefinition().Value;
                        this.IsCorrectResponse = true;
                    }
                    if (fa.Answer.CompareTo(this.Response) == 0 && !fa.IsCorrect)
                    {
                        this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                        this.IsCorrectResponse = false;
                    }
                    AddResponseInAnswersStat(quest, fa.Answer, fa.ChoosenCount, fa.IsCorrect);
                }
            }
        }
        

        /// <summary>
        /// Correct true false question
        /// </summary>
        public void CorrectTrueFalse(FlowQuestion quest)
        {
            if (this.Response == string.Empty)
            {
                if (quest.getQuestionDefinition().Answers.Cast<FlowAnswer>().Any(asn => asn.IsCorrect))
                {
                    this.Value = 0;
                    this.IsCorrectResponse = false;
                }
                else
                {
                    this.Value = quest.getQuestionDefinition().Value;
                    this.IsCorrectResponse = true;
                }
            }
            else
            {
                foreach (FlowAnswer fa in quest.getQuestionDefinition().Answers)
                {
                    // An answer of "A" or "1" is the true option, and "B" or "2" is the false
                    // option. Only the option marked correct sets the score. The response also
                    // accepts "T" or "F" as aliases.
                    if (fa.Answer.CompareTo("A") == 0 || fa.Answer.CompareTo("1") == 0)
                    {
                        if (fa.IsCorrect)
                        {
                            if (this.Response.CompareTo("A") == 0 || this.Response.CompareTo("1") == 0 || this.Response.CompareTo("T") == 0)
                            {
                                this.Value = quest.getQuestionDefinition().Value;
                                this.IsCorrectResponse = true;
                            }
                            else
                            {
                                this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                                this.IsCorrectResponse = false;
                            }
                        }
                    }
                    if (fa.Answer.CompareTo("B") == 0 || fa.Answer.CompareTo("2") == 0)
                    {
                        if (fa.IsCorrect)
                        {
                            if (this.Response.CompareTo("B") == 0 || this.Response.CompareTo("2") == 0 || this.Response.CompareTo("F") == 0)
                            {
                                this.Value = quest.getQuestionDefinition().Value;
                                this.IsCorrectResponse = true;
                            }
                            else
                            {
                                this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                                this.IsCorrectResponse = false;
                            }
                        }
                    }
                    // Each answer is added to the statistics, whether or not the response picked
                    // it.
                    AddResponseInAnswersStat(quest, fa.Answer, fa.ChoosenCount, fa.IsCorrect);
                }
            }
        }

        /// <summary>
        /// Correct numeric question
        /// </summary>
        public void CorrectNumeric(FlowQuestion quest)
        {
            // An empty or null response scores 0 without a penalty and adds nothing to the
            // statistics.
            if (string.IsNullOrEmpty(this.Response))
            {
                this.Value = 0;
                this.IsCorrectResponse = false;
                return;
            }

            double ansValue; //expected answer
            double resValue; // student response

            foreach (FlowAnswer fa in quest.getQuestionDefinition().Answers)
            {
                // Both values are parsed with the invariant culture and NumberStyles.Any, so "."
                // is the decimal mark and "," is read as a group separator. A response that does
                // not parse leaves Value at 0 and records no statistic. Each parsable answer
                // overwrites the result, so the last one decides.
                if (double.TryParse(fa.Answer, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out ansValue) && double.TryParse(this.Response, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out resValue))
                {
                    double max = ansValue + quest.getQuestionDefinition().ErrorMargin;
                    double min = ansValue - quest.getQuestionDefinition().ErrorMargin;

                    double numCasas = quest.getQuestionDefinition().ErrorMargin;
                    if (numCasas.ToString(CultureInfo.InvariantCulture).Contains('.')) 
                    {
                        numCasas = quest.getQuestionDefinition().ErrorMargin;
                        // The substring includes the dot, so a margin of 0.05 gives ".05", a
                        // length of 3. The bounds are then rounded to 5 decimals, which trims
                        // floating-point noise from ans ± margin.
                        string subString = numCasas.ToString(CultureInfo.InvariantCulture).Substring(numCasas.ToString(CultureInfo.InvariantCulture).LastIndexOf('.'));
                        int numeroCasas = subString.Length;
                        max = Math.Round(max, numeroCasas + 2);
                        min = Math.Round(min, numeroCasas + 2);
                    }

                    // The branches for a non-negative and a negative expected answer test the same
                    // condition. Only the sign of the margin changes the test.
                    if (ansValue >= 0 && quest.getQuestionDefinition().ErrorMargin >= 0)
                    {
                        if (max >= resValue && min <= resValue)
                        {
                            this.Value = quest.getQuestionDefinition().Value;
                            this.IsCorrectResponse = true;
                        }
                        else
                        {
                            this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                            this.IsCorrectResponse = false;
                        }
                    }
                    else if (ansValue < 0 && quest.getQuestionDefinition().ErrorMargin >= 0)
                    {
                        if (max >= resValue && min <= resValue)
                        {
                            this.Value = quest.getQuestionDefinition().Value;
                            this.IsCorrectResponse = true;
                        }
                        else
                        {
                            this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                            this.IsCorrectResponse = false;
                        }
                    }
                    else if (ansValue >= 0 && quest.getQuestionDefinition().ErrorMargin < 0)
                    {
                        // With a negative margin, max is below min, so the test is reversed.
                        // Example: answer 10 and margin -0.5 give max 9.5 and min 10.5, and any
                        // response from 9.5 to 10.5 is accepted.
                        if (max <= resValue && min >= resValue)
                        {
                            this.Value = quest.getQuestionDefinition().Value;
                            this.IsCorrectResponse = true;
                        }
                        else
                        {
                            this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                            this.IsCorrectResponse = false;
                        }
                    }
                    else if (ansValue < 0 && quest.getQuestionDefinition().ErrorMargin < 0)
                    {
                        if (max <= resValue && min >= resValue)
                        {
                            this.Value = quest.getQuestionDefinition().Value;
                            this.IsCorrectResponse = true;
                        }
                        else
                        {
                            this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                            this.IsCorrectResponse = false;
                        }
                    }
                    // The statistic stores the raw response text, not the parsed number.
                    AddResponseInAnswersStat(quest, this.Response, 0, this.IsCorrectResponse);
                }
            }
        }

        /// <summary>
        /// Correct Multiple Select Question, using letters or not
        /// </summary>
        public void CorrectMultipleSelect(FlowQuestion quest)
        {
            
            // Copies the response so that letter conversion does not change Response. This throws
            // if Response is null, which CorrectQuestion prevents.
            char[] array = new char[this.Response.Length];
            for (int i = 0; i < Response.Length; i++)
            {
                array[i] = this.Response[i];
                int tempValue = 0;

                // Update numeric to letter
                if (quest.getQuestionDefinition().UseLetters)
                {
                    // Each digit maps to its own letter, so "13" becomes "AC". The digit '0' has
                    // no case in UpdateCorrectAnswer and becomes a space, so "10" becomes 'A'
                    // followed by a space.
                    if (int.TryParse(Response[i].ToString(), out tempValue))
                    {
                        array[i] = UpdateCorrectAnswer(tempValue);
                    }
                }
            }

            if (quest.getQuestionDefinition().AdvancedMode)
            {
                // Advanced mode grades this.Response as it arrived, so the converted array is not
                // used on this path.
                CorrectAdvancedMode(quest);
            }
            else if (quest.getQuestionDefinition().UseLetters)
            {
                CorrectMAUseLetters(array, quest);
            }
            else
            {
                CorrectMANoUseLetters(array, quest);
            }
        }

        /// <summary>
        /// Correct Multiple Select question defined to using letters
        /// </summary>
        public void CorrectMAUseLetters(char[] array, FlowQuestion quest)
        {
            double answerPercentValue = 0;
            bool notFound = false;

            // Sorting makes the order of choices irrelevant. For example, "CA" becomes "AC", and
            // the sorted string replaces Response before it is compared.
            Array.Sort(array);
            this.Response = new String(array);
            if (quest.getQuestionDefinition().AllowPartialCredit)
            {
                // Picking more choices than there are correct answers is treated as wrong and
                // penalized, even if every correct choice is included.
                if (this.Response.Length > quest.GetCorrectAnswers().Count)  // more choices were given
                {
                    // wrong response
                    this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                    this.IsCorrectResponse = false;
                }
                else if (this.Response.Length < quest.GetCorrectAnswers().Count) // less choices were given
                {
                    // Each picked letter must equal the Answer of some correct answer. That
                    // answer's percentage is added, rounded to 2 decimals.
                    for (int i = 0; i < this.Response.Length; i++)
                    {
                        foreach (FlowAnswer fa in quest.GetCorrectAnswers())
                        {
                            if (fa.Answer.CompareTo(this.Response[i].ToString()) == 0)
                            {
                                notFound = false;
                                answerPercentValue = fa.PercentValue;
                                break;
                            }
                            else
                            {
                                notFound = true;
                            }
                        }

                        // One picked letter outside the correct set replaces any accumulated
                        // partial score with the penalty and stops the loop.
                        if (notFound)
                        {
                            this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                            this.IsCorrectResponse = false;
                            break;
                        }

                        // Example: with a Value of 10, correct answers A and C at 50% each, and
                        // the response "A", the score is 5.00. IsCorrectResponse becomes true even
                        // though the credit is partial.
                        this.Value = this.Value + Math.Round((quest.getQuestionDefinition().Value * (answerPercentValue / 100)), 2);
                        this.IsCorrectResponse = true;
                        
                    }
                }
                else if (this.Response.Length == quest.getQuestionDefinition().GetCorrectAnserwsLabel().Length)
                {
                    // Requires an exact match with the concatenated labels of the correct answers,
                    // which follow the definition's answer order. If the response length equals
                    // the correct count but not the label length, no branch runs and Value stays
                    // 0.
                    if (quest.getQuestionDefinition().GetCorrectAnserwsLabel().CompareTo(this.Response) == 0)
                    {
                        this.Value = quest.getQuestionDefinition().Value;
                        this.IsCorrectResponse = true;
                    }
                    else
                    {
                        this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                        this.IsCorrectResponse = false;
                    }
                }
                AddResponseInAnswersStat(quest, this.Response, 0, this.IsCorrectResponse);
            }
            else
            {
                // Without partial credit, only the exact sorted label earns value, and anything
                // else is penalized.
                if (quest.getQuestionDefinition().GetCorrectAnserwsLabel().CompareTo(this.Response) == 0)
                {
                    this.Value = quest.getQuestionDefinition().Value;
                    this.IsCorrectResponse = true;
                    AddResponseInAnswersStat(quest, this.Response, 0, true);
                }
                else
                {
                    this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                    this.IsCorrectResponse = false;
                    AddResponseInAnswersStat(quest, this.Response, 0, false);
                }
            }
        }


        /// <summary>
        /// Correct Multiple Select question defined to using numbers
        /// </summary>
        public void CorrectMANoUseLetters(char[] array, FlowQuestion quest)
        {
            if (quest.getQuestionDefinition().AllowPartialCredit)
            {
                bool notFound = false;
                double answerPercentValue = 0;
                // Collapses "10" to "0" in both strings so that choice ten counts as one
                // character. For example, "310" becomes "30" and has a length of 2.
                string response = this.Response.Replace("10", "0");
                string corresAnswer = quest.getQuestionDefinition().GetCorrectAnserwsLabel().Replace("10", "0");


                // The counts compare the collapsed response with the correct-answer count from
                // quest. This response is not sorted, so order matters in the equal-length
                // comparison below.
                if (response.Length > quest.GetCorrectAnswers().Count)  // more choices were given
                {
                    this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                    this.IsCorrectResponse = false;
                }
                else if (response.Length < quest.GetCorrectAnswers().Count) // less choices were given
                {
                    for (int i = 0; i < response.Length; i++)
                    {
                        foreach (FlowAnswer fa in quest.GetCorrectAnswers())
                        {
                            
                            if (fa.Answer.CompareTo(response[i].ToString()) == 0)
                            {
                                notFound = false;
                                answerPercentValue = fa.PercentValue;
                                break;
                            }
                            else if (fa.Answer.CompareTo("10") == 0 && response[i] == '0')
                            {
                                notFound = false;
                                answerPercentValue = fa.PercentValue;
                                break;
                            }
                            else
                            {
                                notFound = true;
                            }
                        }

                        if (notFound)
                        {
                            this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                            this.IsCorrectResponse = false;
                            break;
                        }

                        this.Value = this.Value + Math.Round((quest.getQuestionDefinition().Value * (answerPercentValue / 100)), 2);
                        this.IsCorrectResponse = true;

                    }
                }
                else if (response.Length == quest.GetCorrectAnswers().Count)
                {
                    // The comparison is between the collapsed strings. The statistic below still
                    // records the original Response.
                    if (corresAnswer.CompareTo(response) == 0)
                    {
                        this.Value = quest.getQuestionDefinition().Value;
                        this.IsCorrectResponse = true;
                    }
                    else
                    {
                        this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                        this.IsCorrectResponse = false;
                    }
                }
                AddResponseInAnswersStat(quest, this.Response, 0, this.IsCorrectResponse);
            }
            else
            {
                // Without partial credit, the raw response must equal the raw correct-answer label
                // character for character.
                if (quest.getQuestionDefinition().GetCorrectAnserwsLabel().CompareTo(this.Response) == 0)
                {
                    this.Value = quest.getQuestionDefinition().Value;
                    this.IsCorrectResponse = true;
                    AddResponseInAnswersStat(quest, this.Response, 0, true);
                }
                else
                {
                    this.Value = -1 * (quest.getQuestionDefinition().Penalty / 100) * quest.getQuestionDefinition().Value;
                    this.IsCorrectResponse = false;
                    AddResponseInAnswersStat(quest, this.Response, 0, false);
                }
            }
        }

        /// <summary>
        /// Used to add the student Response when calculating the statistituc
        /// </summary>
        /// <param name="quest"></param>
        /// <param name="resp"></param>
        /// <param name="count"></param>
        /// <param name="IsRight"></param>
        public void AddResponseInAnswersStat(FlowQuestion quest, string resp, int count, bool IsRight)
        {
            // Responses from several participants can be graded at the same time against one
            // question. The lock makes the lookup and the add a single step, but only for code
            // that locks the same list.
            lock (quest.AnswerStats)
            {
                // A new entry is added only when no existing entry has a choiceName equal to resp.
                // The entry stores resp as choice, along with count and rightness.
                if (quest.AnswerStats.FirstOrDefault(j => j.choiceName == resp) == null)
                {
                    var answerStat = new FlowAnswerStat(){ choice = resp, choiceCount = count, choiceIsRight = IsRight};
                    quest.AnswerStats.Add(answerStat);
                }
            }
        }

        /// <summary>
        /// Update the Response value to a label if the correct answer were set to using letters.
        /// </summary>
        public void ChangeToRightResponseLetter(string messageContent)
        {
            // Only true/false responses are rewritten, into the localized true or false text. Once
            // Response holds that text, CorrectTrueFalse no longer recognizes it unless the text
            // is an accepted code, so grade before calling this.
            FlowQuestion question = (FlowQuestion)TeachingSessionQuestion;
            switch (TeachingSessionQuestion.Question.QuestionType)
            {
                case QuestionType.TrueFalse:
                    if (this.Response.CompareTo("A") == 0 || this.Response.CompareTo("1") == 0 || this.Response.CompareTo("T") == 0)
                    {
                        this.Response = rm.GetString("newq_true");
                    }
                    else if (this.Response.CompareTo("B") == 0 || this.Response.CompareTo("2") == 0 || this.Response.CompareTo("F") == 0)
                    {
                        this.Response = rm.GetString("newq_false");
                    }
                    break;
                default:
                    break;
            }
        }

 
        /// <summary>
        /// Update a numeric Response to a letter if the correct answer were set to using letters.
        /// </summary>
        public char UpdateCorrectAnswer(int nume)
        {
            // Maps 1 to 10 onto 'A' to 'J'. Example: 4 gives 'D'. Any other number, including 0,
            // gives a space.
            char temp = ' ';
            switch (nume)
            {
                case 1:
                    temp = 'A';
                    break;
                case 2:
                    temp = 'B';
                    break;
                case 3:
                    temp = 'C';
                    break;
                case 4:
                    temp = 'D';
                    break;
                case 5:
                    temp = 'E';
                    break;
                case 6:
                    temp = 'F';
                    break;
                case 7:
                    temp = 'G';
                    break;
                case 8:
                    temp = 'H';
                    break;
                case 9:
                    temp = 'I';
                    break;
                case 10:
                    temp = 'J';
                    break;
            }
            return temp;
        }



        /// <summary>
        /// Correct constructed question ( manually by the teacher )
        /// </summary>
        public void CorrectTeacherResponse(double nota)
        {
            // Any grade above zero marks the response correct, while zero or a negative grade
            // marks it wrong. A later CorrectQuestion call without loadingSession clears this
            // grade.
            this.TeacherValue = nota;
            this.IsCorrectResponse = (nota <= 0) ? false : true;
            this.CorrectResponseByTeacher = true;
        }


        /// Formats the response of a True/False quetions checking the resource file
        public string FriendlyResponseInTrueFalseResponse()
        {
            string friendlyResponse = string.Empty;

            // Leaves Response unchanged. A value that is not one of the true or false codes, such
            // as empty text, returns the localized "none" text.
            if (this.Response.CompareTo("A") == 0 || this.Response.CompareTo("1") == 0 || this.Response.CompareTo("T") == 0)
            {
                friendlyResponse = rm.GetString("newq_true");
            }
            else if (this.Response.CompareTo("B") == 0 || this.Response.CompareTo("2") == 0 || this.Response.CompareTo("F") == 0)
            {
                friendlyResponse = rm.GetString("newq_false");
            }
            else {
                friendlyResponse = rm.GetString("newq_none");
            }

            return friendlyResponse;
        }

        public override string DisplayValue
        {
            // Always empty for this response type.
            get { return string.Empty; }
        }

        public override bool IncludedInResponse(ResponseFixedChoice fixedChoice)
        {
            throw new NotImplementedException();
        }

        public override void IncludeInResponse(ResponseFixedChoice fixedChoice)
        {
            throw new NotImplementedException();
        }

        public override void ExcludeFromResponse(ResponseFixedChoice fixedChoice)
        {
            throw new NotImplementedException();
        }

        public override bool IsResponseCorrect()
        {
            return true;
        }

        public override bool IsCorrect
        {
            get
            {
                return base.IsCorrect;
            }
        }

    }
}
