/*
 * Carries one response choice of a question: its text, credit value, two ordering integers, a
 * decimal margin of error, an identifier string and a grade format flag. The empty constructor
 * sets no defaults, so strings stay null until assigned and numbers stay zero.
 */
using System.Runtime.Serialization;
namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class ResponseChoiceDTO : CornerstoneDTO, IDTO
    {
        public ResponseChoiceDTO()
        {
        }
        [DataMember(IsRequired = false)]
        public string Stem { get; set; }
        [DataMember(IsRequired = false)]
        public double CreditValue { get; set; }
        [DataMember(IsRequired = false)]
        public int Order { get; set; }
        [DataMember(IsRequired = false)]
        public int SequenceOrder { get; set; }
        [DataMember(IsRequired = false)]
        public decimal MarginOfError { get; set; }
        [DataMember(IsRequired = false)]
        public string ResponseIdentifier { get; set; }
        [DataMember(IsRequired = false)]
        public bool GradeFormat { get; set; }
    }
}
