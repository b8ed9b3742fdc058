namespace FlowDomainDTO
{
    /// <summary>
    /// The question as it is sent to a vPad: the question of a test file plus the answer the vPad's
    /// student already gave and the teacher's comment on it, so a vPad that reconnects shows them.
    /// </summary>
    public class vPadQuestionDefinitionDTO : FlowQuestionDefinitionDTO
    {
        public string GivenAnswer { get; set; }

        public string Comment { get; set; }
    }
}
