namespace FlowDomainDTO
{
    /// <summary>
    /// One image of a homework upload: its id within the homework and the name of the request
    /// part that carries its file.
    /// </summary>
    public class TBImageDefinitionDTO
    {
        public string ExternalId { get; set; }

        public string reqReference { get; set; }
    }
}
