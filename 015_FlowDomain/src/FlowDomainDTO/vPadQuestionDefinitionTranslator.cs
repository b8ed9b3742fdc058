namespace FlowDomainDTO
{
    using FlowDomain;

    /// <summary>
    /// Turns the running question into the DTO sent to vPads. The vPad fetches a question image
    /// from the address put in QuestionExtContent, so the image bytes are not carried.
    /// </summary>
    public class vPadQuestionDefinitionTranslator
    {
        public vPadQuestionDefinitionDTO StoreEntity(FlowQuestionDefinition entity)
        {
            vPadQuestionDefinitionDTO dto = FlowTestDefinitionTranslator.StoreQuestion<vPadQuestionDefinitionDTO>(entity);
            dto.QuestionEmbedded = null;
            return dto;
        }
    }
}
