/*
 * Provides the shared paging, titling and change notification for session reports that show their
 * items a page at a time. Derived classes supply MapCount and CreateResultsZoneState and fill
 * their data through UpdateJoinMap and UpdateVoteMap, which UpdateResult calls for each join and
 * response in a view update message. visibleIndex (first item on the shown page), currentPage
 * (1-based) and totalPages form the paging state that ScrollUp, ScrollDown and UpdatePageText keep
 * in step. Each state comes from GenerateResultsZoneState, which sorts before creating. OnChanged
 * tells subscribers to rebuild when the sort option changes or the session stops.
 */
using System;
using Lightwave.Core;
using Srs.Core;
using garviNo.Cornerstone.Domain.Entities;
using SteamPunkMessaging;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;

namespace garviNo.Desktop.SRS
{
    public abstract class SrsReport
    {
        protected int currentPage = 1;
        private SortOptions sortOption;
        /// <summary>
        /// Set only by UpdatePageText, so ScrollUp and the page text use whatever count was last
        /// computed there.
        /// </summary>
        protected int totalPages;
        /// <summary>
        /// Index of the first item on the current page; ScrollUp, ScrollDown and UpdatePageText
        /// move it in steps of MaxItemsPerPage.
        /// </summary>
        protected int visibleIndex;
        protected ISrsSessionController Controller;

        /// <summary>
        /// Number of items the derived report holds; all the paging arithmetic divides it by
        /// MaxItemsPerPage.
        /// </summary>
        protected abstract int MapCount { get; }

        protected abstract ResultsZoneState CreateResultsZoneState();

        protected SrsReport()
        {
            // One item per page keeps the paging divisions away from zero; MaxItemsPerPage is
            // public, so anyone setting it must keep it at least 1.
            MaxItemsPerPage = 1;
            PageText = "1/1";
            Title = DomainStrings.DesktopNoQuestion;
            Controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();

            // No handler can be attached while the constructor runs, so this assignment raises no
            // OnChanged notification even when it changes the value.
            SortOption = SortOptions.AlphabeticallyAscending;

            // Listen to messages
            var messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

            // The handlers are virtual, so derived reports receive these messages through their
            // overrides.
            messageRouter.AddHandler<SessionStateChangeMessage>(HandleStateChangeMessage);
            messageRouter.AddHandler<StartVerbalQuestionMessage>(HandleStartVerbalQuestionMessage);
        }

        private Action<SrsReport> onChanged;

        /// <summary>
        /// This is used when we need to re-create the Results Zone and send it to the Companion.
        /// </summary>
        public event Action<SrsReport> OnChanged
        {
            // Using Interlocked makes this thread-safe.
            add
            {
                // Compare-and-swap loop: build the combined delegate from the value last seen and
                // store it only if the field still holds that value; if another thread changed it
                // in between, retry with the newer value so no subscription is lost.
                Action<SrsReport> action = onChanged;
                for (; ; )
                {
                    Action<SrsReport> curr = action;
                    action = System.Threading.Interlocked.CompareExchange(ref onChanged, (Action<SrsReport>)Delegate.Combine(curr, value), curr);
                    if (action == curr) break;
                }
            }
            // Using Interlocked makes this thread-safe.
            remove
            {
                // Same retry loop as add, with Delegate.Remove producing the new invocation list.
                Action<SrsReport> action = onChanged;
                for (; ; )
                {
                    Action<SrsReport> curr = action;
                    action = System.Threading.Interlocked.CompareExchange(ref onChanged, (Action<SrsReport>)Delegate.Remove(curr, value), curr);
                    if (action == curr) break;
                }
            }
        }

        public virtual string Title { get; set; }

        protected string PageText { get; set; }

        public int MaxItemsPerPage { get; set; }

