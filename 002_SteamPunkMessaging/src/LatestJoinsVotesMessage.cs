/*
 * Protobuf contract message carrying a self-paced flag with lists of session students, votes and
 * per-student aggregates, and declaring the aggregate type as well.
 */
#region Using Directives

using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;
using Srs.Core;
using ProtoBuf;

#endregion

namespace SteamPunkMessaging
{
    [ProtoContract]
    public class LatestJoinsVotesMessage : Message, IProtoBufSerialization
    {
        #region Constructors

        #endregion

        #region Accessors

        [ProtoMember(1)]
        public bool IsSelfPaced { get; set; }

        [ProtoMember(2)]
        public List<SessionStudent> SessionStudents { get; set; }

        [ProtoMember(3)]
        public List<Vote> Votes { get; set; }

        /// <summary>
        /// Tag 4 holds StudentAggregate objects, which are a protobuf contract too, so the tag
        /// numbers on both types must stay fixed for stored or sent data to read back.
        /// </summary>
        [ProtoMember(4)]
        public List<StudentAggregate> StudentAggregates { get; set; }

        #endregion
    }

    /// <summary>
    /// Holds a device id string, a pad id and a count of correct answers under tags 1 to 3.
    /// </summary>
    [ProtoContract]
    public class StudentAggregate
    {
        #region Constructors

        public StudentAggregate()
        {
        }
        #endregion

        #region Accessors
        
        [ProtoMember(1)]
        public string DeviceId { get; set; }

        [ProtoMember(2)]
        public int PadId { get; set; }

        [ProtoMember(3)]
        public int TotalCorrect { get; set; }

        #endregion
    }
}
