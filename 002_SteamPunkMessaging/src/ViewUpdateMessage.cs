/*
 * Message carrying a refresh flag, a joined count, the current question, and lists of the latest
 * student joins and responses.
 */
#region Using Directives

using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Domain.Entities;

#endregion

namespace SteamPunkMessaging
{
    public class ViewUpdateMessage : Message
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool ShouldRefresh { get; set; }

        public int TotalJoined { get; set; }

        public ITeachingSessionQuestion CurrentTeachingSessionQuestion { get; set; }

        /// <summary>
        /// Neither list is created here, so both read null until assigned.
        /// </summary>
        public List<ITeachingSessionStudent> LatestStudentJoins { get; set; }

        public List<ITeachingSessionResponse> LatestStudentResponses { get; set; }
        #endregion
    }
}
