using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish {
    /// <summary>
    /// Translates ErrorLog entities to and from their DTOs.
    /// </summary>
    public interface IErrorLogTranslator : IEntityTranslator<IErrorLog, ErrorLogDTO> {
    }
}
