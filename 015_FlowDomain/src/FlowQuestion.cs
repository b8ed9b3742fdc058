/*
 * Holds one question of a live teaching session together with its students' responses and the
 * per-choice tallies built from them, and turns those tallies into chart data. A question is first
 * filled from a query-style request string by parseHTTPRequest, which picks between a newer and an
 * older parameter layout and builds the answer list. Each incoming response goes through
 * AddOrUpdateResponseByStudent, which removes the old response's counts from AnswerStats and
 * AnswerHistogramStats, stores and grades the new response, then adds its counts back.
 * getQuestionStatistics reads those shared lists to produce label/count bars plus parallel
 * correctness flags for each question type. The Modify methods let a teacher change which answers
 * are right after the fact, updating the definition first and then AnswerStats.
 */
using garviNo.Cornerstone.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Resources;
using Newtonsoft.Json;
using garviNo.Cornerstone.Configuration;


namespace FlowDomain
{
    /// <summary>
    /// Most branching depends on the question type. MultipleChoice with TrueFalse, MultipleSelect,
    /// Numeric and ShortAnswer each have their own statistics path, while ConstructedResponse and
    /// Informative appear only in parsing, counting and labels. Many lookups lock on
    /// StudentResponses, and updateQuestionStatistics locks on AnswerStats.
    /// </summary>
    public class FlowQuestion : TeachingSessionQuestion
    {
        /// <summary>
        /// Resolved from the application container in the parameterless constructor. It supplies
        /// the localized true and false labels and the question type names, looked up by keys such
        /// as newq_true.
        /// </summary>
        private ResourceManager rm = null;

        /// <summary>
        /// Starts a question with a new Guid, an empty definition and tag info, the Flow2 version
        /// and empty stat lists. parseHTTPRequest can later switch the version to Flow1 when it
        /// sees the older layout.
        /// </summary>
        public FlowQuestion()
        {
            rm = ApplicationContainer.Instance.ResolveConcrete<ResourceManager>();
            Id = Guid.NewGuid();
            Question = new FlowQuestionDefinition();
            TagInfo = new vTagInfo();
            QuestionVersionType = FlowQuestionVersionType.Flow2;
            AnswerStats = new List<FlowAnswerStat>();
            AnswerHistogramStats = new List<FlowAnswerStat>();
            AnswerResponseOvertime = new List<FlowAnswerStat>();

        }

        public FlowQuestion(string serializedData)
        {

        }

        public int QuestionNumber { get; set; }
        public FlowQuestionVersionType QuestionVersionType { get; set; }
        public FlowQuestionSource QuestionSource { get; set; }
        public vTagInfo TagInfo { get; set; }
        public string TestId { get; set; }
        public int HomeworkId { get; set; }



        /// <summary>
        /// Builds the chart data for the current question type. AnswerDistribution holds
        /// label/count bars, and AnswerIsCorrect holds one flag per bar in the same order, which
        /// the getIsCorrect helpers derive by matching bar labels back to AnswerStats. Over-time
        /// data and per-response correctness are added for every type, so types outside the five
        /// handled cases get only those two lists. ShowRightAnswer decides whether right answers
        /// that nobody picked still get a zero bar.
        /// </summary>
        public FlowQuestionStatistics getQuestionStatistics(bool ShowRightAnswer)
        {

            FlowQuestionStatistics retVal = new FlowQuestionStatistics();

            // Sorts the shared AnswerStats in place by ordinal choice text, so A comes before B
            // and "10" comes before "2". The helpers below walk AnswerStats in this order, and
            // getIsCorrect copies flags in this order when the stat and bar counts are equal.
            AnswerStats.Sort((AnswerStats1, AnswerStats2) => string.CompareOrdinal(AnswerStats1.choice.ToString(), AnswerStats2.choice.ToString()));

            switch (this.getQuestionDefinition().QuestionType)
            {
                case QuestionType.MultipleChoice:
                case QuestionType.TrueFalse:
                    // TrueFalse and MultipleChoice share one bar builder. Their flags come from
                    // the defined answers in definition order.
                    retVal.AnswerDistribution = this.getQuestionStatisticsTrueFalseMultipleChoice(ShowRightAnswer);
                    retVal.AnswerIsCorrect = new List<bool>();
                    retVal.AnswerIsCorrect = this.getIsCorrect(retVal.AnswerDistribution);
                    break;
                case QuestionType.MultipleSelect:
                    retVal.AnswerDistribution = this.getQuestionStatisticsMultipleSelect(ShowRightAnswer);
                    retVal.AnswerIsCorrect = new List<bool>();
                    retVal.AnswerIsCorrect = this.getIsCorrect(retVal.AnswerDistribution);
                    // For MultipleSelect, the histogram adds a per-option count next to the
                    // per-combination bars above, so a response AC counts once for A and once for
                    // C.
                    retVal.AnswerHistogramDistribution = this.getHistogram();
                    retVal.AnswerIsCorrectHistogram = this.getIsCorrectHistogram();
                    break;
                case QuestionType.Numeric:
                    retVal.AnswerDistribution = this.getQuestionStatisticsNumeric(ShowRightAnswer);
                    retVal.AnswerIsCorrect = new List<bool>();
                    // Numeric has its own flag builder because all of its right stats are merged
                    // into one bar.
                    retVal.AnswerIsCorrect = this.getIsCorrectNumeric(retVal.AnswerDistribution);
                    break;
                case QuestionType.ShortAnswer:
                    // Short answers get both an indented JSON word-cloud list and ordinary bars,
                    // built from the same AnswerStats.
                    retVal.AnswerDistributionText = JsonConvert.SerializeObject(this.getQuestionStatisticsShortAnswer(ShowRightAnswer), Formatting.Indented);
                    retVal.AnswerDistribution = this.getQuestionStatisticsShortAnswerBarsAndPie(ShowRightAnswer);
                    retVal.AnswerIsCorrect = new List<bool>();
                    retVal.AnswerIsCorrect = this.getIsCorrect(retVal.AnswerDistribution);
                    break;
            }

            // Both lists are built by walking StudentResponses in stored order, so entry n of each
            // describes the same response.
            retVal.AnswerOverTimeDistribution = this.getTimesStatistics();
            retVal.ResponseIsCorrectTime = this.getCorrectResponseDistribution();

            return retVal;
        }

        /// <summary>
        /// Returns one IsCorrectResponse flag per stored response, in StudentResponses order, while
        /// holding the same lock that AddStudentResponse takes.
        /// </summary>
        public List<bool> getCorrectResponseDistribution()
        {
            List<bool> answIsCorrect = new List<bool>();
            lock (StudentResponses)
            {
                foreach (FlowResponse response in StudentResponses)
                {
                    answIsCorrect.Add(response.IsCorrectResponse);

                }
            }
            return answIsCorrect;
        }

        /// <summary>
        /// Returns only the word-cloud JSON, always including right answers that nobody typed, with
        /// weight 0. The bar and flag lists are left as a new FlowQuestionStatistics has them.
        /// </summary>
        public FlowQuestionStatistics getWordCloudStatistics()
        {

            FlowQuestionStatistics retVal = new FlowQuestionStatistics();
            retVal.AnswerDistributionText = string.Empty;
            retVal.AnswerDistributionText = JsonConvert.SerializeObject(this.getQuestionStatisticsShortAnswer(true), Formatting.Indented);

            return retVal;
        }


        /// <summary>
        /// Pairs each stored response text with its answer time in seconds. For example, a response
        /// "B" given after 1.5 s becomes ("B", 1.5). Identical texts stay as separate entries.
        /// </summary>
        List<KeyValuePair<string, double>> getTimesStatistics()
        {
            List<KeyValuePair<string, double>> answers = new List<KeyValuePair<string, double>>();
            KeyValuePair<string, double> responseTime;

            lock (StudentResponses)
            {
                foreach (FlowResponse response in StudentResponses)
                {
                    responseTime = new KeyValuePair<string, double>(response.Response, response.TimeToResponse.TotalSeconds);
                    answers.Add(responseTime);
                }
            }
            return answers;
        }

        /// <summary>
        /// Produces one bar per option for MultipleSelect. It uses the counts kept in
        /// AnswerHistogramStats, adds a zero bar for every defined option that has no entry yet,
        /// and then sorts by label.
        /// </summary>
        private List<KeyValuePair<string, double>> getHistogram()
        {
            List<KeyValuePair<string, double>> retList = new List<KeyValuePair<string, double>>();
            bool includedInList = false;
            KeyValuePair<string, double> keyValuePair;
           

            // While AnswerStats is still empty no response has been counted, so every defined
            // option gets a zero bar instead of being read from AnswerHistogramStats.
            if (AnswerStats.Count == 0)
            {
                foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
                {
                    keyValuePair = new KeyValuePair<string, double>(answer.Answer, 0);
                    retList.Add(keyValuePair);
                }
            }
            else
            {
                foreach (FlowAnswerStat answerStat in AnswerHistogramStats)
                {
                    keyValuePair = new KeyValuePair<string, double>(answerStat.choice, answerStat.choiceCount);
                    retList.Add(keyValuePair);
                }
            }

            // Fills the gaps: any defined option whose text is not already a label is appended
            // with a count of 0. includedInList is reset after each option so that one match does
            // not carry over to the next option.
            foreach(FlowAnswer answer in this.getQuestionDefinition().Answers)
            {
                foreach(KeyValuePair<string, double> pair in retList)
                {
                    if(pair.Key.CompareTo(answer.Answer) == 0)
                    {
                        includedInList = true;
                        break;
                    }
                }

                if(!includedInList)
                {
                    keyValuePair = new KeyValuePair<string, double>(answer.Answer, 0);
                    retList.Add(keyValuePair);
                }

                includedInList = false;
            }

            // With ten numbered options, the labels 1 to 9 are zero-padded before sorting. Sorting
            // the plain strings would give 1, 10, 2 and so on; with padding the order is 01 to 09,
            // then 10. Letter labels and shorter number lists already sort correctly without
            // padding.
            if (!(this.getQuestionDefinition().UseLetters) && this.getQuestionDefinition().QuestionType == QuestionType.MultipleSelect && this.getQuestionDefinition().Answers.Count == 10)
            {
                var list = retList.Select(keyValuePair => keyValuePair.Key == "10" ? keyValuePair : new KeyValuePair<string, double>("0" + keyValuePair.Key, keyValuePair.Value)).ToList();
                list = list.OrderBy(keyValuePair => keyValuePair.Key).ToList();
                return list;
            }
            else
            {
                retList = retList.OrderBy(keyValuePair => keyValuePair.Key).ToList();

                return retList;
            }
        }

