/*
 * Copies the five error log strings between IErrorLog and ErrorLogDTO in both directions after the
 * base EntityTranslator step. Neither override checks for null, so both arguments must be
 * non-null.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish
{
    public class ErrorLogTranslator : EntityTranslator<IErrorLog, IErrorLogRepository, ErrorLogDTO>, IErrorLogTranslator
    {
        protected override void AssignValuesFromEntity(IErrorLog entity, ErrorLogDTO dto)
        {
            base.AssignValuesFromEntity(entity, dto);
            // Values are copied exactly as they are, with no trimming or checks on length or
            // format.
            dto.ErrorType = entity.ErrorType;
            dto.ErrorMessage = entity.ErrorMessage;
            dto.ExceptionStackTrace = entity.ExceptionStackTrace;
            dto.UniqueSystemId = entity.UniqueSystemId;
            dto.MD5Hash = entity.MD5Hash;
        }

        protected override void AssignValuesToEntity(ErrorLogDTO dto, IErrorLog entity)
        {
            base.AssignValuesToEntity(dto, entity);
            entity.ErrorType = dto.ErrorType;
            entity.ErrorMessage = dto.ErrorMessage;
            entity.ExceptionStackTrace = dto.ExceptionStackTrace;
            entity.UniqueSystemId = dto.UniqueSystemId;
            entity.MD5Hash = dto.MD5Hash;
        }
    }
}
