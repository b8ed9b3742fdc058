/*
 * Keeps one performance row per student pad, with the student, their latest answer and a status
 * mark, and turns those rows into paged report states. UpdateJoinMap adds or refreshes rows as
 * students join. UpdateVoteMap writes answers and marks onto rows that already exist. SortReport
 * builds the ordered list that CreateResultsZoneState pages through from visibleIndex. Reset keeps
 * the students but blanks their answers, and Clear drops everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using Lightwave.Core;
using Srs.Core;

namespace garviNo.Desktop.SRS
{
    public class StudentPerformanceReport : SrsReport
    {
        /// <summary>
        /// Keyed by the joining student's PadId, so each pad has at most one row.
        /// </summary>
        private IDictionary<int, StudentPerformanceItem> studentPerformanceMap;
        /// <summary>
        /// Null until SortReport runs and again after Clear; CreateResultsZoneState only fills rows
        /// when it holds items.
        /// </summary>
        private List<StudentPerformanceItem> sortedList;

        public StudentPerformanceReport()
        {
            studentPerformanceMap = new Dictionary<int, StudentPerformanceItem>();
        }

        protected override int MapCount
        {
            get
            {
                return studentPerformanceMap.Count;
            }
        }

        /// <summary>
        /// Set by each handled vote from its question, so it reflects the most recent response
        /// only.
        /// </summary>
        public bool IsCorrectAnswerSet
        {
            get;
            set;
        }

        /// <summary>
        /// Students stay in the map; only their answers and marks are reset, with every status
        /// going back to AjarMark.
        /// </summary>
        public override ResultsZoneState Reset()
        {
            base.Reset();

            // Reset all the student map items.
            var keys = studentPerformanceMap.Keys;
            foreach (var key in keys)
            {
                studentPerformanceMap[key].Answer = null;
                studentPerformanceMap[key].Status = AnswerStatus.AjarMark;
            }

            return GenerateResultsZoneState();
        }

        public override void Clear()
        {
            base.Clear();
            studentPerformanceMap.Clear();
            sortedList = null;
        }

        /// <summary>
        /// Sent down to the presenter device as its student performance report.
        /// </summary>
        /// <returns>Shallow clone of the results zone state.</returns>
        protected override ResultsZoneState CreateResultsZoneState()
        {
            StudentPerformanceState state = new StudentPerformanceState(MaxItemsPerPage);
            state.IsCorrectAnswerSet = IsCorrectAnswerSet;
            state.PageText = PageText;
            state.SortOption = SortOption;
            state.Title = Title;

            if (sortedList != null && sortedList.Count > 0)
            {
                // Fills one page of slots starting at visibleIndex. For example, with 5 slots,
                // visibleIndex 5 and 7 sorted rows, slots 0–1 get rows 5–6 and slots 2–4 are set
                // to null.
                for (int i = 0; i < MaxItemsPerPage; i++)
                {
                    int index = visibleIndex + i;
                    if (index >= 0 && index < sortedList.Count)
                    {
                        StudentPerformanceItem sessionItem = sortedList[index];
                        // The state holds the same item objects as the sorted list, not copies.
                        state.StudentPerformanceItems[i] = sessionItem;
                    }
                    else
                    {
                        state.StudentPerformanceItems[i] = null;
                    }
                }
            }

            return state;
        }

        /// <summary>
        /// Null students are ignored.
        /// </summary>
        protected override void UpdateJoinMap(ITeachingSessionStudent tss)
        {
            if (tss != null)
            {
                // Without exposing sqlite id in desktop, there is no enity we can
                // use at all places. Without the database id, allow object creation.
                SessionStudent sessionStudent = CreateSessionStudent(tss);
                // For a pad that is already known, only the SessionStudent is replaced; the answer
                // and status are kept.
                if (studentPerformanceMap.ContainsKey(tss.PadId))
                {
                    // Update the existing student to ensure the updated last name is used
                    studentPerformanceMap[tss.PadId].SessionStudent = sessionStudent;
                }
                else
                {
                    var item = new StudentPerformanceItem();
                    item.SessionStudent = sessionStudent;
                    studentPerformanceMap.Add(tss.PadId, item);

                    // Check in case the map goes over the report item count.
                    if (studentPerformanceMap.Count > totalPages * MaxItemsPerPage)
                    {
                        // Runs only when a new row pushes the count past the current page
                        // capacity; for example, 2 pages of 10 are recomputed on the 21st student.
                        UpdatePageText();
                    }
                }
            }
        }

        protected override void UpdateVoteMap(ITeachingSessionResponse tsr)
        {
            // Responses from pads that never joined through UpdateJoinMap are dropped.
            if (studentPerformanceMap.ContainsKey(tsr.TeachingSessionStudent.PadId))
            {
                StudentPerformanceItem item = studentPerformanceMap[tsr.TeachingSessionStudent.PadId];
                item.Answer = tsr.DisplayValue;
                IsCorrectAnswerSet = tsr.TeachingSessionQuestion.Question.HasCorrectAnswer;
                if (tsr.TeachingSessionQuestion.Question.HasCorrectAnswer)
                {
                    // Correct answers get CheckMark and wrong ones IncorrectMark; questions
                    // without a correct answer get AjarMark.
                    item.Status = !tsr.IsCorrect ? AnswerStatus.IncorrectMark : AnswerStatus.CheckMark;
                }
                else
                {
                    item.Status = AnswerStatus.AjarMark;
                }
            }
        }

        /// <summary>
        /// Any other SortOption leaves the previous sortedList, or null, in place.
        /// </summary>
        protected override void SortReport()
        {
            if (SortOption == SortOptions.Number)
            {
                // Sorts by the PadId on the stored SessionStudent rather than by the map key.
                sortedList = studentPerformanceMap.Values.OrderBy(x => x.SessionStudent.PadId).ToList();
            }
            else if (SortOption == SortOptions.Status)
            {
                // Status sorts descending and then by last name. Name sorting below orders by
                // last name only.
                sortedList = studentPerformanceMap.Values.OrderByDescending(x => x.Status).ThenBy(x => x.SessionStudent.LastName).ToList();
            }
            else if (SortOption == SortOptions.Name)
            {
                // Orders by last name only, so students who share a last name keep the map's
                // enumeration order.
                sortedList = studentPerformanceMap.Values.OrderBy(x => x.SessionStudent.LastName).ToList();
            }
        }
    }
}
