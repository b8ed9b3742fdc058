namespace garviNo.SteamPunkDesktop.StarfishSoftwareUpdateService {
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class SoftwareUpdateServiceClient : System.ServiceModel.ClientBase<SoftwareUpdateService>, SoftwareUpdateService {
        
        /// <remarks/>
        public SoftwareUpdateServiceClient() {
        }
        
        /// <remarks/>
        public SoftwareUpdateServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public SoftwareUpdateServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public SoftwareUpdateServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public SoftwareUpdateServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.ServiceResult NotifyDownloadComplete(System.Guid downloadId) {
            return base.Channel.NotifyDownloadComplete(downloadId);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.ServiceResult NotifyUpdateComplete(System.Guid downloadId) {
            return base.Channel.NotifyUpdateComplete(downloadId);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.StringServiceResult GetNewerSoftwareVersion(string clientOS, string currentVersion) {
            return base.Channel.GetNewerSoftwareVersion(clientOS, currentVersion);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.ChunkedDownloadServiceResult BeginDownloadDelta(string clientOS, string clientId, string currentVersion) {
            return base.Channel.BeginDownloadDelta(clientOS, clientId, currentVersion);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.BinaryChunkServiceResult DownloadDeltaChunk(System.Guid downloadId, int chunkNumber) {
            return base.Channel.DownloadDeltaChunk(downloadId, chunkNumber);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.GuidServiceResult BeginUploadRelease(System.Guid authId, string version, string platform) {
            return base.Channel.BeginUploadRelease(authId, version, platform);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.ServiceResult UploadReleaseChunk(System.Guid uploadId, byte[] chunk, bool isLastChunk) {
            return base.Channel.UploadReleaseChunk(uploadId, chunk, isLastChunk);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.ServiceResult PublishRelease(System.Guid authId, System.Guid softwareReleaseId) {
            return base.Channel.PublishRelease(authId, softwareReleaseId);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.StringServiceResult GetNewerStandardsDatabaseVersion(string currentVersion) {
            return base.Channel.GetNewerStandardsDatabaseVersion(currentVersion);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.SoftwareVersionServiceResult GetVersionInformation(string clientOS, string currentVersion) {
            return base.Channel.GetVersionInformation(clientOS, currentVersion);
        }
    }
}
