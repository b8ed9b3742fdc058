namespace garviNo.SteamPunkDesktop.StarfishActivationService {
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ActivationServiceClient : System.ServiceModel.ClientBase<ActivationService>, ActivationService {
        
        /// <remarks/>
        public ActivationServiceClient() {
        }
        
        /// <remarks/>
        public ActivationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public ActivationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public ActivationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public ActivationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.ActivationServiceResult ActivateSoftware(garviNo.Cornerstone.Services.ServiceModel.ActivationDTO dto) {
            return base.Channel.ActivateSoftware(dto);
        }
    }
}