        /// <summary>
        /// This property is the settable sort option for the report.
        /// </summary>
        public SortOptions SortOption
        {
            get { return sortOption; }
            set
            {
                // Assigning the current value again is ignored, so subscribers rebuild only on a
                // real change.
                if (sortOption != value)
                {
                    sortOption = value;
                    // Indicate to the Companion that anything depending on SortOptions rebuild their view.
                    RaiseChangedEvent(this);
                }
            }
        }

        // Use this within this object or ones inheriting from this object to raise the event.
        protected void RaiseChangedEvent(SrsReport report)
        {
            // Subscribers run synchronously on the calling thread and receive the report passed
            // in.
            if (onChanged != null)
            {
                onChanged(report);
            }
        }


        /// <summary>
        /// Moves back one page, or wraps from the first page to the last. It returns null when the
        /// visible index did not change, as with a single page where it stays at 0.
        /// </summary>
        public virtual ResultsZoneState ScrollUp()
        {
            ResultsZoneState resultsZoneState = null;
            int lastVisibleIndex = visibleIndex;
            if (visibleIndex - MaxItemsPerPage >= 0)
            {
                visibleIndex -= MaxItemsPerPage;
                currentPage--;
            }
            else if (MapCount > 0)
            {
                int index = 0;

                if (MapCount > 0)
                {
                    // The last page starts at the largest multiple of MaxItemsPerPage below
                    // MapCount: with 7 items and 3 per page, 7/3 is 2 and the index is 6; with 6
                    // items the product equals MapCount, so one page is taken off to give 3.
                    int divided = MapCount / MaxItemsPerPage;
                    index = divided * MaxItemsPerPage; //this folds back any overflowed remainer into the guess spot
                    if (index >= MapCount)
                    {
                        index -= MaxItemsPerPage;
                    }
                }

                visibleIndex = index;
                // Uses totalPages from the last UpdatePageText call rather than recomputing it.
                currentPage = totalPages;
            }
            else
            {
                // With no items the view stays at index 0.
                visibleIndex = 0;
                currentPage = totalPages;
            }
            if (visibleIndex != lastVisibleIndex)
            {
                PageText = string.Format("{0}/{1}", currentPage, totalPages);
                resultsZoneState = GenerateResultsZoneState();
            }
            return resultsZoneState;
        }

        /// <summary>
        /// Moves forward one page, or wraps to the first page when the next page would start at or
        /// past MapCount. With 7 items, 3 per page and visibleIndex 6, 9 is not below 7, so it
        /// returns to index 0 and page 1. It returns null if the index did not change.
        /// </summary>
        public virtual ResultsZoneState ScrollDown()
        {
            ResultsZoneState resultsZoneState = null;
            int lastVisibleIndex = visibleIndex;
            if (visibleIndex + MaxItemsPerPage < MapCount)
            {
                visibleIndex += MaxItemsPerPage;
                currentPage++;
            }
            else
            {
                visibleIndex = 0;
                currentPage = 1;
            }
            if (visibleIndex != lastVisibleIndex)
            {
                PageText = string.Format("{0}/{1}", currentPage, totalPages);
                resultsZoneState = GenerateResultsZoneState();
            }
            return resultsZoneState;
        }

        /// <summary>
        /// Applies an update in order: joins first; then, when ShouldRefresh is set, the new title
        /// and every response already stored on the current question; then the newest responses.
        /// Unlike scrolling, it always returns a freshly generated state.
        /// </summary>
        public virtual ResultsZoneState UpdateResult(ViewUpdateMessage msg)
        {
            //Store the latest student join info
            if (msg.LatestStudentJoins != null)
            {
                foreach (ITeachingSessionStudent sessionStudent in msg.LatestStudentJoins)
                {
                    UpdateJoinMap(sessionStudent);
                }
            }

            //The question has changed or a new student has joined, so update all info
            if (msg.ShouldRefresh)
            {
                // A refresh needs CurrentTeachingSessionQuestion and its Question to be present,
                // since both are dereferenced.
                Title = msg.CurrentTeachingSessionQuestion.Question.Description;
                foreach (ITeachingSessionResponse sessionResponse in msg.CurrentTeachingSessionQuestion.StudentResponses)
                {
                    UpdateVoteMap(sessionResponse);
                }
            }

            //A student has sent us the item selected
            if (msg.LatestStudentResponses != null)
            {
                foreach (ITeachingSessionResponse sessionResponse in msg.LatestStudentResponses)
                {
                    UpdateVoteMap(sessionResponse);
                }
            }

            //Now Generate and send the latest report state
            return GenerateResultsZoneState();
        }

