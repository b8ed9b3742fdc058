/*
 * Serializable favorite entry holding its sequence position, icon, label and target file path,
 * plus a stored flag for whether that path is valid.
 */
using System.Runtime.Serialization;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel
{
	[DataContract(Namespace = CornerstoneServices.StarfishServiceModelNamespace)]
    public class FavoriteDTO : CornerstoneDTO, IDTO
    {
        public FavoriteDTO() : base()
        {
			// Applies only to favorites built in code. A deserialized favorite skips the
			// constructor and takes its icon from the required Icon element.
			Icon = FavoriteIcon.Application;
        }

		[DataMember(IsRequired = true)]
		public int SequenceOrder { get; set; }

		[DataMember(IsRequired = true)]
		public FavoriteIcon Icon { get; set; }

		[DataMember(IsRequired = true)]
		public string Label { get; set; }

		[DataMember(IsRequired = true)]
		public string FilePath { get; set; }

		[DataMember(IsRequired = true)]
		public bool IsFilePathValid { get; set; }
    }
}
