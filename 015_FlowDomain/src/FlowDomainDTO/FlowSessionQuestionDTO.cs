namespace FlowDomainDTO
{
    using System.Collections.Generic;
    using FlowDomain;

    /// <summary>
    /// A question asked in a saved session, with its definition and the answers it got.
    /// </summary>
    public class FlowSessionQuestionDTO
    {
        public FlowSessionQuestionDTO()
        {
            Responses = new List<FlowResponseDTO>();
        }

        public int QuestionNumber { get; set; }

        public FlowQuestionSource QuestionSource { get; set; }

        public string TestId { get; set; }

        public int HomeworkId { get; set; }

        public FlowQuestionDefinitionDTO QuestionDefinition { get; set; }

        public List<FlowResponseDTO> Responses { get; set; }
    }
}
