#region Using Directives

using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;
using Srs.Core;

#endregion

namespace SteamPunkMessaging
{
    /// <summary>
    /// Latest joins, votes and running totals, sent through protobuf serialization.
    /// </summary>
    public class LatestJoinsVotesMessage : Message, IProtoBufSerialization
    {
        #region Constructors

        #endregion

        #region Accessors

        public bool IsSelfPaced { get; set; }

        public List<SessionStudent> SessionStudents { get; set; }

        public List<Vote> Votes { get; set; }

        /// <summary>
        /// One entry per handset.
        /// </summary>
        public List<StudentAggregate> StudentAggregates { get; set; }

        #endregion
    }

    /// <summary>
    /// Running count of correct answers for each handset.
    /// </summary>
    public class StudentAggregate
    {
        #region Constructors

        /// <summary>
        /// A public parameterless constructor lets serializers build it.
        /// </summary>
        public StudentAggregate()
        {
        }
        #endregion

        #region Accessors
        
        public string DeviceId { get; set; }

        /// <summary>
        /// Pad id is an int here but a string in VoteMessage.
        /// </summary>
        public int PadId { get; set; }

        public int TotalCorrect { get; set; }

        #endregion
    }
}
