namespace garviNo.SteamPunkDesktop.StarfishUsageReportingService {
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class UsageReportingServiceClient : System.ServiceModel.ClientBase<UsageReportingService>, UsageReportingService {
        
        /// <remarks/>
        public UsageReportingServiceClient() {
        }
        
        /// <remarks/>
        public UsageReportingServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public UsageReportingServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public UsageReportingServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public UsageReportingServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.ServiceResult ReportUsage(garviNo.Cornerstone.Services.ServiceModel.UsageDTO dto) {
            return base.Channel.ReportUsage(dto);
        }
    }
}
