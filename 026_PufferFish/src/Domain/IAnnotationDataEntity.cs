/*
 * A mobile entity that takes a batch of annotation meta commands and returns a sequence of them.
 */
using System.Collections.Generic;
using PufferFish.Core.DataModel.Entities;
using garviNo.Cornerstone.Utility;

namespace PufferFish.Domain {
    public interface IAnnotationDataEntity : IMobileEntityBase {
        void AddAnnotationMetaCommands(IList<IAnnotationMetaCommand> newMetaCommands);
        IEnumerable<IAnnotationMetaCommand> GetAnnotationMetaCommands();
    }
}
