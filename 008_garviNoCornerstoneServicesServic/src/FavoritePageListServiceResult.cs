/*
 * Service reply carrying favorite pages together with the identifiers, as strings, of favorite
 * file paths flagged as invalid.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class FavoritePageListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// Both lists start empty, so neither required member is null when the reply is serialized
        /// with nothing to report.
        /// </summary>
        public FavoritePageListServiceResult()
        {
            this.FavoritePages = new List<FavoritePageDTO>();
            this.InvalidFavoriteFilePathIds = new List<string>();
        }
        #endregion

         #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<FavoritePageDTO> FavoritePages { get; set; }

        [DataMember(IsRequired = true)]
        public List<string> InvalidFavoriteFilePathIds { get; set; }   
        #endregion
    }
}
