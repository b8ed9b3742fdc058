/*
 * Teaching-session answer that adds a percentage, a string internal id and a chosen count to the
 * base answer.
 */
using System;
using garviNo.Cornerstone.Domain.Entities;

namespace FlowDomain
{
    public class FlowAnswer : TeachingSessionQuestionAnswer
    {
        // Constructor
        public FlowAnswer()
        {
            // A fresh random Guid per instance, so new answers never share an Id.
            Id = Guid.NewGuid();
        }

        public double PercentValue
        {
            get;
            set;
        }

        public string InternalId
        {
            get;
            set;
        }

        public int ChoosenCount
        {
            get;
            set;
        }
    }
}