        //True/False
        private List<KeyValuePair<string, double>> getQuestionStatisticsTrueFalseMultipleChoice(bool ShowRightAnswer)
        {
            // Builds bars for TrueFalse and MultipleChoice. TrueFalse choices 1, A or T become the
            // newq_true text, and 2, B or F become the newq_false text, whether the raw choice was
            // a digit or a letter. With ten numbered MultipleChoice options, labels 1 to 9 are
            // zero-padded as in getHistogram so that they sort correctly.
            List<KeyValuePair<string, double>> answers = new List<KeyValuePair<string, double>>();
            KeyValuePair<string, double> keyValuePair = new KeyValuePair<string, double>();
            // Zero bars for every defined option are produced only when nothing has been counted
            // yet and right answers are to be shown. With an empty AnswerStats and ShowRightAnswer
            // false, the else branch loops over no entries and the result is empty.
            if (AnswerStats.Count == 0 && ShowRightAnswer)
            {
                foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
                {
                    if (this.getQuestionDefinition().QuestionType == QuestionType.TrueFalse)
                    {
                        if ((answer.Answer.CompareTo("1") == 0) || (answer.Answer.CompareTo("A") == 0) || (answer.Answer.CompareTo("T") == 0))
                        {
                            keyValuePair = new KeyValuePair<string, double>(rm.GetString("newq_true"), 0);
                        }
                        if ((answer.Answer.CompareTo("2") == 0) || (answer.Answer.CompareTo("B") == 0) || (answer.Answer.CompareTo("F") == 0))
                        {
                            keyValuePair = new KeyValuePair<string, double>(rm.GetString("newq_false"), 0);
                        }
                    }
                    else if (this.getQuestionDefinition().QuestionType == QuestionType.MultipleChoice && !(this.getQuestionDefinition().UseLetters) && this.getQuestionDefinition().Answers.Count == 10)
                    {
                        keyValuePair = answer.Answer == "10" ? new KeyValuePair<string, double>(answer.Answer, 0) : new KeyValuePair<string, double>("0" + answer.Answer, 0);
                    }
                    else
                    {
                        keyValuePair = new KeyValuePair<string, double>(answer.Answer, 0);
                    }
                    answers.Add(keyValuePair);
                }
            }
            else
            {
                foreach (FlowAnswerStat answerStat in AnswerStats)
                {
                    if (this.getQuestionDefinition().QuestionType == QuestionType.TrueFalse)
                    {
                        if ((answerStat.choice.CompareTo("1") == 0) || (answerStat.choice.CompareTo("A") == 0) || (answerStat.choice.CompareTo("T") == 0))
                        {
                            keyValuePair = new KeyValuePair<string, double>(rm.GetString("newq_true"), answerStat.choiceCount);
                        }
                        if ((answerStat.choice.CompareTo("2") == 0) || (answerStat.choice.CompareTo("B") == 0) || (answerStat.choice.CompareTo("F") == 0))
                        {
                            keyValuePair = new KeyValuePair<string, double>(rm.GetString("newq_false"), answerStat.choiceCount);
                        }
                    }
                    else if(this.getQuestionDefinition().QuestionType == QuestionType.MultipleChoice && !(this.getQuestionDefinition().UseLetters) && this.getQuestionDefinition().Answers.Count == 10)
                    {
                        keyValuePair = answerStat.choice == "10" ? new KeyValuePair<string, double>(answerStat.choice, answerStat.choiceCount) : new KeyValuePair<string, double>("0" + answerStat.choice, answerStat.choiceCount);
                    }
                    else
                    {
                        keyValuePair = new KeyValuePair<string, double>(answerStat.choice, answerStat.choiceCount);
                    }
                    answers.Add(keyValuePair);
                }
            }

            // Only the padded ten-option case is re-sorted here. In the other cases the bars
            // follow AnswerStats, which getQuestionStatistics has already sorted.
            if(this.getQuestionDefinition().QuestionType == QuestionType.MultipleChoice && !(this.getQuestionDefinition().UseLetters) && this.getQuestionDefinition().Answers.Count == 10)
            {
                return answers = answers.OrderBy(q => q.Key).ToList();
            }

            return answers;
        }

        /// <summary>
        /// Builds bars for short answers. When nothing has been counted yet, it lists the defined
        /// answers with 0, and right answers appear only when ShowRightAnswer is set. Otherwise it
        /// lists every typed choice whose count is above 0, plus right choices when they are to be
        /// shown, and then appends any right answer from the definition that is not already a
        /// label.
        /// </summary>
        private List<KeyValuePair<string, double>> getQuestionStatisticsShortAnswerBarsAndPie(bool ShowRightAnswer)
        {
            List<KeyValuePair<string, double>> answers = new List<KeyValuePair<string, double>>();
            KeyValuePair<string, double> keyValuePair;
            bool HaveMiss = false;
            if (AnswerStats.Count == 0)
            {
                foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
                {
                    if (!answer.IsCorrect || ShowRightAnswer)
                    {
                        keyValuePair = new KeyValuePair<string, double>(answer.Answer, 0);
                        answers.Add(keyValuePair);
                    }
                }
            }
            else
            {
                foreach (FlowAnswerStat answerStat in AnswerStats)
                {
                    // Operator precedence groups this test as (right and shown) or counted. A
                    // wrong choice with a count of 0 is dropped, and a right one with no count is
                    // kept only when answers are shown.
                    if (answerStat.choiceIsRight && ShowRightAnswer || answerStat.choiceCount > 0)
                    {
                        keyValuePair = new KeyValuePair<string, double>(answerStat.choice, answerStat.choiceCount);
                        answers.Add(keyValuePair);
                    }
                }
                if (ShowRightAnswer)
                {
                    //let's add right responses with no choice
                    foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
                    {
                        if (answer.IsCorrect)
                        {
                            // HaveMiss ends true only when the scan reaches the end without
                            // finding a label equal to the right answer. A match resets it to
                            // false and stops the scan.
                            foreach (KeyValuePair<string, double> intlista in answers)
                            {
                                if (answer.Answer == intlista.Key)
                                {
                                    HaveMiss = false;
                                    break;
                                }
                                else
                                {
                                    HaveMiss = true;
                                }
                            }
                            if (HaveMiss)
                            {
                                keyValuePair = new KeyValuePair<string, double>(answer.Answer, 0);
                                answers.Add(keyValuePair);
                            }
                        }
                    }
                }
            }
            return answers;
        }

        /// <summary>
        /// Builds bars for MultipleSelect, one per distinct combination a student sent.
        /// correctAnswer joins the texts of the right options in definition order, so right options
        /// A and C give "AC". That string is then compared with the bar labels, which are the
        /// combinations as they were counted.
        /// </summary>
        private List<KeyValuePair<string, double>> getQuestionStatisticsMultipleSelect(bool ShowRightAnswer)
        {
            List<KeyValuePair<string, double>> answers = new List<KeyValuePair<string, double>>();
            string correctAnswer = string.Empty;
            KeyValuePair<string, double> keyValuePair;

            foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
            {
                if (answer.IsCorrect)
                {
                    correctAnswer += answer.Answer;
                }
            }
            foreach (FlowAnswerStat answerStat in AnswerStats)
            {
                if (answerStat.choiceIsRight && ShowRightAnswer || answerStat.choiceCount > 0)
                {
                    keyValuePair = new KeyValuePair<string, double>(answerStat.choice, answerStat.choiceCount);
                    answers.Add(keyValuePair);
                }
            }   
            // When the full right combination has no bar yet, it is added with a count of 0 and
            // all bars are sorted. If it already has a bar, or no option is right, the early
            // return keeps AnswerStats order, which was sorted ordinally before this call.
            if (ShowRightAnswer)
            {
                if (answers.Any(intlista => intlista.Key.CompareTo(correctAnswer) == 0) || string.IsNullOrEmpty(correctAnswer))
                {
                    return answers;
                }
                else
                {
                    answers.Add(new KeyValuePair<string, double>(correctAnswer, 0));
                }
            }
            answers = answers.OrderBy(q => q.Key).ToList();

            return answers;
        }

        //Numeric
        private List<KeyValuePair<string, double>> getQuestionStatisticsNumeric(bool ShowRightAnswer)
        {
            // Builds bars for Numeric. All right stats are merged into a single bar labelled with
            // correctAnswer and carrying their summed count, while wrong values keep one bar each.
            // Example: with right answer 5 and stats 5 (right, 1), 5.0 (right, 2) and 7 (wrong,
            // 3), the result is ("5", 3) and ("7", 3).
            List<KeyValuePair<string, double>> answers = new List<KeyValuePair<string, double>>();
            string correctAnswer = string.Empty;
            KeyValuePair<string, double> keyValuePair;
            int rightAnswers = 0;
            bool rightAnswerInserted = false;

            foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
            {
                if (answer.IsCorrect)
                {
                    correctAnswer += answer.Answer;
                }
            }

            foreach (FlowAnswerStat answerStat in AnswerStats)
            {               
                if (answerStat.choiceIsRight)
                {
                    rightAnswers += answerStat.choiceCount;
                }
            }

            foreach (FlowAnswerStat answerStat in AnswerStats)
            {
                // A right stat passes when answers are shown or when any right response exists; a
                // wrong stat needs at least one response. rightAnswerInserted ensures that only
                // the first passing right stat produces the merged bar.
                if (answerStat.choiceIsRight && ShowRightAnswer || (answerStat.choiceCount > 0 && !answerStat.choiceIsRight) || (answerStat.choiceIsRight && rightAnswers > 0))
                {
                    if(answerStat.choiceIsRight)
                    {
                        if(!rightAnswerInserted)
                        {
                            keyValuePair = new KeyValuePair<string, double>(correctAnswer, rightAnswers);
                            answers.Add(keyValuePair);
                            rightAnswerInserted = true;
                        }
                    }
                    else if(!answerStat.choiceIsRight)
                    {
                        keyValuePair = new KeyValuePair<string, double>(answerStat.choice, answerStat.choiceCount);
                        answers.Add(keyValuePair);
                    }
                }
            }

            // If no right stat exists at all, the merged bar is missing and is added here with
            // rightAnswers, which is then 0. As in the MultipleSelect builder, the early return
            // skips the sort.
            if (ShowRightAnswer)
            {
                if (answers.Any(intlista => intlista.Key.CompareTo(correctAnswer) == 0) || string.IsNullOrEmpty(correctAnswer))
                {
                    return answers;
                }
                else
                {
                    answers.Add(new KeyValuePair<string, double>(correctAnswer, rightAnswers));
                }
            }
            answers = answers.OrderBy(q => q.Key).ToList();

            return answers;
        }

