namespace FlowDomainDTO
{
    using FlowDomain;

    /// <summary>
    /// A participant of a saved session: the student and the device that answered for them.
    /// </summary>
    public class FlowParticipantDTO
    {
        public int InternalId { get; set; }

        public bool IsAnonymous { get; set; }

        public int? IsMatched { get; set; }

        public bool IsVisible { get; set; }

        public string StudentId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string LmsUserId { get; set; }

        public string DeviceId { get; set; }

        public FlowDeviceType DeviceType { get; set; }
    }
}
