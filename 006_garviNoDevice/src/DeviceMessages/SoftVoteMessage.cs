using System;
using System.IO;
using garviNo.Cornerstone.Messaging;
using ProtoBuf;

namespace garviNo.Device.DeviceMessages
{
    [ProtoContract]
    public class SoftVoteMessage : DeviceMessageBase, IProtoBufSerialization
    {
        /// <summary>
        /// Answer starts empty rather than null so ToString and callers get a string.
        /// </summary>
        public SoftVoteMessage()
        {
            Answer = string.Empty;
        }

        [ProtoMember(1)]
        public bool IsTest { get; set; }

        [ProtoMember(2)]
        public int TestNumber { get; set; }

        [ProtoMember(3)]
        public int QuestionNumber { get; set; }

        [ProtoMember(4)]
        public int VoteNumber { get; set; }

        [ProtoMember(5)]
        public string Answer { get; set; }

        /// <summary>
        /// Gets or sets the ID of the student to vote as (not the ID of the student voting).
        /// Only the teachers device should ever set this property.
        /// </summary>
        [ProtoMember(6)]
        public Guid StudentDatabaseID { get; set; }

        public override DeviceMessageId MessageId
        {
            get { return DeviceMessageId.SoftVoteMessage; }
        }

        /// <summary>
        /// The binary packet body is empty; none of the vote fields are carried by ReadPacket or
        /// WritePacket.
        /// </summary>
        public override void ReadPacket(BinaryReader reader)
        {
        }

        public override void WritePacket(BinaryWriter writer)
        {
        }

        public override string ToString()
        {
            // A null Answer prints as nothing because string concatenation treats null as empty.
            return "Vote: " + base.ToString() + "StudentDatabaseID = [" + StudentDatabaseID + "] IsTest = [" + IsTest + "] TestNumber = [" + TestNumber + "] QNum = [" + QuestionNumber + "] VNum = [" + VoteNumber + "] Answer = [" + Answer + "]";
        }
    }
}
