using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel {
    public class FavoritePageTranslator : EntityTranslator<IFavoritePage, IFavoritePageRepository, FavoritePageDTO>, IFavoritePageTranslator {
        #region Functions
        /// <summary>
        /// Assign values from the entity to the DTO object.
        /// </summary>
        protected override void AssignValuesFromEntity(IFavoritePage entity, FavoritePageDTO dto) {
            // The base call runs first, so any shared fields are set before the page fields.
            base.AssignValuesFromEntity(entity, dto);
            dto.PageName = entity.PageName;
            // The loop appends to whatever list the DTO already holds, and it resolves the
            // favorite translator anew on each pass.
            foreach (IFavorite favorite in entity.Favorites) {
                dto.Favorites.Add(ApplicationContainer.Instance.ResolveConcrete<IFavoriteTranslator>().StoreEntity(favorite));
            }
            // Sorting happens after all favorites are added. For sequence orders 3, 1, 2, the DTO
            // ends up holding them as 1, 2, 3.
            dto.Favorites = dto.Favorites.OrderBy(f => f.SequenceOrder).ToList();
        }

        /// <summary>
        /// Assigns the values to the entity.
        /// </summary>
        protected override void AssignValuesToEntity(FavoritePageDTO dto, IFavoritePage entity) {
            base.AssignValuesToEntity(dto, entity);
            entity.PageName = dto.PageName;

            // A null list leaves the entity's favorites untouched, while an empty list clears them
            // all.
            if (dto.Favorites != null) {
                entity.Favorites.Clear();
                foreach (FavoriteDTO favoriteDTO in dto.Favorites) {
                    // A favorite that fails to restore and comes back null is skipped instead of
                    // being added.
                    IFavorite favorite = ApplicationContainer.Instance.ResolveConcrete<IFavoriteTranslator>().RestoreEntity(favoriteDTO);
                    if(favorite != null) {
                        entity.AddFavorite(favorite);
                        favoriteDTO.Id = favorite.Id;
                    }
                }
            }
            // This runs after the page's favorites have just been rebuilt from the DTO, so each
            // DTO id should already be present on the page.
            AssignFavoritesToEntity(dto, entity, true);
        }

        /// <summary>
        /// Updates the favorites of the page from the DTO.
        /// </summary>
        public void AssignFavoritesToEntity(FavoritePageDTO dto, IFavoritePage page, bool removeFavorites) {
            // A null Favorites list means no change at all, and nothing is added or removed.
            if (dto.Favorites != null) {
                //Set up a dictionary and a list of favorite ids for checking object presence
                IDictionary<Guid, IFavorite> entityFavorites = new Dictionary<Guid, IFavorite>();
                IList<Guid> dtoFavorites = new List<Guid>();

                // Indexing by id means a duplicate id on the page keeps only the last favorite
                // with that id.
                foreach (IFavorite favorite in page.Favorites) { entityFavorites[favorite.Id] = favorite; }

                //Check to see if the dtoFavorite already exists.  If the dtoFavorite doesn't exist then add a new entity.
                foreach (FavoriteDTO favoriteDTO in dto.Favorites) {
                    // Only ids that are not yet on the page are restored and added. Favorites that
                    // already exist are not updated here.
                    if (!entityFavorites.ContainsKey(favoriteDTO.Id)) {
                        IFavorite favorite = ApplicationContainer.Instance.ResolveConcrete<IFavoriteTranslator>().RestoreEntity(favoriteDTO);
                        if (favorite != null) {
                            page.AddFavorite(favorite);
                            // The DTO takes the id of the new entity so that the removal check
                            // below keeps it.
                            favoriteDTO.Id = favorite.Id; //Assign new favorite's ID to the dto in case of errors
                        }
                    }
                    // Ids are recorded even when the restore returned null, so that id still
                    // counts as wanted.
                    dtoFavorites.Add(favoriteDTO.Id);
                }
                
                //Remove the entities that exists in the entityFavorites and not the dtoFavorites
                if (!IsUpdatingFromExternalSystem || removeFavorites) {
                    // Removal happens unless the update comes from an external system and
                    // removeFavorites is false. An external update can therefore add favorites
                    // without deleting the existing ones.
                    foreach (var favoriteId in entityFavorites.Keys) {
                        if (!dtoFavorites.Contains(favoriteId))
                            page.RemoveFavorite(entityFavorites[favoriteId]);
                    }
                } 
            }
        }
        #endregion
    }
}
