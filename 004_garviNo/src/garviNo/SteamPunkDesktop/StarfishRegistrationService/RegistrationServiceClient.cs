namespace garviNo.SteamPunkDesktop.StarfishRegistrationService {
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class RegistrationServiceClient : System.ServiceModel.ClientBase<RegistrationService>, RegistrationService {
        
        /// <remarks/>
        public RegistrationServiceClient() {
        }
        
        /// <remarks/>
        public RegistrationServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public RegistrationServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public RegistrationServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public RegistrationServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.RegisterProductServiceResult RegisterProduct(garviNo.Cornerstone.Services.ServiceModel.ProductRegistrationDTO dto) {
            return base.Channel.RegisterProduct(dto);
        }

        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.NcesDistrictListServiceResult GetAllNcesDistrictsForState(string state) {
            return base.Channel.GetAllNcesDistrictsForState(state);
        }

        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.NcesSchoolListServiceResult GetAllNcesSchoolsForDistrict(string districtId) {
            return base.Channel.GetAllNcesSchoolsForDistrict(districtId);
        }
    }
}
