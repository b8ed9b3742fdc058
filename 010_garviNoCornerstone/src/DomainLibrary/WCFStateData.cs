using System.Collections.Generic;
using System.ServiceModel;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// WCF context data Implementation (but only for context items, not for other objects)
    /// </summary>
    class WCFStateData : IExtension<InstanceContext>
    {
        /// <summary>
        /// Context values kept per WCF InstanceContext. Attach and Detach do nothing, so the values
        /// last as long as the instance context.
        /// </summary>
        internal Dictionary<ContextDataManager.ContextDataName, object> data = new Dictionary<ContextDataManager.ContextDataName, object>();

        public WCFStateData ()
        {
        }
        public void Attach (InstanceContext owner)
        {
        }

        public void Detach (InstanceContext owner)
        {
        }
    }
}
