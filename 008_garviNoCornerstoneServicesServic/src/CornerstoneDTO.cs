using System;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    /// <summary>
    /// Base of the service DTOs. A new instance has an empty Id, which RestoreEntity treats as
    /// "create a new entity", and both timestamps start at the same local time.
    /// A course sent by protobuf (ClassesDeviceMessage, to the teacher device) carries these members too.
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    [ProtoBuf.ProtoInclude(100, typeof(CourseDTO))]
    public class CornerstoneDTO : IDTO
    {
        /// <summary>
        /// Placeholder date that DTOs use in place of an unset DateTime.
        /// </summary>
        public static readonly DateTime DefaultDate = new DateTime(1900, 1, 1);

        public CornerstoneDTO()
        {
            Id = Guid.Empty;
            CreatedTime = ModifiedTime = DateTime.Now;
        }

        [DataMember(IsRequired = false)]
        public Guid Id { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime CreatedTime { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime ModifiedTime { get; set; }

        /// <summary>
        /// Indicates whether the DTO should only serve as a reference (an identifier)
        /// to a persisted object, rather than as a container to update all data within the persisted object
        /// 
        /// This boolean really should only be set to true in child properties of bottom entity, parent-child objects
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsReferenceOnly { get; set; }
    }
}
