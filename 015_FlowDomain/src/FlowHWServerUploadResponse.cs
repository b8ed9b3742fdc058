/*
 * Server reply to a homework upload, carrying a status string and a homework id, with a new Guid
 * assigned at construction.
 */
using garviNo.Cornerstone.DomainLibrary;
using System;

namespace FlowDomain
{
    public class FlowHWServerUploadResponse : Entity
    {
        public FlowHWServerUploadResponse()
        {
            this.Id = Guid.NewGuid();
        }
        
        public String Status
        {
            get;
            set;
        }

        public String HomeworkId
        {
            get;
            set;
        }
    }
}
