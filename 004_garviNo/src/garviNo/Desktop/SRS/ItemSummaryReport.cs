using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using Lightwave.Core;
using SteamPunkMessaging;

namespace garviNo.Desktop.SRS
{
    /// <summary>
    /// Report for IR Item Summary
    /// </summary>
    public class ItemSummaryReport : SrsReport
    {
        /// <summary>
        /// The item summary list.
        /// </summary>
        private IList<QuestionSummaryItem> questionSummaryList;

        /// <summary>
        /// The filtered list.
        /// </summary>
        private List<QuestionSummaryItem> filteredList;

        /// <summary>
        /// The filter options.
        /// </summary>
        private HashSet<QuestionMode> filterOptions;

        /// <summary>
        /// The isEmpty flag.
        /// </summary>
        private bool isEmpty;

        public ItemSummaryReport()
        {
            this.questionSummaryList = new List<QuestionSummaryItem>();
            this.filterOptions = new HashSet<QuestionMode> { QuestionMode.Voted, QuestionMode.Tagged, QuestionMode.ExamViewClient };
        }

        /// <summary>
        /// Check if filter option contains the specified mode.
        /// </summary>
        /// <param name="mode">Question Mode.</param>
        /// <returns>True if this filter options already has the mode.</returns>
        public virtual bool ContainsFilter(QuestionMode mode)
        {
            return filterOptions.Contains(mode);
        }

        /// <summary>
        /// Add the specified mode to the filter options.
        /// </summary>
        /// <param name="mode">Question Mode.</param>
        /// <returns>True if success.</returns>
        public virtual bool AddFilter(QuestionMode mode)
        {
            // A change event is raised only when the set really changed, so adding a mode twice
            // does not cause a redraw.
            var retval = filterOptions.Add(mode);

            if (retval)
            {
                this.RaiseChangedEvent(this);
            }

            return retval;
        }

        /// <summary>
        /// Remove the specified mode from the filter options.
        /// </summary>
        /// <param name="mode">Question Mode.</param>
        /// <returns>True if success.</returns>
        public virtual bool RemoveFilter(QuestionMode mode)
        {
            var retval = filterOptions.Remove(mode);

            if (retval)
            {
                this.RaiseChangedEvent(this);
            }

            return retval;
        }

        /// <summary>
        /// Gets a value indicating how many items the report has.
        /// </summary>
        protected override int MapCount
        {
            get
            {
                var retVal = 0;

                if (filteredList != null)
                {
                    retVal = filteredList.Count;
                }

                return retVal;
            }
        }

        /// <summary>
        /// Resets the Desktop's Item Summary Report.
        /// </summary>
        /// <returns>A NULL.</returns>
        public override ResultsZoneState Reset()
        {
            return null;
        }

        /// <summary>
        /// Clears the report state.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            // The summary list is emptied but not replaced, and filteredList becomes null, so
            // MapCount reads 0 until the next state is built.
            this.questionSummaryList.Clear();
            this.filteredList = null;
        }

        /// <summary>
        /// Updates the result.
        /// </summary>
        /// <param name="msg">An ViewUpdateMessage.</param>
        /// <returns>A ResultsZoneState.</returns>
        public override ResultsZoneState UpdateResult(ViewUpdateMessage msg)
        {
            if (msg.ShouldRefresh)
            {
                this.Title = msg.CurrentTeachingSessionQuestion.Question.Description;
            }

            // Update the latest item's TotalCorrect value
            if (this.questionSummaryList.Count > 0)
            {
                // Only the last item is updated, because it is assumed to be the question
                // currently running; earlier questions keep the total recorded when they were
                // added.
                this.questionSummaryList[this.questionSummaryList.Count - 1].TotalCorrect = msg.CurrentTeachingSessionQuestion.TotalCorrect;
            }

            return this.GenerateResultsZoneState();
        }

        /// <summary>
        /// Creates the Results Zone State to the IR Results.
        /// </summary>
        /// <returns>A Results Zone State.</returns>
        protected override ResultsZoneState CreateResultsZoneState()
        {
            var retVal = new ItemSummaryState(this.MaxItemsPerPage);

            retVal.IsEmpty = isEmpty;
            retVal.ClassSize = this.Controller.TotalStudentWithResponses;
            retVal.ClassAverageText = string.Format(DomainStrings.DesktopClassAverageText, 0);

            retVal.PageText = this.PageText;
            retVal.SortOption = this.SortOption;
            retVal.Title = this.Title;
            retVal.FilterOptions = this.filterOptions;

            // The filtered list is rebuilt on every state build; an empty filter set hides every
            // item and gives 0% average.
            filteredList = questionSummaryList.Where(x => this.filterOptions.Contains(x.Mode)).ToList();

            // The page text must be recalculated after filtering, because MapCount now counts the
            // filtered items.
            this.UpdatePageText();

            if (filteredList != null)
            {
                // Calculate the current average
                int totalCorrect = 0;
                // Each student can score at most one per shown question; for example, 25 students
                // and 4 questions give 100 possible points.
                int maxPossibleScore = retVal.ClassSize * filteredList.Count;

                foreach (QuestionSummaryItem qs in filteredList)
                {
                    totalCorrect += qs.TotalCorrect;
                }

                if (maxPossibleScore == 0)
                {
                    retVal.ClassAverageText = string.Format(DomainStrings.DesktopClassAverageText, 0);
                }
                else
                {
                    // The average is floored, not rounded; for example, 67 correct out of 100
                    // possible shows 67, and 99.9% shows 99.
                    retVal.ClassAverageText = string.Format(DomainStrings.DesktopClassAverageText, Math.Floor(totalCorrect / (float)maxPossibleScore * 100d));
                }

                QuestionSummaryItem item;
                // Every page slot is set, so slots past the end of the list are cleared to
                // null instead of showing items from the previous page.
                for (var i = 0; i < this.MaxItemsPerPage; i++)
                {
                    var idx = this.visibleIndex + i;
                    if (idx >= 0 && idx < filteredList.Count)
                    {
                        item = filteredList[idx];
                        retVal.QuestionSummaryItems[i] = item;
                    }
                    else
                    {
                        retVal.QuestionSummaryItems[i] = null;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Handles the start verbal question message.
        /// </summary>
        /// <param name="msg">A StartVerbalQuestionMessage.</param>
        protected override void HandleStartVerbalQuestionMessage(StartVerbalQuestionMessage msg)
        {
            if (msg != null)
            {
                // isEmpty is recalculated each time a question starts, so the flag always follows
                // the controller's current question count.
                isEmpty = this.Controller.QuestionCount == 0;
                var item = new QuestionSummaryItem();
                item.Number = msg.CurrentVerbalQuestion.Question.Order;
                item.Mode = msg.Mode;
                // A question counts as linked to a standard when its StandardId is not Guid.Empty.
                item.IsStandard = msg.CurrentVerbalQuestion.Question.StandardId != Guid.Empty;
                item.TotalCorrect = msg.CurrentVerbalQuestion.TotalCorrect;

                questionSummaryList.Add(item);
                this.RaiseChangedEvent(this);
            }
        }
    }
}
