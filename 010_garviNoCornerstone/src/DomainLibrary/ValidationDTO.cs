/*
 * Carries one validation failure, a property name and its message, through a serializable data
 * contract; both members may be absent on the wire.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.DomainLibrary
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class ValidationDTO
    {
        public ValidationDTO()
        {
        }

        [DataMember( IsRequired = false )]
        public string PropertyName
        {
            get;
            set;
        }

        [DataMember( IsRequired = false )]
        public string ErrorMessage
        {
            get;
            set;
        }
    }
}
