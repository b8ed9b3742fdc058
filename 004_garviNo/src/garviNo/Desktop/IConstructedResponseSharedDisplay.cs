/*
 * Declares a display holding annotation meta commands per SharedRegion. Update takes a whole
 * dictionary of regions, UpdateRegion and ClearAnnotations act on one region, and Init,
 * StopAllSharing and RenderAllBackgrounds take no arguments.
 */
namespace garviNo.Desktop
{
    using System.Collections.Generic;
    using Cornerstone.Utility;
    using PufferFish.Core.DataModel.Entities;

    public interface IConstructedResponseSharedDisplay
    {
        void Init();
        void HandleConstructedResponseStarted(PufferFish.Domain.ActiveConstructedResponseSession activeConstructedResponseSession);
        void Update(Dictionary<SharedRegion, IList<IAnnotationMetaCommand>> regionData);
        void UpdateRegion(SharedRegion region, IList<IAnnotationMetaCommand> annotationMetaCommands);
        void ClearAnnotations(SharedRegion region);
        void StopAllSharing();
        void RenderAllBackgrounds();
    }
}
