/*
 * Data contract for an answer key, filled from and written back to the domain entity by
 * AnswerKeyTranslator. It uses the starfish namespace rather than the service model one. Every
 * member is optional on the wire, so an element missing from a message leaves the constructor's
 * value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class AnswerKeyDTO : CornerstoneDTO, IDTO
    {
        /// <summary>
        /// Name and TestFilename start empty rather than null. Questions stays null, which
        /// AnswerKeyTranslator reads as "leave the entity's questions unchanged".
        /// </summary>
        public AnswerKeyDTO()
        {
            this.Name = string.Empty;
            this.TestFilename = string.Empty;
        }

        #region DataMember Properties
        [DataMember(IsRequired = false)]
        public string Name { get; set; }

        [DataMember(IsRequired = false)]
        public string TestFilename { get; set; }

        [DataMember(IsRequired = false)]
        public List<QuestionDTO> Questions { get; set; }

        [DataMember(IsRequired = false)]
        public int QuestionCount { get; set; }

        [DataMember(IsRequired = false)]
        public bool HasTeachingSessionData { get; set; }

        [DataMember(IsRequired = false)]
        public string ExternalId { get; set; }

        [DataMember(IsRequired = false)]
        public Guid PluginId { get; set; }
        #endregion
    }

}
