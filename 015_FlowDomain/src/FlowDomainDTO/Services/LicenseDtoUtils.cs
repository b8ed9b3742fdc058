namespace FlowDomainDTO.Services
{
    using System;
    using FlowDomain;

    /// <summary>
    /// Reads the licence out of decoded licence text.
    /// </summary>
    public static class LicenseDtoUtils
    {
        /// <summary>
        /// Null when the text is no licence, as it is when it was decoded with another key.
        /// </summary>
        public static LicenseInfo GetLicenseFromXml(string xml)
        {
            LicenseDTO dto;
            try
            {
                dto = FlowBaseDTO.XMLToFlowEntity<LicenseDTO>(xml ?? string.Empty);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            LicenseInfo license = new LicenseInfo();
            license.ExpirationDate = dto.ExpirationDate;
            license.LicensedTo = dto.LicensedTo;
            license.LicenseHardwareId = dto.LicenseHardwareId;
            license.HostName = dto.HostName;
            license.LicenseType = dto.LicenseType;
            license.LicensedProduct = dto.LicensedProduct;
            license.MaxParticipants = dto.MaxParticipants;
            license.MaxVpads = dto.MaxVpads;
            license.MaxHomeworkDownloads = dto.MaxHomeworkDownloads;
            license.EnableConstructedQuestionType = dto.EnableConstructedQuestionType;
            license.EnableRemoteVpads = dto.EnableRemoteVpads;
            return license;
        }
    }
}
