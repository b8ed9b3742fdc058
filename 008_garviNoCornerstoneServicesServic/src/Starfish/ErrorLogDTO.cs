/*
 * Carries an error log record: error type, message, stack trace, a system identifier string and an
 * MD5Hash string. The data contract requires every member, and the constructor sets each to an
 * empty string, so an unassigned member goes out empty rather than null.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish
{
    [DataContract(Namespace = "http://schemas.garvino.com/starfish/starfishservicecore")]
    public class ErrorLogDTO : CornerstoneDTO, IDTO
    {
        public ErrorLogDTO()
        {
            ErrorType = string.Empty;
            ErrorMessage = string.Empty;
            ExceptionStackTrace = string.Empty;
            UniqueSystemId = string.Empty;
            MD5Hash = string.Empty;
        }
        [DataMember(IsRequired = true)]
        public string ErrorType { get; set; }

        [DataMember(IsRequired = true)]
        public string ErrorMessage { get; set; }

        [DataMember(IsRequired = true)]
        public string ExceptionStackTrace { get; set; }

        [DataMember(IsRequired = true)]
        public string UniqueSystemId { get; set; }

        [DataMember(IsRequired = true)]
        public string MD5Hash { get; set; }

    }
}
