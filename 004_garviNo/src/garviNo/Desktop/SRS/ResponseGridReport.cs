/*
 * Keeps a per-pad colour state for a paged grid of response wheels and turns it into grid state
 * for the visible page. Joins, votes and pause messages all go through UpdateMap, which adds
 * unseen pads and refreshes the page text when the map outgrows the pages. When the hub
 * disconnects, answered and joined pads are saved in a second map and shown as Missing. A later
 * join restores a pad's saved state instead of plain green. Reset and Clear, inherited from
 * SrsReport, are extended to recolour or empty both maps.
 */
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using Lightwave.Core;
using SteamPunkMessaging;

namespace garviNo.Desktop.SRS
{
    public class ResponseGridReport : SrsReport
    {
        /// <summary>
        /// Keyed by pad id, which also serves as the pad's 1-based block position in the grid.
        /// </summary>
        private readonly IDictionary<int, ResponseBlockState> responseBlockStateMap;

        // This map contains copy of data in responseBlockStateMap when there is 
        // SrsHub disconnection. It is asigned to responseBlockStateMap when SrsHub
        // connection is reestablished. This is to handle wheel color change when
        // hub is disconnected.
        private readonly IDictionary<int, ResponseBlockState> responseBlockStateMapWhenSrsHubDisconnects;

        public ResponseGridReport()
        {
            responseBlockStateMap = new Dictionary<int, ResponseBlockState>();
            responseBlockStateMapWhenSrsHubDisconnects = new Dictionary<int, ResponseBlockState>();
        }

        protected override int MapCount
        {
            get { return responseBlockStateMap.Count; }
        }

        public override ResultsZoneState Reset()
        {
            // Only the visible map is recoloured here; saved disconnect states are left as they
            // are, so a pad that rejoins still gets its pre-disconnect colour back.
            base.Reset();
            // Update response wheel colors
            ICollection<int> list = responseBlockStateMap.Keys.ToList();
            foreach (int key in list)
            {
                switch (responseBlockStateMap[key])
                {
                    // Keep paused wheel color to remind user that student is paused
                    case ResponseBlockState.Paused:
                        break;
                    // Keep unknown wheel color intact
                    case ResponseBlockState.Unknown:
                        break;
                    // Keep missing wheel color intact
                    case ResponseBlockState.Missing:
                        break;

                    // Any other state, such as a vote result or a plain join, goes back to green
                    // so the next question starts from a neutral wheel.
                    default:
                        responseBlockStateMap[key] = ResponseBlockState.ResponseGreen;
                        break;
                }
            }
            return GenerateResultsZoneState();
        }

        public override ResultsZoneState UpdateWhenSrsHubDisconnects()
        {
            ICollection<int> list = responseBlockStateMap.Keys.ToList();
            foreach (int key in list)
            {
                ResponseBlockState state = responseBlockStateMap[key];

                // Only pads that had joined or answered are saved; Paused, Unknown and existing
                // Missing entries stay untouched. A second disconnect therefore does not overwrite
                // what was saved, because those pads already read Missing.
                if (state == ResponseBlockState.Correct ||
                    state == ResponseBlockState.Incorrect ||
                    state == ResponseBlockState.Voted ||
                    state == ResponseBlockState.ResponseGreen)
                {
                    if (responseBlockStateMapWhenSrsHubDisconnects.ContainsKey(key))
                    {
                        responseBlockStateMapWhenSrsHubDisconnects[key] = state;
                    }
                    else
                    {
                        responseBlockStateMapWhenSrsHubDisconnects.Add(key, state);
                    }

                    responseBlockStateMap[key] = ResponseBlockState.Missing;
                }
            }

            return GenerateResultsZoneState();
        }

        public override void Clear()
        {
            base.Clear();
            responseBlockStateMap.Clear();
            responseBlockStateMapWhenSrsHubDisconnects.Clear();
        }

