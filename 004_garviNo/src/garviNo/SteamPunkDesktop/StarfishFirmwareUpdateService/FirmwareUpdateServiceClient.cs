namespace garviNo.SteamPunkDesktop.StarfishFirmwareUpdateService {
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class FirmwareUpdateServiceClient : System.ServiceModel.ClientBase<FirmwareUpdateService>, FirmwareUpdateService {
        
        /// <remarks/>
        public FirmwareUpdateServiceClient() {
        }
        
        /// <remarks/>
        public FirmwareUpdateServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <remarks/>
        public FirmwareUpdateServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public FirmwareUpdateServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <remarks/>
        public FirmwareUpdateServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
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
        public garviNo.Cornerstone.Services.ServiceModel.StringServiceResult GetNewerFirmwareVersion2(int vid, int pid, string platform, string currentSoftwareVersion, string currentFirmwareVersion) {
            return base.Channel.GetNewerFirmwareVersion2(vid, pid, platform, currentSoftwareVersion, currentFirmwareVersion);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.StringServiceResult GetNewerFirmwareVersion(int vid, int pid, string clientOS, string currentVersion) {
            return base.Channel.GetNewerFirmwareVersion(vid, pid, clientOS, currentVersion);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.ChunkedDownloadServiceResult BeginDownloadFirmware(int vid, int pid, string clientOS, string clientId) {
            return base.Channel.BeginDownloadFirmware(vid, pid, clientOS, clientId);
        }
        
        /// <remarks/>
        public garviNo.Cornerstone.Services.ServiceModel.BinaryChunkServiceResult DownloadFirmwareChunk(System.Guid downloadId, int chunkNumber) {
            return base.Channel.DownloadFirmwareChunk(downloadId, chunkNumber);
        }
    }
}
