/*
 * Maps standards both ways between IStandard and StandardDTO, field by field. The base class
 * handles the Id and the timestamps: ModifiedTime is copied only when ShouldIncludeModifiedTime is
 * set, which the base constructor takes from ApplicationContainer.Instance.IsClient. CreatedTime
 * is copied only when ShouldIncludeCreatedTime is set, and that defaults to false. Every
 * descriptive field and flag, including IsActive, SimpleId and ABId, is copied in both directions,
 * so any field added to the DTO must be added to both overrides.
 */
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class StandardTranslator : EntityTranslator<IStandard, IStandardRepository, StandardDTO>, IStandardTranslator
    {
        public StandardTranslator()
            : base()
        {

        }

        protected override void AssignValuesFromEntity(IStandard entity, StandardDTO dto)
        {
            // The base call runs first so the Id and the included timestamps are set before the
            // fields that follow.
            base.AssignValuesFromEntity(entity, dto);
            dto.IsOfInterest = entity.IsOfInterest;
            dto.IsStandard = entity.IsStandard;
            dto.NodeLabel = entity.NodeLabel;
            dto.State = entity.State;
            dto.Document = entity.Document;
            dto.Subject = entity.Subject;
            dto.Year = entity.Year;
            dto.Grade = entity.Grade;
            dto.Level = entity.Level;
            dto.Label = entity.Label;
            dto.Number = entity.Number;
            dto.Title = entity.Title;
            dto.Description = entity.Description;
            dto.SimpleId = entity.SimpleId;
            dto.ABId = entity.ABId;
            dto.IsActive = entity.IsActive;
        }

        protected override void AssignValuesToEntity(StandardDTO dto, IStandard entity)
        {
            // The base call runs first. Whether the Id is written depends on the base's empty-Id
            // and PreserveIds checks.
            base.AssignValuesToEntity(dto, entity);
            entity.IsOfInterest = dto.IsOfInterest;
            entity.IsStandard = dto.IsStandard;
            entity.NodeLabel = dto.NodeLabel;
            entity.State = dto.State;
            entity.Document = dto.Document;
            entity.Subject = dto.Subject;
            entity.Year = dto.Year;
            entity.Grade = dto.Grade;
            entity.Level = dto.Level;
            entity.Label = dto.Label;
            entity.Number = dto.Number;
            entity.Title = dto.Title;
            entity.Description = dto.Description;
            entity.SimpleId = dto.SimpleId;
            entity.ABId = dto.ABId;
            entity.IsActive = dto.IsActive;
        }
    }
}