        /// <summary>
        /// Builds word-cloud entries for short answers. Each entry carries the text, the count as
        /// weight and the right flag, for every typed choice that was counted or, when answers are
        /// shown, is right. With ShowRightAnswer, right answers from the definition that nobody
        /// typed are appended with weight 0.
        /// </summary>
        private List<WordCloudStat> getQuestionStatisticsShortAnswer(bool ShowRightAnswer)
        {
            List<WordCloudStat> txtanswers = new List<WordCloudStat>();
            WordCloudStat txtAnswer;
            bool HaveMiss = false;
            foreach (FlowAnswerStat answerStat in AnswerStats)
            {
                if (answerStat.choiceIsRight && ShowRightAnswer || answerStat.choiceCount > 0)
                {
                    txtAnswer = new WordCloudStat { text = answerStat.choice, weight = answerStat.choiceCount, isCorrect = answerStat.choiceIsRight };
                    txtanswers.Add(txtAnswer);
                }
            }

            if (ShowRightAnswer)
            {
                //let's add right responses with no choice
                foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
                {
                    // Here HaveMiss is set when the defined answer already has an entry. The test
                    // below therefore adds an answer only when it is right and absent, for example
                    // a right answer "PARIS" that no student typed.
                    foreach (WordCloudStat wordCloudStat in txtanswers)
                    {
                        if (answer.Answer.CompareTo(wordCloudStat.text) == 0)
                        {
                            HaveMiss = true;
                            break;
                        }
                    }
                    if((!HaveMiss && answer.IsCorrect)  || ((txtanswers.Count==0) && answer.IsCorrect))
                    {
                        txtAnswer = new WordCloudStat { text = answer.Answer, weight = 0, isCorrect = answer.IsCorrect };
                        txtanswers.Add(txtAnswer);
                    }
                    HaveMiss = false;
                }
            }
            return txtanswers;
        }

        /// <summary>
        /// Builds one flag per bar in valores. For MultipleSelect, Numeric and ShortAnswer, the
        /// approach depends on how the number of AnswerStats entries compares with the number of
        /// bars. For TrueFalse and MultipleChoice, the result is simply the IsCorrect value of each
        /// defined answer, in definition order.
        /// </summary>
        private List<bool> getIsCorrect(List<KeyValuePair<string, double>> valores)
        {
            var rightAnswers = new List<bool>();
            bool HaveMiss = false;

            if (this.getQuestionDefinition().QuestionType == QuestionType.MultipleSelect || this.getQuestionDefinition().QuestionType == QuestionType.Numeric || this.getQuestionDefinition().QuestionType == QuestionType.ShortAnswer)
            {
                // Fewer stats than bars means bars were added for right answers that nobody chose.
                // Each bar label is looked up in AnswerStats, with HaveMiss recording a match, and
                // a label with no stat gets true. Example: a stat "AB" (wrong, 2) with bars "AB"
                // and the added "AC" gives false, then true.
                if (AnswerStats.Count < valores.Count)
                {
                    foreach (KeyValuePair<string, double> valor in valores)
                    {
                        foreach (FlowAnswerStat answerStat in AnswerStats)
                        {
                            if (answerStat.choice.CompareTo(valor.Key) == 0)
                            {
                                HaveMiss = true;
                                rightAnswers.Add(answerStat.choiceIsRight);
                                break;
                            }
                        }
                        if (!HaveMiss)
                        {
                            rightAnswers.Add(true);
                        }
                        HaveMiss = false;
                    }
                }
                // When the counts are equal, the flags are copied straight from AnswerStats in its
                // sorted order.
                if (AnswerStats.Count == valores.Count)
                {
                    foreach (FlowAnswerStat answerStat in AnswerStats)
                    {
                        rightAnswers.Add(answerStat.choiceIsRight);
                    }
                }
                // More stats than bars means some stats were left out of the bars. The same rule
                // the bar builders use keeps only stats that were counted or are right.
                if (AnswerStats.Count > valores.Count)
                {
                    foreach (FlowAnswerStat answerStat in AnswerStats)
                    {
                        if (answerStat.choiceCount > 0 || answerStat.choiceIsRight)
                        {
                            rightAnswers.Add(answerStat.choiceIsRight);
                        }
                    }
                }
            }
            else
            {
                foreach (FlowAnswer answerStat in this.getQuestionDefinition().Answers)
                {
                    rightAnswers.Add(answerStat.IsCorrect);
                }
            }

            return rightAnswers;
        }
        /// <summary>
        /// Uses the same three cases as getIsCorrect, for the Numeric bars. The merged right bar is
        /// labelled with the joined right answer, so when no stat has exactly that text, the lookup
        /// gives true for it. When there are more stats than bars, only counted stats are kept,
        /// without the extra rule for right stats.
        /// </summary>
        private List<bool> getIsCorrectNumeric(List<KeyValuePair<string, double>> valores)
        {
            var rightAnswers = new List<bool>();
            bool HaveMiss = false;

            if (AnswerStats.Count < valores.Count)
            {
                foreach (KeyValuePair<string, double> valor in valores)
                {
                    foreach (FlowAnswerStat answerStat in AnswerStats)
                    {
                        if (answerStat.choice.CompareTo(valor.Key) == 0)
                        {
                            HaveMiss = true;
                            rightAnswers.Add(answerStat.choiceIsRight);
                            break;
                        }
                    }
                    if (!HaveMiss)
                    {
                        rightAnswers.Add(true);
                    }
                    HaveMiss = false;
                }
            }
            if (AnswerStats.Count == valores.Count)
            {
                foreach (FlowAnswerStat answerStat in AnswerStats)
                {
                    rightAnswers.Add(answerStat.choiceIsRight);
                }
            }
            if (AnswerStats.Count > valores.Count)
            {
                foreach (FlowAnswerStat answerStat in AnswerStats)
                {
                    if (answerStat.choiceCount > 0)
                    {
                        rightAnswers.Add(answerStat.choiceIsRight);
                    }
                }
            }

            return rightAnswers;
        }

        //Histogram
        private List<bool> getIsCorrectHistogram()
        {
            // Flags for the histogram come from the defined answers in definition order, one per
            // option.
            List<bool> rightAnswers = new List<bool>();

            foreach (FlowAnswer answerStat in this.getQuestionDefinition().Answers)
            {
                rightAnswers.Add(answerStat.IsCorrect);
            }
            return rightAnswers;

        }


        /// <summary>
        /// Adds one count, or with decrease removes one, for the stat whose choice equals the
        /// response text, and mirrors the change in the per-option histogram. Only stats that
        /// already exist are touched: a response with no matching AnswerStats entry changes no
        /// count and no histogram entry. The histogram update runs once for each matching stat.
        /// </summary>
        void updateQuestionStatistics(FlowResponse response, bool decrease = false)
        {
            int choiceCount;

            lock(AnswerStats)
            {
                foreach (FlowAnswerStat answerStat in this.AnswerStats)
                {
                    if (answerStat.choice.CompareTo(response.Response) == 0)
                    {
                        choiceCount = answerStat.choiceCount;
                        if (decrease)
                            choiceCount--;
                        else
                            choiceCount++;

                        // This runs with the raw response text and the response's right flag. The
                        // per-option split happens only for MultipleSelect questions.
                        this.updateHistogramStats(response.Response, response.IsCorrect, decrease);

                        answerStat.choiceCount = choiceCount;
                    }
                }
            }
        }

        /// <summary>
        /// Splits a MultipleSelect response into single options for AnswerHistogramStats. "10" is
        /// first replaced by "0" so that each option is one character; for example "1310" becomes
        /// "130", meaning options 1, 3 and 10. On increase, a zero-count stat is built for each
        /// option, with "0" stored as choice "10", before doIncreaseAnswerHistogramStats counts
        /// them. On decrease, no stats are created.
        /// </summary>
        void updateHistogramStats(string response, bool isRight, bool decrease)
        {
            if (this.getQuestionDefinition().QuestionType == QuestionType.MultipleSelect)
            {
                if (response.Contains("10"))
                {
                    response = response.Replace("10", "0");
                }
                if (decrease)
                {
                    this.doDecreaseAnswerHistogramStats(AnswerHistogramStats, response, isRight);
                }
                else
                {
                    for (int i = 0; i <= response.Length - 1; i++)
                    {
                        FlowAnswerStat stat = new FlowAnswerStat();

                        if (response[i].ToString().CompareTo("0") == 0)
                        {
                            stat.choice = "10";
                        }
                        else
                        {
                            stat.choice = response[i].ToString();
                        }
                        stat.choiceIsRight = isRight;
                        stat.choiceCount = 0;

                        if(response[i].ToString() == "0")
                        {
                            if(AnswerHistogramStats.FirstOrDefault(j => j.choiceName == "10") == null)
                            {
                                AnswerHistogramStats.Add(stat);
                            }
                        }
                        else
                        {
                            if (AnswerHistogramStats.FirstOrDefault(j => j.choiceName == response[i].ToString()) == null)
                            {
                                AnswerHistogramStats.Add(stat);
                            }
                        }   
                    }
                    this.doIncreaseAnswerHistogramStats(AnswerHistogramStats, response, isRight);
                }
            }
        }

