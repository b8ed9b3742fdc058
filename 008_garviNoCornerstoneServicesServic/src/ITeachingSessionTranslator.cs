/*
 * Extends the generic teaching-session translator with one settable boolean flag, IsReferenceOnly.
 */
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel {
    public interface ITeachingSessionTranslator : IEntityTranslator<ITeachingSession, TeachingSessionDTO> {
        bool IsReferenceOnly { get; set; }
    }

}
