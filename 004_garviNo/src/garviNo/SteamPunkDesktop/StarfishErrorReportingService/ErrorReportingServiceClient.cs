namespace garviNo.SteamPunkDesktop.StarfishErrorReportingService {
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ErrorReportingServiceClient : System.ServiceModel.ClientBase<ErrorReportingService>, ErrorReportingService {
        
        /// <remarks/>
        public ErrorReportingServiceClient() {
        }
        
        /// <remarks/>
        public ErrorReportingServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public ErrorReportingServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public ErrorReportingServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public ErrorReportingServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.ServiceResult ReportError(garviNo.Cornerstone.Services.ServiceModel.Starfish.ErrorLogDTO dto) {
            return base.Channel.ReportError(dto);
        }

        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.ServiceResult UploadLogChunk(string uniqueSystemId, System.Guid uploadId, byte[] chunk, bool isLastChunk) {
            return base.Channel.UploadLogChunk(uniqueSystemId, uploadId, chunk, isLastChunk);
        }
    }
}
