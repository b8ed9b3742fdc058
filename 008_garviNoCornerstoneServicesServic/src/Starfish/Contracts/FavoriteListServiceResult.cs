/*
 * Service reply carrying a list of favorites on top of the ServiceResult members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish.Contracts
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class FavoriteListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// The list starts empty, so the required member serializes as an empty collection when
        /// there are no favorites.
        /// </summary>
        public FavoriteListServiceResult()
        {
            this.Favorites = new List<FavoriteDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<FavoriteDTO> Favorites { get; set; }
        #endregion
    }
}