        protected override ResultsZoneState CreateResultsZoneState()
        {
            ResponseGridState responseGridState = new ResponseGridState();
            // visibleIndex is 0-based and pad ids are 1-based, so with visibleIndex 0 and
            // MaxItemsPerPage 20 the page shows pads 1 to 20.
            responseGridState.StartingBlock = visibleIndex + 1;

            for (int i = 0; i < MaxItemsPerPage; i++)
            {
                if (responseBlockStateMap.ContainsKey(responseGridState.StartingBlock + i))
                {
                    responseGridState.ResponseBlocks[i] = responseBlockStateMap[responseGridState.StartingBlock + i];
                }
                else
                {
                    // Slots with no known pad render as Unknown.
                    responseGridState.ResponseBlocks[i] = ResponseBlockState.Unknown;
                }
            }

            responseGridState.Title = Title;
            responseGridState.PageText = PageText;
            return responseGridState;
        }

        protected override void UpdateJoinMap(ITeachingSessionStudent tss)
        {
            // The saved entry is consumed once, so a later join of the same pad falls back to the
            // green path.
            if (responseBlockStateMapWhenSrsHubDisconnects.ContainsKey(tss.PadId))
            {
                UpdateMap(tss.PadId, responseBlockStateMapWhenSrsHubDisconnects[tss.PadId]);
                responseBlockStateMapWhenSrsHubDisconnects.Remove(tss.PadId);
            }
            else
            {
                UpdateMap(tss.PadId, ResponseBlockState.ResponseGreen);
            }
        }

        protected override void UpdateVoteMap(ITeachingSessionResponse tsr)
        {
            if (tsr.TeachingSessionQuestion.Question.HasCorrectAnswer)
            {
                if (tsr.IsCorrect)
                {
                    UpdateMap(tsr.TeachingSessionStudent.PadId, ResponseBlockState.Correct);
                }
                else
                {
                    UpdateMap(tsr.TeachingSessionStudent.PadId, ResponseBlockState.Incorrect);
                }
            }
            else
            {
                UpdateMap(tsr.TeachingSessionStudent.PadId, ResponseBlockState.Voted);
            }
        }

        /// <summary>
        /// Applies a new state to a pad, adding the pad if it is new.
        /// </summary>
        private void UpdateMap(int padId, ResponseBlockState state)
        {
            if (responseBlockStateMap.ContainsKey(padId))
            {
                if (state == ResponseBlockState.ResponseGreen)
                {
                    ResponseBlockState oldState = responseBlockStateMap[padId];
                    // A green join only replaces states outside the enum range from Voted to
                    // Incorrect, so a pad that already voted keeps its result colour on rejoin.
                    if (oldState < ResponseBlockState.Voted || oldState > ResponseBlockState.Incorrect)
                    {
                        responseBlockStateMap[padId] = ResponseBlockState.ResponseGreen;
                    }
                }
                else
                {
                    responseBlockStateMap[padId] = state;
                }
            }
            else
            {
                responseBlockStateMap.Add(padId, state);
                // The page text is refreshed only when a new pad pushes the count past the page
                // capacity. For example, with 1 page of 20, the 21st pad triggers it.
                if (responseBlockStateMap.Count > totalPages*MaxItemsPerPage)
                {
                    UpdatePageText();
                }
            }
        }

        protected override void HandleStateChangeMessage(SessionStateChangeMessage msg)
        {
            if (msg == null)
            {
                return;
            }

            // Self-paced sessions are not greyed out on pause; for others every session student,
            // including ones not yet in the map, becomes Paused.
            if (msg.State == SessionStateChangeMessage.SessionState.Pause && !msg.TeachingSession.IsSelfPaced)
            {
                foreach (ITeachingSessionStudent tss in msg.TeachingSession.Students)
                {
                    UpdateMap(tss.PadId, ResponseBlockState.Paused);
                }

                RaiseChangedEvent(this);
            }
        }
    }
}
