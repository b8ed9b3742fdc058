namespace FlowDomainDTO
{
    using System;
    using FlowDomain;

    /// <summary>
    /// The licence text a licence file, dongle or licence server holds once it is decoded.
    /// </summary>
    public class LicenseDTO : FlowBaseDTO
    {
        public DateTime ExpirationDate { get; set; }

        public string LicensedTo { get; set; }

        public string LicenseHardwareId { get; set; }

        public string HostName { get; set; }

        public LicenseType LicenseType { get; set; }

        public LicenseProduct LicensedProduct { get; set; }

        public int MaxParticipants { get; set; }

        public int MaxVpads { get; set; }

        public int MaxHomeworkDownloads { get; set; }

        public bool EnableConstructedQuestionType { get; set; }

        public bool EnableRemoteVpads { get; set; }
    }
}
