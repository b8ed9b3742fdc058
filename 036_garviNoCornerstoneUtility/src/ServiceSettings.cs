/*
 * Holds service addresses and user details as settable properties with no validation, each
 * starting null. ServiceFactoryBase reads HostUri, ServiceUri, MasterServiceUri, GarviNoServiceUri
 * and WebClickerUri through IServiceSettings to build endpoints. An address left null there makes
 * the matching endpoint request throw.
 */
#region Using Directives

using System;

#endregion

namespace garviNo.Cornerstone.Utility
{
    public class ServiceSettings : IServiceSettings
    {
        #region Enums
        #endregion

        #region Delegates
        #endregion

        #region Events
        #endregion

        #region Methods

        #region Constructors

        public ServiceSettings()
        { }

        #endregion

        #region Properties

        public Uri ServiceUri { get; set; }
        public Uri MasterServiceUri { get; set; }
        public Uri HostUri { get; set; }
        public Uri GarviNoServiceUri { get; set; }
        public Uri WebClickerUri { get; set; }
        public Uri PaymentProcessorUri { get; set; }
        public string UserName { get; set; }
        public string SerialKey { get; set; }

        #endregion

        #endregion

        #region Fields and Consts
        #endregion
    }
}
