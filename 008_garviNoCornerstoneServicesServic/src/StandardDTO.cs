/*
 * Carries a standard's descriptive fields (state, document, subject, year, grade, level, label,
 * number, title and description) together with its flags and two identifiers. Every member is
 * required, so a message missing any one of them fails to deserialize. StandardTranslator maps
 * each field to and from IStandard.
 */
using System;
using System.Runtime.Serialization;


namespace garviNo.Cornerstone.Services.ServiceModel
{
    /// <summary>
    /// The contract namespace is part of the serialized XML names, and it differs from the one the
    /// other DTOs here use. Changing it changes the wire format.
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.com/starfish/starfishservicecore")]
    public class StandardDTO : CornerstoneDTO, IDTO
    {
        /// <summary>
        /// Strings start empty and numbers at zero. ABId is not initialized and stays null.
        /// </summary>
        public StandardDTO()
        {
            IsOfInterest = false;
            IsStandard = false;
            IsActive = false;
            NodeLabel = string.Empty;
            State = string.Empty;
            Document = string.Empty;
            Subject = string.Empty;
            Year = string.Empty;
            Grade = string.Empty;
            Level = 0;
            Label = string.Empty;
            Number = string.Empty;
            Title = string.Empty;
            Description = string.Empty;
            SimpleId = 0;
        }

        [DataMember(IsRequired = true)]
        public uint SimpleId { get; set; }

        [DataMember(IsRequired = true)]
        public bool IsOfInterest { get; set; }

        [DataMember(IsRequired = true)]
        public bool IsStandard { get; set; }

        [DataMember(IsRequired = true)]
        public bool IsActive { get; set; }

        [DataMember(IsRequired = true)]
        public String NodeLabel { get; set; }

        [DataMember(IsRequired = true)]
        public String State { get; set; }

        [DataMember(IsRequired = true)]
        public String Document { get; set; }

        [DataMember(IsRequired = true)]
        public String Subject { get; set; }

        [DataMember(IsRequired = true)]
        public String Year { get; set; }

        [DataMember(IsRequired = true)]
        public String Grade { get; set; }

        [DataMember(IsRequired = true)]
        public int Level { get; set; }

        [DataMember(IsRequired = true)]
        public String Label { get; set; }

        [DataMember(IsRequired = true)]
        public String Number { get; set; }

        [DataMember(IsRequired = true)]
        public String Title { get; set; }

        [DataMember(IsRequired = true)]
        public String Description { get; set; }

        /// <summary>
        /// Being required but possibly null, this is still written out, because EmitDefaultValue
        /// defaults to true.
        /// </summary>
        [DataMember(IsRequired = true)]
        public String ABId { get; set; }
    }
}