        /// <summary>
        /// The base version only restores the default title and returns null, leaving paging
        /// untouched.
        /// </summary>
        public virtual ResultsZoneState Reset()
        {
            Title = DomainStrings.DesktopNoQuestion;

            return null;
        }

        public virtual ResultsZoneState UpdateWhenSrsHubDisconnects()
        {
            return null;
        }

        public virtual void Clear()
        {
            Title = DomainStrings.DesktopNoQuestion;
        }

        /// <summary>
        /// Recomputes the page count and, if the current page no longer exists, steps back by the
        /// missing pages. On page 4 with visibleIndex 9, 3 per page and MapCount falling to 5,
        /// totalPages is 2, so visibleIndex drops by 6 to 3 and the page becomes 2.
        /// </summary>
        protected void UpdatePageText()
        {
            totalPages = ComputeTotalPages();

            if (currentPage > totalPages)
            {
                int pageDif = currentPage - totalPages;
                visibleIndex -= pageDif * MaxItemsPerPage;
                currentPage = totalPages;
            }
            PageText = string.Format("{0}/{1}", currentPage, totalPages);
        }

        private int ComputeTotalPages()
        {
            // Ceiling division with a floor of one page: 7 items at 3 per page give 2, plus 1 for
            // the remainder, so 3 pages; 0 items give 1 page, so the text reads "1/1".
            int total = MapCount / MaxItemsPerPage;

            if ((MapCount % MaxItemsPerPage) > 0)
            {
                total++;
            }
            if (total <= 0)
            {
                total = 1;
            }

            return total;
        }

        protected virtual void UpdateJoinMap(ITeachingSessionStudent sessionStudent)
        {
            // The response behavior of the reports can be handled by listening to CornerstoneMessaging
        }

        protected virtual void UpdateVoteMap(ITeachingSessionResponse sessionResponse)
        {
            // The response behavior of the reports can be handled by listening to CornerstoneMessaging
        }

        protected virtual void SortReport()
        {
        }

        protected virtual void HandleStartVerbalQuestionMessage(StartVerbalQuestionMessage msg)
        {
        }

        /// <summary>
        /// Generate then send the latest report state
        /// </summary>
        /// <returns></returns>
        public ResultsZoneState GenerateResultsZoneState()
        {
            // Sorting first means the created state reflects the current SortOption.
            SortReport();
            return CreateResultsZoneState();
        }

        protected static SessionStudent CreateSessionStudent(ITeachingSessionStudent tss)
        {
            var student = new SessionStudent();
            student.PadId = tss.PadId;

            // Anonymous students get their session name as FirstName and no LastName; otherwise
            // the names come from the linked Student, which must then be set.
            if (tss.IsStudentAnonymous)
            {
                student.FirstName = tss.StudentNameForSession;
            }
            else
            {
                student.FirstName = tss.Student.FirstName;
                student.LastName = tss.Student.LastName;
            }

            return student;
        }

        protected virtual void HandleStateChangeMessage(SessionStateChangeMessage msg)
        {
            // Only a Stopped state matters here; a null message or any other state is ignored. The
            // page count is refreshed before subscribers are told to rebuild.
            if (msg != null && msg.State == SessionStateChangeMessage.SessionState.Stopped)
            {
                UpdatePageText();
                RaiseChangedEvent(this);
            }
        }
    }
}
