/*
 * Serializable named page of favorites that keeps its entries as a list of FavoriteDTO.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel
{
	[DataContract(Namespace = CornerstoneServices.StarfishServiceModelNamespace)]
    public class FavoritePageDTO : CornerstoneDTO, IDTO
    {
        public FavoritePageDTO() : base()
        {
			PageName = string.Empty;
			// Starts empty rather than null for pages built in code. Deserialization skips the
			// constructor, so a received page's list comes from its required element.
			Favorites = new List<FavoriteDTO>();
        }

		[DataMember(IsRequired = true)]
		public string PageName { get; set; }

		[DataMember(IsRequired = true)]
		public List<FavoriteDTO> Favorites { get; set; }
    }
}
