#region Using directives

using System;
using ProtoBuf;


#endregion

namespace Srs.Core
{
    /// <summary>
    /// Represents a single vote for a single student
    /// </summary>
    [ProtoContract]
    public class Vote : IVote
    {
        #region IVote Members

        public Vote()
        {
        }

        [ProtoMember(1)]
        public string DeviceId { get; set; }
        [ProtoMember(2)]
        public int PadId { get; set; }
        [ProtoMember(3)]
        public int QuestionNumber { get; set; }
        [ProtoMember(4)]
        public string Answer { get; set; }
        [ProtoMember(5)]
        public bool IsCorrect { get; set; }

        #endregion
        
        /// <summary>
        /// Checks if the vote is equal based on the PadId and the QuestionNumber
        /// </summary>
        /// <param name="o">Vote to compare against</param>
        /// <returns>True or False</returns>
        public override bool Equals(object o)
        {
            bool result = false;

            // With no == operator defined on Vote, this compares references, so the same instance
            // always counts as equal.
            result = this == o;

            if (!result)
            {
                Vote v = o as Vote;

                if (v != null)
                {
                    // Only this vote's DeviceId picks the key. When it is non-empty, votes match
                    // by device and question, and otherwise they match by pad and question.
                    if(!string.IsNullOrEmpty(DeviceId))
                    {
                        // A QuestionNumber of 0 on this vote matches any question number on the
                        // other vote. For example, device "A" with question 0 equals device "A"
                        // with question 5.
                        result = ((DeviceId == v.DeviceId) && ((QuestionNumber == 0) || (QuestionNumber == v.QuestionNumber)));
                    }
                    else
                    {
                        result = ((PadId == v.PadId) && ((QuestionNumber == 0) || (QuestionNumber == v.QuestionNumber)));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the Hashcode from the DeviceId, or from the PadId when there is no DeviceId
        /// </summary>
        /// <returns>integer based on hashcode</returns>
        public override int GetHashCode()
        {
            return !string.IsNullOrEmpty(DeviceId) ? DeviceId.GetHashCode() : PadId.GetHashCode();
        }

        /// <summary>
        /// Displays the Vote in a string
        /// </summary>
        /// <returns>String representation of the vote</returns>
        public override string ToString()
        {
            return string.Format("[Vote: DeviceId={0}, PadId={1}, QuestionNumber={2}, Answer={3}, IsCorrect={4}]", DeviceId, PadId, QuestionNumber, Answer, IsCorrect);
        }
    }
}
