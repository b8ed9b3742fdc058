/*
 * Pairs one FlowStudent with an LMS course id and group id, all starting null.
 */
using garviNo.Cornerstone.DomainLibrary;
using FlowDomain;

namespace FlowDomain
{
    public class Roster
    {

        public Roster()
        {
        }

        public string LMSCourseId { get; set; }

        public string LMSGroupId { get; set; }

        public FlowStudent Student { get; set; }
    }
}
