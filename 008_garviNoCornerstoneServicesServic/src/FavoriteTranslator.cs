/*
 * Copies a favorite's sequence order, icon, label, file path and file-path validity flag between
 * an IFavorite entity and a FavoriteDTO, in both directions, on top of the shared fields the base
 * EntityTranslator handles.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class FavoriteTranslator : EntityTranslator<IFavorite, IFavoriteRepository, FavoriteDTO>, IFavoriteTranslator {

        #region Functions

        /// <summary>
        /// Assign values from the entity to the DTO object.
        /// </summary>
        protected override void AssignValuesFromEntity(IFavorite entity, FavoriteDTO dto) {
            // The base call runs first so the favorite-specific fields are layered over whatever
            // it copies.
            base.AssignValuesFromEntity(entity, dto);
            dto.SequenceOrder = entity.SequenceOrder;
            dto.Icon = entity.Icon;
            dto.Label = entity.Label;
            dto.FilePath = entity.FilePath;
            dto.IsFilePathValid = entity.IsFilePathValid;
        }
        
        /// <summary>
        /// Assigns the values to the entity.
        /// </summary>
        protected override void AssignValuesToEntity(FavoriteDTO dto, IFavorite entity) {
            base.AssignValuesToEntity(dto, entity);
            // FavoritePageTranslator sorts a page's favorites by this value when it builds the
            // page DTO.
            entity.SequenceOrder = dto.SequenceOrder;
            entity.Icon = dto.Icon;
            entity.Label = dto.Label;
            entity.FilePath = dto.FilePath;
            entity.IsFilePathValid = dto.IsFilePathValid;
        }
        #endregion
    }
}
