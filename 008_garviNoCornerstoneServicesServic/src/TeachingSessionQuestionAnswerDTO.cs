/*
 * Data contract for one answer option of a session question: the answer value, the text shown for
 * it, and whether it counts as correct.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class TeachingSessionQuestionAnswerDTO : CornerstoneDTO
    {
        [DataMember(IsRequired = false)]
        public string Answer { get; set; }

        [DataMember(IsRequired = false)]
        public string DisplayValue { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsCorrect { get; set; }
    }
}