        /// <summary>
        /// "0" is expanded back to "10", and every stat whose choice appears as a substring is
        /// counted. Without letters, each option is compared as one character, with "10" tested
        /// as "0". The response "130" becomes "1310", and that matches stats 1, 3 and 10. The right
        /// flag of each matched stat is overwritten with this response's flag.
        /// </summary>
        void doIncreaseAnswerHistogramStats(List<FlowAnswerStat> stats, string choice, bool isRight)
        {
            if(choice.Contains("0"))
            {
                choice = choice.Replace("0", "10");
            }

            for (int i = 0; i <= stats.Count - 1; i++)
            {
                if (this.getQuestionDefinition().UseLetters)
                {
                    if (choice.Contains(stats[i].choice))
                    {
                        stats[i].choiceCount = stats[i].choiceCount + 1;
                        stats[i].choiceIsRight = isRight;
                    }
                }
                else 
                {
                    if (choice.Replace("10", "0").Contains(stats[i].choice == "10" ? "0" : stats[i].choice))
                    {
                        stats[i].choiceCount = stats[i].choiceCount + 1;
                        stats[i].choiceIsRight = isRight;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors doIncreaseAnswerHistogramStats with the same matching, but subtracts one from
        /// each matched stat and overwrites its right flag. It receives the response being
        /// replaced, before its new text is stored.
        /// </summary>
        void doDecreaseAnswerHistogramStats(List<FlowAnswerStat> stats, string choice, bool isRight)
        {
            if (choice.Contains("0"))
            {
                choice = choice.Replace("0", "10");
            }
            for (int i = 0; i <= stats.Count - 1; i++)
            {
                if (this.getQuestionDefinition().UseLetters)
                {
                    if (choice.Contains(stats[i].choice))
                    {
                        stats[i].choiceCount = stats[i].choiceCount - 1;
                        stats[i].choiceIsRight = isRight;
                    }
                }
                else 
                {
                    if (choice.Replace("10", "0").Contains(stats[i].choice == "10" ? "0" : stats[i].choice))
                    {
                        stats[i].choiceCount = stats[i].choiceCount - 1;
                        stats[i].choiceIsRight = isRight;
                    }
                }
            }
        }

        /// <summary>
        /// Every definition read in this class goes through this cast of the base Question, so
        /// Question must hold a FlowQuestionDefinition or the cast throws. The constructor and
        /// setQuestionDefinition put one there.
        /// </summary>
        public FlowQuestionDefinition getQuestionDefinition()
        {
            return (FlowQuestionDefinition)Question;
        }

        public void setQuestionDefinition(FlowQuestionDefinition questionDefinition)
        {
            Question = questionDefinition;
        }

        // Getting response by device Id
        public FlowResponse GetResponseByStudent(FlowParticipant participant)
        {
            // Returns the first stored response whose participant has the same device id as the
            // given participant, or null if there is none. Responses are matched by device, not by
            // student.
            FlowParticipant fs = new FlowParticipant();

            lock (StudentResponses)
            {
                foreach (FlowResponse response in StudentResponses)
                {
                    fs = (FlowParticipant)response.TeachingSessionStudent;
                    if (fs.FlowDevice.DeviceId.CompareTo(participant.FlowDevice.DeviceId) == 0)
                    {
                        return response;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Performs the same device lookup with the id passed directly. The ids are compared with
        /// string.CompareTo, which is culture-sensitive, and the first match wins.
        /// </summary>
        public FlowResponse GetResponseByDeviceId(string deviceId)
        {
            lock (StudentResponses)
            {
                foreach (FlowResponse response in StudentResponses)
                {
                    if(deviceId.CompareTo(((FlowParticipant)response.TeachingSessionStudent).FlowDevice.DeviceId) == 0)
                    {
                        return response;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Looks up by the student id of each participant's student record instead of the device,
        /// and returns the first match or null.
        /// </summary>
        public FlowResponse GetResponseByStudentId(string StudentId)
        {
            lock (StudentResponses)
            {
                foreach (FlowResponse response in StudentResponses)
                {
                    if (StudentId.CompareTo(((FlowParticipant)response.TeachingSessionStudent).getStudent().StudentId) == 0)
                    {
                        return response;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Counts stored responses whose participant is currently Connected, whether or not that
        /// participant has answered.
        /// </summary>
        public int GetResponsesIfParticipantIsConnected()
        {
            int responses = 0;
            lock (StudentResponses)
            {
                foreach (ITeachingSessionResponse response in StudentResponses)
                {
                    if (((FlowParticipant)response.TeachingSessionStudent).FlowParticipantStatus == FlowParticipantStatus.Connected)
                    {
                        responses++;
                    }
                }
            }
            return responses;
        }

        /// <summary>
        /// Counts responses that carry an answer. For most types this means a non-empty Response
        /// text. For ConstructedResponse the answer is read from Comment, except for participants
        /// whose device type is vPad2, whose answer is read from Response.
        /// </summary>
        public int GetResponsesOfParticipants()
        {
            int responses = 0;
            lock (StudentResponses)
            {
                if(this.getQuestionDefinition().QuestionType != QuestionType.ConstructedResponse)
                {
                foreach (FlowResponse response in StudentResponses)
                    {
                        if (!String.IsNullOrEmpty(response.Response))
                        {
                            responses++;
                        }
                    }
                }
                else
                {
                    foreach (FlowResponse response in StudentResponses)
                    {
                        if(((FlowParticipant)response.TeachingSessionStudent).FlowDevice.DeviceInfo.Type != FlowDeviceType.vPad2)
                        {
                            if (!String.IsNullOrEmpty(response.Comment))
                            {
                                responses++;
                            }
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(response.Response))
                            {
                                responses++;
                            }
                        }
                    }
                }
            }
            return responses;
        }


        /// <summary>
        /// Returns a response only when its participant is Connected and has the given student id,
        /// so the stored response of a disconnected student gives null.
        /// </summary>
        public FlowResponse GetResponseByStudentIdIfParticipantIsConnected(string StudentId)
        {
            lock (StudentResponses)
            {
                foreach (FlowResponse response in StudentResponses)
                {
                    if (((FlowParticipant)response.TeachingSessionStudent).FlowParticipantStatus == FlowParticipantStatus.Connected && ((FlowParticipant)response.TeachingSessionStudent).getStudent().StudentId == StudentId)
                    {
                        return response;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Appends the response while holding the StudentResponses lock, the same object the
        /// lookups above lock on.
        /// </summary>
        private void AddStudentResponse(FlowResponse r)
        {
            lock (StudentResponses)
            {
                StudentResponses.Add(r);
            }
        }

        /// <summary>
        /// Records a student's answer, replacing the one already stored for the same device. The
        /// order matters: the old response's counts are removed while its old text is still set,
        /// then the new text and time are stored, CorrectQuestion grades the response, and only
        /// then are counts added for the new text. wasNew comes back true when there was no stored
        /// response or the stored one had no text.
        /// </summary>
        public FlowResponse AddOrUpdateResponseByStudent(FlowParticipant participant, string response, TimeSpan responseTime, bool loadingSession, ref bool wasNew)
        {
            FlowParticipant fs;
            FlowResponse r = null;

            lock (StudentResponses)
            {
                foreach (FlowResponse response2 in StudentResponses)
                {
                    fs = (FlowParticipant)response2.TeachingSessionStudent;
                    if (fs.FlowDevice.DeviceId != participant.FlowDevice.DeviceId)
                        continue;

                    r = response2;
                    // isChanged marks that the student had already answered and that this call
                    // changes the answer.
                    if (response2.Response != null)
                    {
                        r.isChanged = true;
                    }

                    // A live answer discards any teacher override, so the grade falls back to the
                    // automatic value. While a saved session is being loaded, the teacher's values
                    // are kept.
                    if (!loadingSession)
                    {
                        r.TeacherValue = 0;
                        r.TeacherComment = string.Empty;
                        r.CorrectResponseByTeacher = false;
                    }

                    break;
                }
            }

            if (r != null)
            {
                // Removes the old response's counts before Response is overwritten. Doing this
                // afterwards would decrement the new choice instead.
                this.updateQuestionStatistics(r, true);
                wasNew = string.IsNullOrEmpty(r.Response);
            }
            else
            {
                wasNew = true;
                r = new FlowResponse();
                r.TeachingSessionStudent = participant;
                r.TeachingSessionQuestion = this;
            }
            r.Response = response;
            r.TimeToResponse = responseTime;
            r.CorrectQuestion(loadingSession);

            //add or update status
            this.AddStudentResponse(r);


            // Counts the new text, including its per-option histogram split for MultipleSelect.
            this.updateQuestionStatistics(r, false);

            return r;
        }


        /// <summary>
        /// Sums one value per stored response, using TeacherValue where the teacher corrected the
        /// response and the automatic Value otherwise. Example: values 1 and 0.5, with a teacher
        /// override of 1 on the second, give 2.
        /// </summary>
        public double GetCumulativeGrade()
        {
            double grade = 0;
            foreach (FlowResponse r in StudentResponses)
            {
                if (r.CorrectResponseByTeacher)
                {
                    grade += r.TeacherValue;
                }
                else
                {
                    grade += r.Value;
                }
            }
            return grade;
        }

        public List<FlowAnswer> GetCorrectAnswers()
        {
            return getQuestionDefinition().GetCorrectAnswers();
        }

        /// <summary>
        /// Returns the AnswerStats entries flagged right, in AnswerStats order.
        /// </summary>
        public List<FlowAnswerStat> GetCorrectAnswersAnswerStat()
        {
            List<FlowAnswerStat> correctResponsesAnswerStat = new List<FlowAnswerStat>();

            foreach (FlowAnswerStat answerStat in AnswerStats)
            {
                if(answerStat.choiceIsRight)
                {
                    correctResponsesAnswerStat.Add(answerStat);
                }
            }
            return correctResponsesAnswerStat;
        }

        /// <summary>
        /// Joins the choices of the right stats into one label, so right stats A and C give "AC";
        /// with no right stat the result is an empty string. ModifyQuestionAnswersMAAnswerStats
        /// compares against this label.
        /// </summary>
        public string GetCorrectAnserwsLabelMAAnswerStats()
        {
            string responseCorrectLabel = string.Empty;

            foreach (FlowAnswerStat answerStat in GetCorrectAnswersAnswerStat())
            {
                if (string.IsNullOrEmpty(responseCorrectLabel))
                {
                    responseCorrectLabel = answerStat.choice;
                }
                else
                {
                    responseCorrectLabel += answerStat.choice;
                }
            }
            return responseCorrectLabel;
        }

        /// <summary>
        /// Maps the question type to a localized name from the resource manager. Unknown, and any
        /// value not listed, falls back to newq_qtype_na.
        /// </summary>
        public string QuestionTypeDescription()
        {
            switch (this.getQuestionDefinition().QuestionType)
            {
                case QuestionType.MultipleSelect:
                    return rm.GetString("newq_qtype_ma");
                case QuestionType.MultipleChoice:
                    return rm.GetString("newq_qtype_mc");
                case QuestionType.Numeric:
                    return rm.GetString("newq_qtype_nu");
                case QuestionType.ShortAnswer:
                    return rm.GetString("newq_qtype_st");
                case QuestionType.TrueFalse:
                    return rm.GetString("newq_qtype_tf");
                 case QuestionType.ConstructedResponse:
                    return rm.GetString("newq_qtype_co");
                case QuestionType.Informative:
                    return rm.GetString("newq_qtype_Inf");
                default:
                    return rm.GetString("newq_qtype_na");
            }
        }
        /// <summary>
        /// Fills this question from a query-style string of name=value pairs joined by &amp;.
        /// getHttpParam returns values as raw text, and they are unescaped only where Unescape is
        /// called. Settings shared by both layouts are read first. The presence of "&amp;ra=" then
        /// selects the older layout, where the right answer arrives in ra and the answers are
        /// generated; the newer layout lists each answer in an/pv/ic/dv parameters. Answers are
        /// appended to the existing list, so a second call adds to that list rather than replacing
        /// it.
        /// </summary>
        public void parseHTTPRequest(string req)
        {
            int idx = 0, QUE_TYPE = 0, xpos = -1;
            int answerNumber = 0;
            int MQ_TYPE = 0;
            int ext_QUE_TYPE = 0;
            string s = null;
            string displayV = null;
            double percentvalue = 0;
            bool isCorrect = false;

            // A null request leaves the question untouched, including AllowChangeAnswer.
            if (req == null)
                return;
            
            getQuestionDefinition().AllowChangeAnswer = DomainConfig.AllowChangeAnswer;
            // getHttpParam never returns null, so every s != null check in this method passes and
            // the length test decides. The answer count in ac is parsed with no fallback, and two
            // answers are assumed when it is missing.
            s = getHttpParam(req, "ac");
            if (s != null && s.Length > 0)
            {
                answerNumber = Int32.Parse(s);
            }
            else
            {
                answerNumber = 2;
            }

            s = getHttpParam(req, "qid");
            if (s != null && s.Length > 0)
                getQuestionDefinition().ExternalId = s;
            
            s = getHttpParam(req, "qg");
            if (s != null && s.Length > 0)
            {
                try
                {
                    // The grade is read with the invariant culture, so "2.5" means two and a half
                    // on any machine. Negative values become 0, and text that cannot be parsed
                    // also becomes 0.
                    getQuestionDefinition().Value = Double.Parse(Unescape(s), System.Globalization.CultureInfo.InvariantCulture);
                    getQuestionDefinition().Value = getQuestionDefinition().Value < 0 ? 0 : getQuestionDefinition().Value;
                }
                catch (Exception)
                {
                    getQuestionDefinition().Value = 0;
                }
            }

            s = getHttpParam(req, "qp");
            if (s != null && s.Length > 0)
            {
                try
                {
                    // A trailing percent sign is cut off first, so "25%" is stored as 25. In the
                    // older layout, this value is multiplied by 100 further down unless the source
                    // is WORKSPACE.
                    if (s.Contains("%"))
                    {
                        s = s.Substring(0, s.IndexOf("%"));
                    }
                    getQuestionDefinition().Penalty = Double.Parse(Unescape(s), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    getQuestionDefinition().Penalty = 0;
                }
            }

            s = getHttpParam(req, "qn");
            if (s != null && s.Length > 0)
            {
                getQuestionDefinition().Stem = Unescape(s);
            }

            s = getHttpParam(req, "qrat");
            if (s != null && s.Length > 0)
            {
                try
                {
                    getQuestionDefinition().ErrorMargin = Double.Parse(Unescape(s), System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    getQuestionDefinition().ErrorMargin = 0;
                }
            }

            s = getHttpParam(req, "aa");
            if (s != null && s.Length > 0)
            {
                // Only the text true, in any letter case, enables auto-advance; any other value,
                // or no value, disables it. AutoFinish, and AdvancedMode in the newer layout, are
                // left unchanged when their parameter is absent.
                getQuestionDefinition().AutoAdvance = s.ToLower() == "true";
            }
            else
            {
                getQuestionDefinition().AutoAdvance = false;
            }

            s = getHttpParam(req, "af");
            if (s != null && s.Length > 0)
            {
                getQuestionDefinition().AutoFinish = s.ToLower() == "true";
            }

            s = getHttpParam(req, "apc");
            if (s != null && s.Length > 0)
            {
                // Partial credit and the tag flags below accept either 1 or true.
                getQuestionDefinition().AllowPartialCredit = s == "1" || s.ToLower() == "true";
            }

            s = getHttpParam(req, "qct");
            if (s != null && s.Length > 0)
            {
                // TryParse sets QUE_TYPE to 0 on unreadable text, so a bad qct sets content type 0
                // instead of throwing.
                Int32.TryParse(s, out QUE_TYPE);
                getQuestionDefinition().QuestionContentType = (FlowContentType)QUE_TYPE;
            }

            s = getHttpParam(req, "qcc");
            if (s != null && s.Length > 0)
            {
                getQuestionDefinition().QuestionContent = Unescape(s);
            }
            else
            {
                // An absent qcc clears any content left from an earlier call, and an absent qccex
                // below does the same for external content.
                getQuestionDefinition().QuestionContent = string.Empty;
            }

            s = getHttpParam(req, "qctex");
            if (s != null && s.Length > 0)
            {
                Int32.TryParse(s, out ext_QUE_TYPE);
                getQuestionDefinition().QuestionExtContentType = (FlowContentType)ext_QUE_TYPE;
            }

            s = getHttpParam(req, "qccex");
            if (s != null && s.Length > 0)
            {
                getQuestionDefinition().SetExternalContent(Unescape(s));
            }
            else
            {
                getQuestionDefinition().QuestionExtContent = string.Empty;
            }

            s = getHttpParam(req, "ul");
            if (s != null && s.Length > 0)
                getQuestionDefinition().UseLetters = s == "1" || s.ToLower() == "true";

            s = getHttpParam(req, "vtcl");
            if (s != null && s.Length > 0)
                TagInfo.CustomTooltipText = Unescape(s);

            s = getHttpParam(req, "vtira");
            if (s != null && s.Length > 0)
                TagInfo.IncludeRightAnswerTooltip = (s.CompareTo("1") == 0) || (s.ToLower().CompareTo("true") == 0);

            s = getHttpParam(req, "vtuct");
            if (s != null && s.Length > 0)
                TagInfo.ShowCustomTooltip = (s.CompareTo("1") == 0) || (s.ToLower().CompareTo("true") == 0);

            // The icon defaults to "-1" when vtii is absent. A vtii that is present but unreadable
            // gives "0", because TryParse resets xpos.
            TagInfo.Icon = "-1";
            s = getHttpParam(req, "vtii");
            if (s != null && s.Length > 0)
            {
                Int32.TryParse(s, out xpos);
                TagInfo.Icon = xpos.ToString();
            }

            s = getHttpParam(req, "vtlt");
            if (s != null && s.Length > 0)
                TagInfo.TextIncluded = Unescape(s);

            // Only the older layout carries an ra parameter, so its presence picks the branch. The
            // test looks for "&ra=", so ra must follow another parameter to be detected.
            if (req.Contains("&ra=") == false)      //new version of question format.
            {
                s = getHttpParam(req, "qt");
                if (s != null && s.Length > 0)
                {
                    // qt is cast straight to QuestionType here and must be numeric. It has to be
                    // set before the answer loop, because ShortAnswer decoding below depends on
                    // it.
                    getQuestionDefinition().QuestionType = (QuestionType)(Int32.Parse(s));
                }
                else
                {
                    getQuestionDefinition().QuestionType = QuestionType.Unknown;
                }

                s = getHttpParam(req, "qs");
                if (s != null && s.Length > 0)
                {
                    QuestionSource = (FlowQuestionSource)(Int32.Parse(s));
                }
                else
                {
                    QuestionSource = FlowQuestionSource.impromptu;
                }

                // Reads answers 1 to ac. pv and ic are parsed with no fallback, so every index
                // must have them. pv accepts a comma as decimal separator, so "33,3" becomes 33.3.
                // For ShortAnswer, the answer and display texts go through DecodeShortTextAnswers.
                for (idx = 1; idx <= answerNumber; idx++)
                {
                    FlowAnswer answ = new FlowAnswer();
                    
                    s = getHttpParam(req, "an" + idx.ToString());
                    if (this.getQuestionDefinition().QuestionType == QuestionType.ShortAnswer)
                    {
                        s = DecodeShortTextAnswers(s);
                    }
                    percentvalue = Double.Parse(getHttpParam(req, "pv" + idx.ToString()).Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    isCorrect = Boolean.Parse(getHttpParam(req, "ic" + idx.ToString()));
                    displayV = getHttpParam(req, "dv" + idx.ToString());
                    if (this.getQuestionDefinition().QuestionType == QuestionType.ShortAnswer)
                    {
                        displayV = DecodeShortTextAnswers(displayV);
                    }

                    // MultipleSelect answers get zero-based internal ids and the other types get
                    // one-based ids, which matches the numbering in
                    // CreateAnswerForFlow16QuestionsTagAndPowerPointNoAdvancedMode.
                    answ.InternalId = getQuestionDefinition().QuestionType == QuestionType.MultipleSelect ? (idx - 1).ToString() : idx.ToString();
                    answ.Answer = s;
                    answ.PercentValue = percentvalue;
                    answ.DisplayValue = displayV;
                    answ.IsCorrect = isCorrect;                 
                    getQuestionDefinition().Answers.Add(answ);
                }

                s = getHttpParam(req, "maxt");
                if (s != null && s.Length > 0)
                {
                    // A time in mm:ss form goes through parseTimeToSeconds, so "01:30" gives 90
                    // seconds. Plain text such as "45" is taken as a number of seconds.
                    if (s.Contains(":")) //"00:00" format need to be converted
                    {
                        int responseTimeInSeconds = parseTimeToSeconds(Unescape(s));
                        getQuestionDefinition().MaxTime = new TimeSpan(0, 0, responseTimeInSeconds);

                        // For the POWERPNT source with a time in mm:ss form, qt is read again
                        // through the 0 to 6 table of the older layout, replacing the direct cast
                        // above. A qt value outside that table keeps the cast value.
                        if (QuestionSource == FlowQuestionSource.POWERPNT)
                        {
                            s = getHttpParam(req, "qt");
                            if (s != null && s.Length > 0)
                            {
                                switch (s)
                                {
                                    case "0":
                                        getQuestionDefinition().QuestionType = QuestionType.TrueFalse;
                                        break;
                                    case "1":
                                        getQuestionDefinition().QuestionType = QuestionType.MultipleChoice;
                                        break;
                                    case "2":
                                        getQuestionDefinition().QuestionType = QuestionType.MultipleSelect;
                                        break;
                                    case "3":
                                        getQuestionDefinition().QuestionType = QuestionType.ShortAnswer;
                                        break;
                                    case "4":
                                        getQuestionDefinition().QuestionType = QuestionType.Numeric;
                                        break;
                                    case "5":
                                        getQuestionDefinition().QuestionType = QuestionType.ConstructedResponse;
                                        break;
                                    case "6":
                                        getQuestionDefinition().QuestionType = QuestionType.Informative;
                                        break;
                                }
                            }
                            else
                            {
                                getQuestionDefinition().QuestionType = QuestionType.Unknown;
                            }
                        }
                    }
                    else
                    {
                        getQuestionDefinition().MaxTime = new TimeSpan(0, 0, Int32.Parse(s));
                    }
                }
                else
                {
                    // No maxt means a 60-second limit, in both layouts.
                    getQuestionDefinition().MaxTime = new TimeSpan(0, 0, 60);
                }

                s = getHttpParam(req, "am");
                if (s != null && s.Length > 0)
                {
                    getQuestionDefinition().AdvancedMode = s.ToLower() == "true";
                }
            }
            else //old version of question format (using Tag and PowerPoint)
            {
                // The older layout marks the question as Flow1 and maps qt through a fixed table:
                // 0 TrueFalse, 1 MultipleChoice, 2 MultipleSelect, 3 ShortAnswer, 4 Numeric, 5
                // ConstructedResponse, 6 Informative. Any other number leaves the type as it was.
                this.QuestionVersionType = FlowQuestionVersionType.Flow1;

                s = getHttpParam(req, "qt");
                if (s != null && s.Length > 0)
                {
                    switch (s)
                    {
                        case "0":
                            getQuestionDefinition().QuestionType = QuestionType.TrueFalse;
                            break;
                        case "1":
                            getQuestionDefinition().QuestionType = QuestionType.MultipleChoice;
                            break;
                        case "2":
                            getQuestionDefinition().QuestionType = QuestionType.MultipleSelect;
                            break;
                        case "3":
                            getQuestionDefinition().QuestionType = QuestionType.ShortAnswer;
                            break;
                        case "4":
                            getQuestionDefinition().QuestionType = QuestionType.Numeric;
                            break;
                        case "5":
                            getQuestionDefinition().QuestionType = QuestionType.ConstructedResponse;
                            break;
                        case "6":
                            getQuestionDefinition().QuestionType = QuestionType.Informative;
                            break;
                    }
                }
                else
                {
                    getQuestionDefinition().QuestionType = QuestionType.Unknown;
                }

                // In this layout, qct codes 1 and 6 set the main content type and the other codes
                // set the external content type. Unless the code is 1 or 6, QuestionContentType
                // keeps the number cast in the shared section above, and that value decides how
                // qcc is stored next.
                s = getHttpParam(req, "qct");
                if (s != null && s.Length > 0)
                {
                    Int32.TryParse(s, out QUE_TYPE);
                    switch (QUE_TYPE)
                    {
                        case 0:
                            getQuestionDefinition().QuestionExtContentType = FlowContentType.Image;
                            break;
                        case 1:
                            getQuestionDefinition().QuestionContentType = FlowContentType.Text;
                            break;
                        case 2:
                            getQuestionDefinition().QuestionExtContentType = FlowContentType.ImageURL;
                            break;
                        case 3:
                            getQuestionDefinition().QuestionExtContentType = FlowContentType.VideoURL;
                            break;
                        case 4:
                            getQuestionDefinition().QuestionExtContentType = FlowContentType.HTMLURL;
                            break;
                        case 5:
                            getQuestionDefinition().QuestionExtContentType = FlowContentType.YOUTUBEURL;
                            break;
                        case 6:
                            getQuestionDefinition().QuestionContentType = FlowContentType.HTMLContent;
                            break;
                        default:
                            getQuestionDefinition().QuestionExtContentType = FlowContentType.Unknown;
                            break;
                    }
                }
                else
                {
                    getQuestionDefinition().QuestionExtContentType = FlowContentType.Image;
                }

                s = getHttpParam(req, "qcc");
                if (s != null && s.Length > 0)
                {
                    // Content that is not Text is treated as external: it is unescaped into the
                    // external content, the main content is cleared and its type is set to
                    // Unknown. Text content is kept raw, without unescaping.
                    if (getQuestionDefinition().QuestionContentType != FlowContentType.Text)
                    {
                        getQuestionDefinition().SetExternalContent(Unescape(s));
                        getQuestionDefinition().QuestionContent = string.Empty;
                        getQuestionDefinition().QuestionContentType = FlowContentType.Unknown;
                    }
                    else
                    {
                        getQuestionDefinition().QuestionContent = s;
                    }
                }

                s = getHttpParam(req, "am");
                if (s != null && s.Length > 0)
                {
                    getQuestionDefinition().AdvancedMode = s.ToLower() == "true";
                }

                // In advanced mode, each answer is read from an/pv/ic/dv as in the newer layout.
                // Otherwise the single decoded ra value is the right answer, and the answer list
                // is generated from it and from ac.
                if (getQuestionDefinition().AdvancedMode)
                {
                    CreateAnswerForFlow16QuestionsTagAndPowerPointAdvancedMode(req, answerNumber);
                }
                else
                {
                    s = getHttpParam(req, "ra");
                    if (string.IsNullOrEmpty(s))
                    {
                        s = string.Empty;
                    }
                    s = DecodeShortTextAnswers(s);
                    CreateAnswerForFlow16QuestionsTagAndPowerPointNoAdvancedMode(s, answerNumber);
                }

                // src may be a name or a number. POWERPNT and WORKSPACE also force an image as
                // external content, and no src means a Tag source.
                s = getHttpParam(req, "src");
                if (s != null && s.Length > 0)
                {
                    if(s.ToString().CompareTo("POWERPNT")==0)
                    {
                        QuestionSource = FlowQuestionSource.POWERPNT;
                        getQuestionDefinition().QuestionExtContentType = FlowContentType.Image;
                    }
                    else if(s.ToString().CompareTo("WORKSPACE")==0)
                    {
                        QuestionSource = FlowQuestionSource.WORKSPACE;
                        getQuestionDefinition().QuestionExtContentType = FlowContentType.Image;
                    }
                    else
                    {
                        QuestionSource = (FlowQuestionSource)(Int32.Parse(s));
                    }
                }
                else
                {
                    QuestionSource = FlowQuestionSource.Tag;
                }

                // The penalty is scaled by 100 in this layout, so 0.25 becomes 25, except for
                // WORKSPACE questions.
                if (QuestionSource != FlowQuestionSource.WORKSPACE)
                {
                    getQuestionDefinition().Penalty = getQuestionDefinition().Penalty * 100;
                }

                s = getHttpParam(req, "maxt");
                if (s != null && s.Length > 0)
                {
                    // The older layout always expects mm:ss, and any other text yields 0 seconds
                    // from parseTimeToSeconds.
                    getQuestionDefinition().MaxTime = new TimeSpan(0, 0, parseTimeToSeconds(Unescape(s)));
                }
                else
                {
                    getQuestionDefinition().MaxTime = new TimeSpan(0, 0, 60);
                }
            }
        }

        /// <summary>
        /// Generates the answer list for the older layout from the right-answer text tvalue and the
        /// option count. Right options get 100 percent and the others 0, except for MultipleSelect
        /// with partial credit. ConstructedResponse, Informative and any other type outside the
        /// five cases get no answers.
        /// </summary>
        public void CreateAnswerForFlow16QuestionsTagAndPowerPointNoAdvancedMode(string tvalue, int answerCount)
        {
            bool UseLetters = getQuestionDefinition().UseLetters;
            switch (this.getQuestionDefinition().QuestionType)
            {
                case QuestionType.TrueFalse:
                    FlowAnswer trueAnswer;
                    // Both the true and the false answer are always added, and tvalue may name the
                    // right one as a letter, a digit or the localized label. The answer text
                    // follows UseLetters, either A/B or 1/2, with internal ids 1 and 2. If tvalue
                    // matches neither, both answers are wrong.
                    if (tvalue == "A" | tvalue == "1" | tvalue == rm.GetString("newq_true"))
                    {
                        trueAnswer = new FlowAnswer { Answer = (UseLetters ? "A" : "1"), DisplayValue = rm.GetString("newq_true"), IsCorrect = true, InternalId = "1", PercentValue = 100 };
                    }
                    else
                    {
                        trueAnswer = new FlowAnswer { Answer = (UseLetters ? "A" : "1"), DisplayValue = rm.GetString("newq_true"), IsCorrect = false, InternalId = "1", PercentValue = 0 };
                    }
                    FlowAnswer falseAnswer;
                    if (tvalue == "B" | tvalue == "2" | tvalue == rm.GetString("newq_false"))
                    {
                        falseAnswer = new FlowAnswer { Answer = (UseLetters ? "B" : "2"), DisplayValue = rm.GetString("newq_false"), IsCorrect = true, InternalId = "2", PercentValue = 100 };
                    }
                    else
                    {
                        falseAnswer = new FlowAnswer { Answer = (UseLetters ? "B" : "2"), DisplayValue = rm.GetString("newq_false"), IsCorrect = false, InternalId = "2", PercentValue = 0 };
                    }
                    this.getQuestionDefinition().Answers.Add(trueAnswer);
                    this.getQuestionDefinition().Answers.Add(falseAnswer);
                    break;
                case QuestionType.Numeric:
                    FlowAnswer numericAnswer;
                    // The right value is normalized through an invariant-culture round trip, so
                    // "3.50" becomes "3.5". Text that cannot be parsed falls back to a right
                    // answer of "0".
                    try
                    {
                        numericAnswer = new FlowAnswer { Answer = Double.Parse(Unescape(tvalue), System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture), DisplayValue = Double.Parse(Unescape(tvalue), System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture), IsCorrect = true, PercentValue = 100, InternalId = "1" };
                    }
                    catch (Exception)
                    {
                        numericAnswer = new FlowAnswer { Answer = "0", DisplayValue = "0", IsCorrect = true, PercentValue = 100, InternalId = "1" };
                    }
                    this.getQuestionDefinition().Answers.Add(numericAnswer);
                    break;
                case QuestionType.MultipleSelect:
                    // With partial credit, each correct option is worth 100 divided by the length
                    // of the right-answer string. For example, "AC" gives 50 to each of A and C. A
                    // "10" in a right answer for numbered options counts as one character.
                    double AnswerStatsLength = getQuestionDefinition().UseLetters ? tvalue.Length : tvalue.Replace("10", "0").Length;
                    if (getQuestionDefinition().UseLetters)
                    {
                        // Letters are generated from A: i = 0 gives character code 65, which is A,
                        // so an answerCount of 4 creates A to D. An option is right when its
                        // letter appears anywhere in tvalue, so "AC" marks A and C.
                        for (int i = 0; (i < answerCount); i++)
                        {
                            char lit = Convert.ToChar((64 + (i + 1)));
                            numericAnswer = new FlowAnswer();
                            numericAnswer.Answer = lit.ToString();
                            numericAnswer.DisplayValue = lit.ToString();
                            numericAnswer.IsCorrect = tvalue.Contains(lit.ToString());
                            numericAnswer.InternalId = i.ToString();
                            FlowAnswer numericAnswer2 = numericAnswer;
                            if (getQuestionDefinition().AllowPartialCredit)
                            {
                                numericAnswer2.PercentValue = numericAnswer2.IsCorrect ? (100 / AnswerStatsLength) : (0);
                            }
                            else
                            {
                                numericAnswer2.PercentValue = numericAnswer2.IsCorrect ? (100) : (0);
                            }
                            getQuestionDefinition().Answers.Add(numericAnswer2);
                        }
                    }
                    else
                    {
                        for (int i = 1; (i <= answerCount); i++)
                        {
                            numericAnswer = new FlowAnswer();
                            numericAnswer.Answer = i.ToString();
                            numericAnswer.DisplayValue = i.ToString();
                            // Options are matched by substring. A "10" in the right answer marks
                            // only option 10, so option "1" is not taken from inside it.
                            numericAnswer.IsCorrect = i == 10 ? tvalue.Contains("10") : tvalue.Replace("10", string.Empty).Contains(i.ToString());
                            FlowAnswer numericAnswer2 = numericAnswer;
                            numericAnswer.InternalId = (i - 1).ToString();
                            if (getQuestionDefinition().AllowPartialCredit)
                            {
                                numericAnswer2.PercentValue = numericAnswer2.IsCorrect ? (100 / AnswerStatsLength) : (0);
                            }
                            else
                            {
                                numericAnswer2.PercentValue = numericAnswer2.IsCorrect ? (100) : (0);
                            }
                            getQuestionDefinition().Answers.Add(numericAnswer2);
                        }
                    }
                    break;
                case QuestionType.MultipleChoice:
                        FlowAnswer fa;
                        // For MultipleChoice, tvalue must equal one option exactly, such as "B" or
                        // "2"; any other value leaves all options wrong.
                        for (int i = 1; (i <= answerCount); i++)
                        {
                            if (getQuestionDefinition().UseLetters)
                            {
                                char lit = Convert.ToChar((64 + i));
                                numericAnswer = new FlowAnswer();
                                numericAnswer.DisplayValue = lit.ToString();
                                numericAnswer.Answer = lit.ToString();
                                numericAnswer.IsCorrect = (tvalue.CompareTo(lit.ToString()) == 0);
                                numericAnswer.InternalId = i.ToString();
                                fa = numericAnswer;
                                fa.PercentValue = fa.IsCorrect ? (100) : (0);
                            }
                            else
                            {
                                numericAnswer = new FlowAnswer();
                                numericAnswer.DisplayValue = i.ToString();
                                numericAnswer.Answer = i.ToString();
                                numericAnswer.IsCorrect = (tvalue.CompareTo(i.ToString()) == 0);
                                numericAnswer.InternalId = i.ToString();
                                fa = numericAnswer;
                                fa.PercentValue = fa.IsCorrect ? (100) : (0);
                            }
                            getQuestionDefinition().Answers.Add(fa);
                        }
                    break;
                case QuestionType.ShortAnswer:
                    FlowAnswer shortAnswer;
                    // An empty right answer still yields one right answer, with empty text.
                    if (String.IsNullOrEmpty(tvalue))
                    {

                        numericAnswer = new FlowAnswer { Answer = string.Empty, IsCorrect = true, PercentValue = 100, InternalId = "1" };
                        shortAnswer = numericAnswer;
                        getQuestionDefinition().Answers.Add(shortAnswer);
                    }
                    else
                    {
                        // Several right texts are joined by a fixed separator string, and each
                        // non-empty piece becomes an upper-cased right answer. Ids follow the
                        // position of the piece, so an empty piece leaves a gap in the numbering.
                        string[] txtvalues = tvalue.Split(new string[] { "€Respuesta€" }, StringSplitOptions.None);
                        if (txtvalues.Any())
                        {
                            for (int i = 0; i < txtvalues.Count(); i++)
                            {
                                if (string.IsNullOrEmpty(txtvalues[i]))
                                {
                                    continue;
                                }
                                numericAnswer = new FlowAnswer { Answer = txtvalues[i].ToUpper(), IsCorrect = true, PercentValue = 100, InternalId = (i + 1).ToString() };
                                shortAnswer = numericAnswer;
                                getQuestionDefinition().Answers.Add(shortAnswer);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads each of answerCount answers from the an/pv/ic parameters, as the newer layout
        /// does, but uses the answer text as its display value. Internal ids are one-based for
        /// MultipleChoice and zero-based for every other type, and pv and ic must be present for
        /// each index.
        /// </summary>
        public void CreateAnswerForFlow16QuestionsTagAndPowerPointAdvancedMode(string req, int answerCount)
        {
            {
                string s, displayV;
                bool isCorrect;
                string ans;
                double percentvalue;
                for (int idx = 1; (idx <= answerCount); idx++)
                {
                    FlowAnswer answ = new FlowAnswer();

                    s = getHttpParam(req, "an" + idx.ToString());
                    percentvalue = Double.Parse(getHttpParam(req, "pv" + idx.ToString()).Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
                    isCorrect = Boolean.Parse(getHttpParam(req, "ic" + idx.ToString()));
                    displayV = getHttpParam(req, "dv" + idx.ToString());
                    string answerID = this.getQuestionDefinition().QuestionType == QuestionType.MultipleChoice ? idx.ToString() : (idx - 1).ToString();
                    answ.InternalId = answerID;
                    answ.Answer = s;
                    answ.PercentValue = percentvalue;
                    answ.DisplayValue = s;
                    answ.IsCorrect = isCorrect;
                    getQuestionDefinition().Answers.Add(answ);
                }
            }
        }


        /// <summary>
        /// Percent-decodes the text with Uri.UnescapeDataString, so %20 becomes a space. A plus
        /// sign is not turned into a space.
        /// </summary>
        public string Unescape(string Enc)
        {
            return Uri.UnescapeDataString(Enc);
        }

        /// <summary>
        /// Finds the first occurrence of name= anywhere in the string and returns the raw text up
        /// to the next &amp; or the end, with every %00 sequence removed. A missing parameter gives
        /// an empty string, never null. Example: looking up ac in "qt=2&amp;ac=4" finds position 5
        /// and returns "4".
        /// </summary>
        private string getHttpParam(string url, string param)
        {
            int pos = 0, pos_fi = 0;

            pos = url.IndexOf(param + "=");
            if (pos < 0)
            {
                return string.Empty;
            }
            pos_fi = url.IndexOf("&", pos);
            if (pos_fi < 0)
                pos_fi = url.Length;

            string r = url.Substring(pos + param.Length + 1, pos_fi - pos - param.Length - 1);

            return r.Replace("%00", string.Empty); ;
        }

        /// <summary>
        /// Accepts only five-character mm:ss text and returns 0 for anything else. Spaces count as
        /// zeros, so " 2:30" becomes "02:30" and gives 150 seconds.
        /// </summary>
        public static int parseTimeToSeconds(string timeStr)
        {
            if (timeStr.Length != 5)
                return 0;
            timeStr = timeStr.Replace(" ", "0");
            var tempo = timeStr.Split(':');
            return Int32.Parse(tempo[0]) * 60 + Int32.Parse(tempo[1]);
        }

        /// <summary>
        /// Calls CorrectQuestion(false) on each stored response, the same flag
        /// AddOrUpdateResponseByStudent passes outside session loading.
        /// </summary>
        public void CorrectResponses()
        {
            foreach (FlowResponse response in StudentResponses)
            {
                response.CorrectQuestion(false);
            }
        }

        /// <summary>
        /// Replaces the answer list with a new empty list instead of clearing it, so a reference to
        /// the list taken earlier still holds the old answers.
        /// </summary>
        public void RemoveAnswers()
        {
            getQuestionDefinition().Answers = new List<FlowAnswer>();
        }

        /// <summary>
        /// Counts stored responses whose text compares equal to response under string.CompareTo,
        /// which is culture-sensitive. A null argument gives 0.
        /// </summary>
        public double CountSameResponses(string response)
        {
            if (response == null)
            {
                return 0;
            }

            double responses = 0;
            foreach (FlowResponse flreponse in StudentResponses)
            {
                if (response.CompareTo(flreponse.Response) == 0)
                {
                    responses++;
                }
            }
            return responses;
        }

        /// <summary>
        /// Holds one entry per counted choice text, with its count and right flag.
        /// updateQuestionStatistics changes only the counts of entries already present, and the
        /// Numeric and ShortAnswer Modify methods may add an entry.
        /// </summary>
        public List<FlowAnswerStat> AnswerStats { get; set; }
        /// <summary>
        /// Holds per-option counts for MultipleSelect, filled one option at a time by
        /// updateHistogramStats, so a response AC adds one to A and one to C.
        /// </summary>
        public List<FlowAnswerStat> AnswerHistogramStats { get; set; }
        public List<FlowAnswerStat> AnswerResponseOvertime { get; set; }

        /// <summary>
        /// Changes which answer is right after the question was asked, identified by answer text.
        /// For Numeric, ShortAnswer and MultipleSelect, the definition is changed first and
        /// AnswerStats second. The Numeric and ShortAnswer stats steps read the updated definition
        /// when they need to create a missing entry.
        /// </summary>
        public void ModifyQuesitonAnswers(string value)
        {
            switch (this.getQuestionDefinition().QuestionType)
            {
                case QuestionType.MultipleChoice:
                case QuestionType.TrueFalse:
                    this.ModifyQuestionAnswersTFMC(value);
                    break;
                case QuestionType.ShortAnswer:
                    this.ModifyQuestionAnswersShotText(value);
                    this.ModifyQuestionAnswersShotTextAnswerStats(value);
                    break;
                case QuestionType.Numeric:
                    this.ModifyQuestionAnswersNumeric(value);
                    this.ModifyQuestionAnswersNumericAnswerStats(value);
                    break;
                case QuestionType.MultipleSelect:
                    this.ModifyQuestionAnswersMA(value);
                    this.ModifyQuestionAnswersMAAnswerStats(value);
                    break;
            }
        }

        /// <summary>
        /// value may be the localized true or false label, which is first turned into A/B or 1/2.
        /// The matching answer has its right state toggled and every other answer is made wrong, so
        /// afterwards at most one answer is right, and choosing the current right answer again
        /// leaves none right. AnswerStats flags are not changed here.
        /// </summary>
        public void ModifyQuestionAnswersTFMC(string value)
        {
            if (this.getQuestionDefinition().QuestionType == QuestionType.TrueFalse)
            {
                if (value.CompareTo(rm.GetString("newq_true")) == 0)
                {
                    value = this.getQuestionDefinition().UseLetters ? "A" : "1";
                }
                if (value.CompareTo(rm.GetString("newq_false")) == 0)
                {
                    value = this.getQuestionDefinition().UseLetters ? "B" : "2";
                }
            }

            foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
            {
                if (answer.Answer.CompareTo(value) == 0)
                {
                    if (answer.IsCorrect)
                    {
                        answer.IsCorrect = false;
                        answer.PercentValue = 0;
                    }
                    else
                    {
                        answer.IsCorrect = true;
                        answer.PercentValue = 100;
                    }
                }
                else
                {
                    answer.IsCorrect = false;
                    answer.PercentValue = 0;
                }
            }
        }

        /// <summary>
        /// value is the full right combination, such as "AC" or "1310". Sending the current
        /// combination clears all right answers. Otherwise all answers are cleared first, and then
        /// each option in value is marked right with 100 percent.
        /// </summary>
        public void ModifyQuestionAnswersMA(string value)
        {
            if (this.getQuestionDefinition().GetCorrectAnserwsLabel().CompareTo(value) == 0)
            {
                foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
                {
                    answer.IsCorrect = false;
                    answer.PercentValue = 0;
                }
            }
            else
            {
                foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
                {
                    answer.IsCorrect = false;
                    answer.PercentValue = 0;
                }
                // The 10 is taken out first so that its digits are not read as options 1 and 0.
                // For example, "1310" marks option 10, and the remaining "13" marks options 1 and
                // 3.
                if(value.Contains("10"))
                {
                    value = value.Replace("10", string.Empty).Trim();

                    foreach (FlowAnswer flAnswer in this.getQuestionDefinition().Answers)
                    {
                        if(flAnswer.Answer.CompareTo("10") == 0)
                        {
                            flAnswer.IsCorrect = true;
                            flAnswer.PercentValue = 100;
                        }
                    }
                }

                // Each character of value is matched exactly against the answer texts, so the
                // letter option A is matched only by the character A.
                foreach (FlowAnswer answer in value.SelectMany(let => this.getQuestionDefinition().Answers.Cast<FlowAnswer>().Where(ans => ans.Answer.CompareTo(let.ToString()) == 0)))
                {
                    answer.IsCorrect = true;
                    answer.PercentValue = 100;
                }
            }
        }

        /// <summary>
        /// Sending the current right label, joined from the right stats, clears every right flag.
        /// Otherwise only the stat whose choiceName equals the whole combination becomes right.
        /// </summary>
        public void ModifyQuestionAnswersMAAnswerStats(string value)
        {
            if (this.GetCorrectAnserwsLabelMAAnswerStats().CompareTo(value) == 0)
            {
                
                foreach (FlowAnswerStat answerStat in this.AnswerStats)
                {
                    answerStat.choiceIsRight = false;
                }
            }
            else
            {
                foreach (FlowAnswerStat answerStat in this.AnswerStats)
                {
                    answerStat.choiceIsRight = answerStat.choiceName.CompareTo(value) == 0;
                }
            }
        }

        /// <summary>
        /// Toggles an answer whose text equals value. Any other answer is rewritten to value and
        /// made right, so a question with right answer 5 given the value 7 ends with one right
        /// answer, 7. The error margin is reset to 0.
        /// </summary>
        public void ModifyQuestionAnswersNumeric(string value)
        {
            foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
            {
                if (answer.Answer.CompareTo(value) == 0)
                {
                    if (answer.IsCorrect)
                    {
                        answer.IsCorrect = false;
                        answer.PercentValue = 0;
                    }
                    else
                    {
                        answer.IsCorrect = true;
                        answer.PercentValue = 100;
                    }
                }
                else
                {
                    answer.Answer = value;
                    answer.IsCorrect = true;
                    answer.PercentValue = 100;
                }
            }
            this.getQuestionDefinition().ErrorMargin = 0;
        }

        /// <summary>
        /// The stat equal to value has its right flag toggled, and all other stats are made wrong.
        /// If no stat has that text and the updated definition has a right answer with it, a new
        /// stat is added with that choice and its right flag set.
        /// </summary>
        public void ModifyQuestionAnswersNumericAnswerStats(string value)
        {
            bool foundAnswer = false;
            foreach (FlowAnswerStat answerStat in this.AnswerStats)
            {
                if (answerStat.choice.CompareTo(value) == 0)
                {                        
                    answerStat.choiceIsRight = !answerStat.choiceIsRight;
                    foundAnswer = true;
                }
                else
                {
                    answerStat.choiceIsRight = false;
                }
            }
            if(!foundAnswer)
            {
                foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
                {
                    if(answer.Answer.CompareTo(value) == 0 && answer.IsCorrect)
                    {
                        AnswerStats.Add(new FlowAnswerStat() { choice = value, choiceIsRight = answer.IsCorrect });
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles a right short answer. An existing right answer equal to value is removed, a
        /// wrong one is made right, and a new right answer is appended when none matches. The
        /// removal is followed by an immediate return, so the foreach never advances after the list
        /// has changed.
        /// </summary>
        public void ModifyQuestionAnswersShotText(string value)
        {
            bool foundAnswer = false;
            foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
            {
                if (answer.Answer.CompareTo(value) == 0)
                {
                    if (answer.IsCorrect)
                    {
                        this.getQuestionDefinition().Answers.Remove(answer);
                        return;
                    }
                    else
                    {
                        answer.IsCorrect = true;
                        answer.PercentValue = 100;
                        foundAnswer = true;
                    }
                }
            }

            if (!foundAnswer)
            {
                this.getQuestionDefinition().Answers.Add(new FlowAnswer() { Answer = value, IsCorrect = true, DisplayValue = value, PercentValue=100 });
            }

        }

        /// <summary>
        /// Toggles the right flag of every stat equal to value. If none matches, a right stat is
        /// added when the definition, already updated, has a right answer with that text; after a
        /// removal above no right answer matches, so no stat is added.
        /// </summary>
        public void ModifyQuestionAnswersShotTextAnswerStats(string value)
        {
            bool foundAnswer = false;
            foreach (FlowAnswerStat answerStat in this.AnswerStats)
            {
                if (answerStat.choice.CompareTo(value) == 0)
                {
                    answerStat.choiceIsRight = !answerStat.choiceIsRight;
                    foundAnswer = true;
                }
            }
            if (!foundAnswer)
            {
                foreach (FlowAnswer answer in this.getQuestionDefinition().Answers)
                {
                    if (answer.Answer.CompareTo(value) == 0 && answer.IsCorrect)
                    {
                        AnswerStats.Add(new FlowAnswerStat() { choice = value, choiceIsRight = answer.IsCorrect });
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Percent-decodes text in pieces of 32000 characters and joins the results, and null or
        /// empty input gives an empty string. After decoding, any literal %20 left in a piece
        /// becomes a plus sign and %27 becomes an apostrophe, so "%2520" decodes to "%20" and then
        /// to "+". A 70000-character input is handled as pieces of 32000, 32000 and 6000.
        /// </summary>
        public static string DecodeShortTextAnswers(string msg)
        {
            string resMsg = string.Empty;
            int maxSize = 32000;
            if (string.IsNullOrEmpty(msg))
            {
                msg = string.Empty;
            }
            for (int count = 0; count * maxSize < msg.Length; count++)
            {
                var sub = count * maxSize;
                var subCount = maxSize;
                if (subCount + sub > msg.Length)
                {
                    subCount = msg.Length - (count * maxSize);
                }
                resMsg += Uri.UnescapeDataString(msg.Substring(sub, subCount)).Replace("%20", "+").Replace("%27", "'");
            }
            return resMsg;
        }
    }
}
