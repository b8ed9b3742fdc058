using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Runtime.Remoting.Messaging;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// Used to allow storage of variables related to call-context-scoped storage, while allowing interoperability between WCF/ASP.NET.
    /// </summary>
    public static class ContextDataManager
    {
        ///<summary>
        /// Encompasses all dynamic names used in the current context
        ///</summary>
        public enum ContextDataName
        {
            /// <summary>
            /// The Put and Get fallback for remoting keys its data by these names, so renaming a
            /// member orphans any values already stored.
            /// </summary>
            CurrentPersistenceSession               = 0, // PersistenceSession 
            IsUpdatingFromExternalSource            = 1, // bool - tells system not to reset download date time stamps
            IsPreservingIds                         = 2, // bool - tells system to preserve IDs in import situations
            EntityCache                             = 3, // Dictionary<Guid, IEntity> - Used by IXMLFactory
            DataEntryMode                           = 4, // DataEntryMode - used by Entity.DataEntryMode setter/get
        }

        /// <summary>
        /// Retrieves the WCF extensibility object or creates one and puts it into the current OperationContext.
        /// </summary>
        static private WCFStateData GetStateData()
        {
            // Retrieve WCF extensible object
            System.Collections.ObjectModel.Collection<WCFStateData> wcfStateCol = OperationContext.Current.InstanceContext.Extensions.FindAll<WCFStateData>();

            // Reference is a collection of (1) because only one should per call context should exist

            WCFStateData wcfState = null;
     
            // When several extensions exist, the last one wins.
            foreach (WCFStateData sd in wcfStateCol)
                wcfState = sd;
     
            // If WCF extensible object doesn't exist... create one.
            if (wcfState == null)
            {
                wcfState = new WCFStateData();
     
                // Add it to the WCF OperationContext
                OperationContext.Current.InstanceContext.Extensions.Add(wcfState);
            }
     
            return wcfState;
     
        }

        /// <summary>
        /// Places an object into a call context-specific storage location that will persist throughout the call context.
        /// Use Get to retrieve it.
        /// </summary>
        static public void Put(ContextDataName name, object o)
        {
            // Storage is chosen in this order: WCF first, then ASP.NET, then CallContext. Put and
            // Get must run under the same host context to see the same value.
            if (OperationContext.Current != null)
            {
                // Use WCF extensibility object
                WCFStateData wcfState = GetStateData();

                // set object inside extensible object
                wcfState.data[name] = o;
            }
            else if (HttpContext.Current != null)
            {
                // use ASP.NET webservices state location
                HttpContext.Current.Items[name] = o;
            }
            else
            {
                // Use .NET Remoting
                CallContext.SetData(Enum.GetName(typeof(ContextDataName), name), o);
            }
        }

        /// <summary>
        /// Retrieves an object from a call context-specific storage location that persists throughout the call context.
        /// Use Put to store it.
        /// </summary>
        static public object Get(ContextDataName name)
        {
            object o = null;

            if (OperationContext.Current != null)
            {
                // Use extensibility object
                WCFStateData wcfState = GetStateData();

                // get object from extensible object
                if (wcfState.data.ContainsKey(name))
                    o = wcfState.data[name];
            }
            else if (HttpContext.Current != null)
            {
                // use ASP.NET webservices state location
                if (HttpContext.Current.Items.Contains(name))
                    o = HttpContext.Current.Items[name];
            }
            else
            {
                // Use .NET Remoting
                o = CallContext.GetData(Enum.GetName(typeof(ContextDataName), name));
            }
            return o;
        }
    }
}
