/*
 * Turns the student responses to the current teaching-session question into a capped, sorted
 * answer distribution for the results view. UpdateResult rebuilds per-answer counts into rawData.
 * CreateResultsZoneState passes a copy of rawData to CreateAnswerDistributionReport. That method
 * can fold all correct rows into one, merges rows whose answers share a key, sorts by question
 * type and folds overflow into an Other row. The resulting AnswerDistributionState also carries a
 * display mode, chosen from whether a report exists, whether the question has started and the
 * session state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using Lightwave.Core;
using Srs.Core;
using SteamPunkMessaging;

namespace garviNo.Desktop.SRS
{
    public class AnswerDistributionReport : SrsReport
    {
        /// <summary>
        /// Per-answer counts from the last UpdateResult; null before the first update and after
        /// Clear, which leaves the next state's Data null.
        /// </summary>
        private List<IAnswerDistribution> rawData;
        /// <summary>
        /// State built by the latest CreateResultsZoneState call; Clear blanks its correct-answer
        /// text but keeps the object.
        /// </summary>
        private AnswerDistributionState currentAnswerDistributionState;
        /// <summary>
        /// Correct-response count copied in UpdateResult and passed to each new state; Clear does
        /// not reset it.
        /// </summary>
        private int totalCorrect;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnswerDistributionReport"/> class.
        /// </summary>
        public AnswerDistributionReport()
		{
		}

        /// <summary>
        /// Direction for the sort helpers; None makes them return their input collection itself
        /// rather than a sorted copy.
        /// </summary>
        public enum SortOrder
        {
            Ascending,
            Descending,
            None
        }

        /// <summary>
        /// Resolved from the container when the instance is constructed; CreateResultsZoneState
        /// reads question start, session state and the current question's answer from it.
        /// </summary>
        private ISrsSessionController sessionController = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();

        /// <summary>
        /// Updates the result of the current distribution by raw data retrieved from view update message.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <returns></returns>
		public override ResultsZoneState UpdateResult(ViewUpdateMessage msg)
        {
			// The title changes only on refresh messages; otherwise the previous title is kept
			// while the counts still update.
			if (msg.ShouldRefresh)
			{
				Title = msg.CurrentTeachingSessionQuestion.Question.Description;
            }

            // Counts are rebuilt from all student responses on every message, not incremented.
            rawData = GetAnswerDistribution(msg.CurrentTeachingSessionQuestion);
            totalCorrect = msg.CurrentTeachingSessionQuestion.TotalCorrect;

			return GenerateResultsZoneState();
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        /// <returns></returns>
        public override ResultsZoneState Reset()
        {
            // Clear runs first so the returned state is generated without raw data.
            Clear();
            return GenerateResultsZoneState();
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            if (rawData != null)
            {
                rawData.Clear();
                rawData = null;
            }

            if (currentAnswerDistributionState != null)
            {
                currentAnswerDistributionState.CorrectAnswerDisplayText = String.Empty;
            }
        }

        /// <summary>
        /// Creates an ICollection of answer distribution report
        /// </summary>
        public static ICollection<IAnswerDistribution> CreateAnswerDistributionReport(ITeachingSessionQuestion tsq, int limit, bool showCorrect)
        {
            // The overload it delegates to reads the question type and correct answer from the
            // session controller's current question rather than from tsq.
            return CreateAnswerDistributionReport(GetAnswerDistribution(tsq), limit, showCorrect);
        }

        /// <summary>
        /// Creates an ICollection of answer distribution report
        /// </summary>
        public static ICollection<IAnswerDistribution> CreateAnswerDistributionReport(ICollection<IAnswerDistribution> rawData, int limit, bool showCorrect)
        {
            // Null, not an empty list, is returned for null or empty input, and
            // CreateResultsZoneState uses that null to pick a non-default mode.
            ICollection<IAnswerDistribution> report = null;
            if (rawData != null && rawData.Count > 0)
            {
                report = new List<IAnswerDistribution>();
                var sessionController = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
                // Only questions with a correct answer get correct-answer folding and key merging;
                // the others are ranked by count, with ties broken by answer text.
                if (sessionController.CurrentTeachingSessionQuestion.Question.HasCorrectAnswer)
                {
                    if (showCorrect)
                    {
                        var correct = AggregateCorrectAnswerDistribution(rawData, sessionController.CurrentTeachingSessionQuestion);
                        if (correct != null)
                        {
                            // The combined correct row goes back into the caller's collection
                            // after its source rows were removed from it, so callers must pass a
                            // mutable copy, as CreateResultsZoneState does with ToList.
                            rawData.Add(correct);
                        }
                    }

                    // Merges rows whose answers map to the same key, including the combined
                    // correct row, and sorts them by question type; report is still empty at this
                    // point.
                    var aggregatedAnswerDistribution = AggregateRemainingAnswerDistribution(report, rawData, sessionController.CurrentTeachingSessionQuestion);
                    // Fills report in place, so the returned value is not needed here.
                    AggregateReportToMaxLimit(report, aggregatedAnswerDistribution, limit);
                }
                else
                {
                    AggregateReportToMaxLimit(report, SortByTotalResponsesThenByAnswer(rawData, SortOrder.Descending), limit);
                }
            }

            return report;
        }

        public AnswerDistributionViewMode ViewMode { get; set; }

        /// <summary>
        /// Gets the current answer distribution state.
        /// </summary>
        /// <value>The answer distribution state.</value>
        public AnswerDistributionState AnswerDistributionState
        {
            get { return currentAnswerDistributionState; }
        }

        protected override int MapCount
        {
            get
            {
                return 1;
            }
        }

        protected override ResultsZoneState CreateResultsZoneState()
        {
            // Each call builds a fresh state that starts Hidden and becomes Default only when a
            // report was produced.
            var answerDistributionReportState = new AnswerDistributionState();
            answerDistributionReportState.Mode = AnswerDistributionViewMode.Hidden;
            if (rawData != null)
            {
                // With more than six rows, the report shows five rows plus an Other row.
                int limit = 6;
                // ToList hands over a copy because the report code removes and adds rows in the
                // collection it receives.
                answerDistributionReportState.Data = CreateAnswerDistributionReport(rawData.ToList(), limit, true);
            }
            if (answerDistributionReportState.Data != null)
            {
                answerDistributionReportState.Mode = AnswerDistributionViewMode.Default;
            }
            this.currentAnswerDistributionState = answerDistributionReportState;
            this.currentAnswerDistributionState.Title = Title;
            this.currentAnswerDistributionState.PageText = this.PageText;
            this.currentAnswerDistributionState.SortOption = this.SortOption;
			this.currentAnswerDistributionState.TotalCorrect = this.totalCorrect;
            this.currentAnswerDistributionState.CorrectAnswerDisplayText = DomainStrings.DesktopResponseDistributionViewCorrectResponseTitle;
            // Without data, the mode depends on the question: Running while it has started,
            // otherwise Hidden.
            if (this.currentAnswerDistributionState.Mode != AnswerDistributionViewMode.Default)
            {
                if (sessionController.IsQuestionStarted)
                {
                    this.currentAnswerDistributionState.Mode = AnswerDistributionViewMode.Running;
                }
                else
                {
                    this.currentAnswerDistributionState.Mode = AnswerDistributionViewMode.Hidden;
                }
            }
            // Example: no responses yet but the question has started gives Running, so the answer
            // string is still appended; in Hidden the text keeps only the title string.
            if (this.currentAnswerDistributionState.Mode != AnswerDistributionViewMode.Hidden)
            {
                this.currentAnswerDistributionState.CorrectAnswerDisplayText += sessionController.CurrentTeachingSessionQuestion.Question.AnswerString;
            }
            // At class start the state is forced to Hidden with no data, overriding the earlier
            // choices, while the text fields already set remain.
            if (sessionController.State == SrsSessionState.StartClass)
            {
                this.currentAnswerDistributionState.Mode = AnswerDistributionViewMode.Hidden;
                this.currentAnswerDistributionState.Data = null;
            }

            return this.currentAnswerDistributionState;
        }

        /// <summary>
        /// Sorts collection of IAnswerDistribution by total responses.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        /// <param name="sortOrder">Order to sort in</param>
        /// <returns>A sorted List of AnswerDistribution</returns>
        private static ICollection<IAnswerDistribution> SortByTotalResponses(ICollection<IAnswerDistribution> rawData, SortOrder sortOrder)
        {
			// OrderBy and OrderByDescending are stable, so rows with equal counts keep their input
			// order.
			if(sortOrder == SortOrder.Ascending)
			{
                rawData = rawData.OrderBy(x => x.TotalResponses).ToList();
			}
			else if(sortOrder == SortOrder.Descending)
			{
                rawData = rawData.OrderByDescending(x => x.TotalResponses).ToList();
			}

            return rawData;
		}

        /// <summary>
        /// Sorts collection of IAnswerDistribution by total responses then by Answer.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        /// <param name="sortOrder">Order to sort in</param>
        /// <returns>A sorted List of AnswerDistribution</returns>
        private static ICollection<IAnswerDistribution> SortByTotalResponsesThenByAnswer(ICollection<IAnswerDistribution> rawData, SortOrder sortOrder)
        {
            if (sortOrder == SortOrder.Ascending)
            {
                rawData = rawData.OrderBy(x => x.TotalResponses).ThenBy(x => x.Answer).ToList();
            }
            else if (sortOrder == SortOrder.Descending)
            {
                // Even in descending order, ties on count are broken by ascending answer text; for
                // example, B:3, A:3, C:5 becomes C, A, B.
                rawData = rawData.OrderByDescending(x => x.TotalResponses).ThenBy(x => x.Answer).ToList();
            }

            return rawData;
        }

        /// <summary>
        /// Sorts collection of IAnswerDistribution by Answer.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        /// <param name="sortOrder">Order to sort in</param>
        /// <returns>A sorted List of AnswerDistribution</returns>
        private static ICollection<IAnswerDistribution> SortByAnswer(ICollection<IAnswerDistribution> rawData, SortOrder sortOrder)
        {
            // Uses the default string comparer on Answer, which by this point is the display text
            // set during aggregation.
            if (sortOrder == SortOrder.Ascending)
            {
                rawData = rawData.OrderBy(x => x.Answer).ToList();
            }
            else if (sortOrder == SortOrder.Descending)
            {
                rawData = rawData.OrderByDescending(x => x.Answer).ToList();
            }

            return rawData;
        }

        /// <summary>
        /// Aggregates correct answer
        /// </summary>
        /// <param name="rawData">List of answer distribution</param>
        /// <param name="tsq">Teaching session question</param>
        /// <returns>List of aggregated correct answer</returns>
        private static IAnswerDistribution AggregateCorrectAnswerDistribution(ICollection<IAnswerDistribution> rawData, ITeachingSessionQuestion tsq)
        {
            IAnswerDistribution correct = null;
            // A null question yields null and leaves rawData untouched.
            if (tsq != null)
            {
                var remove = new List<IAnswerDistribution>();
                correct = new AnswerDistribution();
                // The combined row is labelled with the question's answer string, not with any
                // student's text.
                correct.Answer = tsq.Question.AnswerString;

                // Matches are only collected here, because removing from a collection while
                // enumerating it throws.
                foreach (var rd in rawData)
                {
                    if (rd.IsCorrect)
                    {
                        correct.TotalResponses += rd.TotalResponses;
                        remove.Add(rd);
                    }
                }

                // Example: correct rows B:3 and b:2 plus a wrong row A:4 give one correct row of 5
                // and leave only A:4 in rawData; with no correct responses nothing is removed and
                // null is returned.
                if (correct.TotalResponses > 0)
                {
                    correct.IsCorrect = true;

                    // remove all responses in rawData that are correct
                    foreach (var rm in remove)
                    {
                        rawData.Remove(rm);
                    }
                }
                else
                {
                    // there are no correct answer allow to be reported
                    correct = null;
                }
            }

            return correct;
        }

        /// <summary>
        /// Aggregates answer distribution
        /// </summary>
        /// <param name="report">List of report</param>
        /// <param name="rawData">List of answer distribution</param>
        /// <param name="tsq">Teaching session question</param>
        /// <returns>List of aggregated answer distribution</returns>
        private static ICollection<IAnswerDistribution> AggregateRemainingAnswerDistribution(
            ICollection<IAnswerDistribution> report,
            ICollection<IAnswerDistribution> rawData,
            ITeachingSessionQuestion tsq)
        {
            // Keys keep first-seen order, which decides the order of rows that tie after sorting.
            var listOfEquivalents = CreateListOfEquivalentKeyForEachAnswer(rawData, tsq);
            ICollection<IAnswerDistribution> aggregatedAnswerDistribution = new List<IAnswerDistribution>();
            foreach (var equivalentKey in listOfEquivalents)
            {
                var aggregated = new AnswerDistribution();

                // Each key rescans every row and recomputes that row's key, so the work grows with
                // keys times rows.
                foreach (var rd in rawData)
                {
                    var rdKey = SrsSessionUtility.AnswerTextToStringKey(tsq.Question.QuestionType, rd.Answer);
                    if (equivalentKey == rdKey)
                    {
                        aggregated.TotalResponses += rd.TotalResponses;
                        // IsCorrect takes the flag of the last matching row, not an OR over the
                        // group.
                        aggregated.IsCorrect = rd.IsCorrect;
                    }
                }

                // Groups whose rows all have zero responses are dropped.
                if (aggregated.TotalResponses > 0)
                {
                    // The merged row shows the key's display text; for example, two rows mapping
                    // to one key with 2 and 3 responses become a single row of 5.
                    aggregated.Answer = SrsSessionUtility.QuestionTypeValueKeyToDisplayText(tsq.Question.QuestionType, tsq.Question.AnswerFormat, equivalentKey);
                    aggregatedAnswerDistribution.Add(aggregated);
                }
            }

            return SortOnCorrectAnswer(report, aggregatedAnswerDistribution, tsq);
        }

        /// <summary>
        /// Sorts list of Answer Distributions on Correct Answer.
        /// This algorithm works as follows:
        ///     * Multiple-Choice : by total responses, descending
        ///     * Multiple-Select : by total responses descending, then by answer
        ///     * True/False and Free Response : by answer, descending
        ///     * Otherwise : by answer, ascending
        /// </summary>
        /// <param name="report">List of report</param>
        /// <param name="aggregatedAnswerDistribution">List of aggregated answer distribution</param>
        /// <param name="tsq">Teaching session question</param>
        private static ICollection<IAnswerDistribution> SortOnCorrectAnswer(
            ICollection<IAnswerDistribution> report,
            ICollection<IAnswerDistribution> aggregatedAnswerDistribution,
            ITeachingSessionQuestion tsq)
        {
            // With no question, the list is returned in key order without sorting.
            if (tsq != null)
            {
                if (tsq.Question.QuestionType == QuestionType.MultipleChoice)
                {
                    aggregatedAnswerDistribution = SortByTotalResponses(aggregatedAnswerDistribution, SortOrder.Descending);
                }
                else if (tsq.Question.QuestionType == QuestionType.MultipleSelect)
                {
                    aggregatedAnswerDistribution = SortByTotalResponsesThenByAnswer(aggregatedAnswerDistribution, SortOrder.Descending);
                }
                else if (tsq.Question.QuestionType == QuestionType.TrueFalse || 
                    tsq.Question.QuestionType == QuestionType.ShortAnswer)
                {
                    aggregatedAnswerDistribution = SortByAnswer(aggregatedAnswerDistribution, SortOrder.Descending);
                }
                else
                {
                    aggregatedAnswerDistribution = SortByAnswer(aggregatedAnswerDistribution, SortOrder.Ascending);
                }
            }

            return aggregatedAnswerDistribution;
        }

        /// <summary>
        /// Creates a list of equivalen keys.
        /// </summary>
        /// <param name="rawData">The raw data.</param>
        /// <param name="tsq">The TSQ.</param>
        /// <returns></returns>
        private static ICollection<string> CreateListOfEquivalentKeyForEachAnswer(ICollection<IAnswerDistribution> rawData,
            ITeachingSessionQuestion tsq)
        {
            ICollection<string> listOfKeys = new List<string>();
            foreach (var rd in rawData)
            {
                var key = SrsSessionUtility.AnswerTextToStringKey(tsq.Question.QuestionType, rd.Answer);
                // List.Contains is a linear scan that keeps the keys distinct and in first-seen
                // order.
                if (!listOfKeys.Contains(key))
                {
                    listOfKeys.Add(key);
                }
            }

            return listOfKeys;
        }

        /// <summary>
        /// Aggregates report to max limit.
        /// </summary>
        /// <param name="report">List of a report</param>
        /// <param name="rawData">List of answer distribution</param>
        /// <param name="limit">Maximum limit</param>
        /// <returns>List of answer distribution with a size less than or equal to limit</returns>
        private static ICollection<IAnswerDistribution> AggregateReportToMaxLimit(ICollection<IAnswerDistribution> report, 
            ICollection<IAnswerDistribution> rawData, 
            int limit)
        {
            var max = limit;
            IAnswerDistribution other = null;
            // Other takes the last slot only when the rows would exceed limit; for example, limit
            // 6 with 8 rows gives 5 rows plus Other holding the totals of the last 3.
            if (report.Count + rawData.Count > limit)
            {
                other = new AnswerDistribution();
                other.Answer = DomainStrings.DesktopOther;
                max = (limit - 1);
            }

            foreach (var rd in rawData)
            {
                // Rows with zero responses are skipped without using up a slot.
                if (report.Count < max)
                {
                    if (rd.TotalResponses > 0)
                    {
                        report.Add(rd);
                    }
                }
                else
                {
                    if (other != null)
                    {
                        other.TotalResponses += rd.TotalResponses;
                        if (rd.IsCorrect)
                        {
                            // Other is marked correct if any row folded into it is correct.
                            other.IsCorrect = rd.IsCorrect;
                        }
                    }
                }
            }

            // An Other bucket that collected no responses is left out.
            if (other != null && other.TotalResponses > 0)
            {
                report.Add(other);
            }

            return report;
        }

        /// <summary>
        /// Returns live answer distribution of a given question
        /// </summary>
        /// <param name="tsq">Teaching session Question</param>
        /// <returns></returns>
        public static List<IAnswerDistribution> GetAnswerDistribution(ITeachingSessionQuestion tsq)
        {
            // The dictionary compares display values ordinally and case-sensitively, so a and A
            // are counted separately here; a null DisplayValue throws ArgumentNullException.
            var distinctAnswers = new Dictionary<String, IAnswerDistribution>();
            // A null question gives an empty list, which the report code treats as no data.
            if (tsq != null)
            {
                foreach (var tsr in tsq.StudentResponses)
                {
                    if (!distinctAnswers.ContainsKey(tsr.DisplayValue))
                    {
                        // The first response with a given text fixes the row's IsCorrect flag;
                        // later responses only add to the count.
                        distinctAnswers.Add(tsr.DisplayValue, new AnswerDistribution { Answer = tsr.DisplayValue, IsCorrect = tsr.IsCorrect, TotalResponses = 1 });
                    }
                    else
                    {
                        distinctAnswers[tsr.DisplayValue].TotalResponses += 1;
                    }
                }
            }

            return distinctAnswers.Values.ToList();
        }

    }
}
