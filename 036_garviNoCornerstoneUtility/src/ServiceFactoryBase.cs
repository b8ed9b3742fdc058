using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// This base service factory class contains common logic used to generate WCF service client proxies
    /// from the various client applications. This allows a single client application to "know about" all
    /// of the various services available.
    /// </summary>
    public abstract class ServiceFactoryBase
    {
        /// <summary>
        /// Must be set before any endpoint method is called; each one throws otherwise.
        /// </summary>
        private IServiceSettings settings;
        
        public IServiceSettings Settings
        {
            get { return settings; }
            set { settings = value; }
        }
        
        /// <summary>
        /// Return the binding used by the service clients
        /// </summary>
        protected abstract Binding GetBinding();
        
        /// <summary>
        /// Provides a host endpoint.
        /// </summary>
        /// <param name="serviceName">The name of the service (the .svc file that represents the service endpoint).</param>
        /// <returns>An endpoint URI for a host of a service.</returns>
        protected EndpointAddress GetHostEndpoint(string serviceName)
        {
            if(Settings == null)
                throw new Exception("Service settings not set");

            return new EndpointAddress(ConcatenateUri(Settings.HostUri, serviceName));
        }

        /// <summary>
        /// Provides a service endpoint.
        /// </summary>
        /// <param name="serviceName">The name of the service (the .svc file that represents the service endpoint).</param>
        /// <returns>An endpoint URI for a host of a service.</returns>
        protected EndpointAddress GetServiceEndpoint(string serviceName)
        {
            if (Settings == null)
                throw new Exception("Service settings not set");

            return new EndpointAddress(ConcatenateUri(Settings.ServiceUri, serviceName));
        }

        /// <summary>
        /// Provides a service endpoint.
        /// </summary>
        /// <param name="serviceName">The name of the service (the .svc file that represents the service endpoint).</param>
        /// <returns>An endpoint URI for a host of a service.</returns>
        protected EndpointAddress GetServiceEndpoint(string serviceName, Uri address)
        {
            if (Settings == null)
                throw new Exception("Service settings not set");

            // Settings must be set even here, although only address is read.
            return new EndpointAddress(ConcatenateUri(address, serviceName));
        }

        /// <summary>
        /// Provides a master service endpoint.
        /// </summary>
        /// <param name="serviceName">The name of the service (the .svc file that represents the service endpoint).</param>
        /// <returns>An endpoint URI for a host of a service.</returns>
        protected EndpointAddress GetMasterServiceEndpoint(string serviceName)
        {
            if (Settings == null)
                throw new Exception("Service settings not set");

            return new EndpointAddress(ConcatenateUri(Settings.MasterServiceUri, serviceName));
        }

        /// <summary>
        /// Provides an garvino service endpoint.
        /// </summary>
        /// <param name="serviceName">The name of the service (the .svc file that represents the service endpoint).</param>
        /// <returns>An endpoint URI for a host of a service.</returns>
        protected EndpointAddress GetGarviNoServiceEndpoint(string serviceName)
        {
            if (Settings == null)
                throw new Exception("Service settings not set");

            return new EndpointAddress(ConcatenateUri(Settings.GarviNoServiceUri, serviceName));
        }

        /// <summary>
        /// Provides a webclicker service endpoint.
        /// </summary>
        /// <returns>An endpoint URI for a host of a service.</returns>
        protected EndpointAddress GetWebClickerEndpoint()
        {
            if (Settings == null)
                throw new Exception("Service settings not set");

            // Used as is, with no service name appended.
            return new EndpointAddress(Settings.WebClickerUri);
        }
        
        /// <summary>
        /// Merges the service path with the svc based on the host URL.
        /// </summary>
        /// <param name="baseUri">The host URL.</param>
        /// <param name="relativeUri">The service name (ex. IAdministrationManagement.svc)</param>
        private Uri ConcatenateUri(Uri baseUri, string relativeUri)
        {
            // A null base, such as an unset ServiceUri, throws NullReferenceException here.
            string baseString = baseUri.AbsoluteUri;
            // Backslashes on either side become forward slashes, so Windows-style paths still form
            // a URL.
            baseString = baseString.Replace("\\", "/");
            relativeUri = relativeUri.Replace("\\", "/");

            if(!baseString.EndsWith("/"))
    	        baseString += "/";
            if (relativeUri.StartsWith("/"))
                relativeUri = relativeUri.Substring(1);
                
            // Throws UriFormatException if the joined string is not a valid absolute URI.
            return new Uri(baseString + relativeUri);
        }
    }
}
