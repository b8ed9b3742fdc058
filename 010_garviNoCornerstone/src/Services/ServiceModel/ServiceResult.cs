/*
 * Carries a service call's outcome through a data contract: a success flag, a message and a list
 * of validation failures.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class ServiceResult
    {
        /// <summary>
        /// Message and ValidationErrors start empty rather than null, so a new result always has
        /// the required Message and callers can add errors directly. Success starts false.
        /// </summary>
        public ServiceResult()
        {
            Message = string.Empty;
            ValidationErrors = new List<ValidationDTO>();
        }

        [DataMember(IsRequired = true)]
        public bool Success
        {
            get;
            set;
        }

        [DataMember( IsRequired = true )]
        public string Message
        {
            get;
            set;
        }

        [DataMember( IsRequired = false )]
        public List<ValidationDTO> ValidationErrors
        {
            get;
            set;
        }
    }
    
}
