using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using Lightwave.Core;
using SteamPunkMessaging;

namespace garviNo.Desktop.SRS
{
    /// <summary>
    /// Report for IR Performance Summary
    /// </summary>
    public class PerformanceSummaryReport : SrsReport
    {
        /// <summary>
        /// Map from padId to performance summary item
        /// </summary>
        private IDictionary<int, PerformanceSummaryItem> performanceSummaryMap;

        /// <summary>
        /// Sorted list of performance summary items
        /// </summary>
        private List<PerformanceSummaryItem> sortedList;

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceSummaryReport" /> class.
        /// </summary>
        public PerformanceSummaryReport()
        {
            this.performanceSummaryMap = new Dictionary<int, PerformanceSummaryItem>();
        }

        /// <summary>
        /// Gets a value indicating how many items the report has.
        /// </summary>
        protected override int MapCount
        {
            get
            {
                return this.performanceSummaryMap.Count;
            }
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        /// <returns>A NULL.</returns>
        public override ResultsZoneState Reset()
        {
            return null;
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            this.performanceSummaryMap.Clear();
            this.sortedList = null;
        }

        /// <summary>
        /// Updates the join map, will add a new entry if it is not already in the map
        /// </summary>
        /// <param name="tss">The teaching stream student that needs to be added to the map</param>
        protected override void UpdateJoinMap(ITeachingSessionStudent tss)
        {
            if (tss != null)
            {
                // Students are keyed by PadId; a returning pad replaces its student object but
                // keeps its TotalCorrect score.
                var sessionStudent = SrsReport.CreateSessionStudent(tss);

                if (this.performanceSummaryMap.ContainsKey(tss.PadId))
                {
                    this.performanceSummaryMap[tss.PadId].SessionStudent = sessionStudent;
                }
                else
                {
                    PerformanceSummaryItem item = new PerformanceSummaryItem();
                    item.SessionStudent = sessionStudent;
                    this.performanceSummaryMap.Add(tss.PadId, item);

                    // Page text is only recalculated when the new entry no longer fits on the
                    // existing pages; for example, the 13th student with 2 pages of 6 each.
                    if (this.performanceSummaryMap.Count > this.totalPages * this.MaxItemsPerPage)
                    {
                        this.UpdatePageText();
                    }
                }
            }
        }

        /// <summary>
        /// Update the Vote Map, used when a pad has voted
        /// </summary>
        /// <param name="sessionResponse">The new Teaching Session Response that came in from the pad</param>
        protected override void UpdateVoteMap(ITeachingSessionResponse sessionResponse)
        {
            int padId = sessionResponse.TeachingSessionStudent.PadId;
            // Votes from pads that never joined are ignored.
            if (this.performanceSummaryMap.ContainsKey(padId))
            {
                this.performanceSummaryMap[padId].TotalCorrect = sessionResponse.TeachingSessionStudent.NumberCorrect;
            }
        }

        /// <summary>
        /// Creates the results zone state.
        /// </summary>
        /// <returns>A Results Zone State.</returns>
        protected override ResultsZoneState CreateResultsZoneState()
        {
            PerformanceSummaryState retVal = new PerformanceSummaryState(this.MaxItemsPerPage);
            retVal.NumberOfQuestions = this.Controller.TotalGradableQuestions;

            retVal.PageText = this.PageText;
            retVal.SortOption = this.SortOption;
            retVal.Title = this.Title;

            // Until SortReport has run, sortedList is null and every slot keeps its default value.
            if (this.sortedList != null && this.sortedList.Count > 0)
            {
                PerformanceSummaryItem item;
                int idx = 0;
                for (int i = 0; i < this.MaxItemsPerPage; i++)
                {
                    idx = this.visibleIndex + i;
                    if (idx >= 0 && idx < this.sortedList.Count)
                    {
                        item = this.sortedList[idx];
                        retVal.PerformanceSummaryItems[i] = item;
                    }
                    else
                    {
                        retVal.PerformanceSummaryItems[i] = null;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Sorts the report.
        /// </summary>
        protected override void SortReport()
        {
            if (this.SortOption == SortOptions.ID)
            {
                this.sortedList = (from x in this.performanceSummaryMap.Values orderby x.SessionStudent.PadId select x).ToList();
            }
            else if (this.SortOption == SortOptions.NameUp)
            {
                this.sortedList = (from x in this.performanceSummaryMap.Values orderby x.SessionStudent.LastName select x).ToList();
            }
            else if (this.SortOption == SortOptions.NameDown)
            {
                this.sortedList = (from x in this.performanceSummaryMap.Values orderby x.SessionStudent.LastName descending select x).ToList();
            }
            else if (this.SortOption == SortOptions.HighestScore)
            {
                this.sortedList = (from x in this.performanceSummaryMap.Values orderby x.TotalCorrect descending, x.SessionStudent.LastName select x).ToList();
            }
        }

        /// <summary>
        /// Handles the start verbal question message.
        /// </summary>
        /// <param name="msg">A StartVerbalQuestionMessage.</param>
        protected override void HandleStartVerbalQuestionMessage(StartVerbalQuestionMessage msg)
        {
            if (msg != null)
            {
                RaiseChangedEvent(this);
            }
        }
    }
}
