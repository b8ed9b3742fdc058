namespace FlowDomainDTO
{
    using System;
    using System.Collections.Generic;
    using FlowDomain;

    /// <summary>
    /// A Flow session as written to a session file and sent by the homework server: its
    /// participants and the questions asked with their answers.
    /// </summary>
    public class FlowSessionDTO : FlowBaseDTO
    {
        public FlowSessionDTO()
        {
            Participants = new List<FlowParticipantDTO>();
            Questions = new List<FlowSessionQuestionDTO>();
        }

        public Guid Id { get; set; }

        public string SessionId { get; set; }

        public string SessionName { get; set; }

        public string SessionDescription { get; set; }

        public string SessionVersion { get; set; }

        public FlowSessionStatus Status { get; set; }

        public string Channel { get; set; }

        public bool EnableAutoRegistry { get; set; }

        public string CreatedTime { get; set; }

        public List<FlowParticipantDTO> Participants { get; set; }

        public List<FlowSessionQuestionDTO> Questions { get; set; }
    }
}
