using System.CodeDom.Compiler;
using System.ServiceModel;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.SteamPunkDesktop.StarfishFirmwareUpdateService
{
	[GeneratedCodeAttribute( "System.ServiceModel", "4.0.0.0" )]
	[ServiceContractAttribute( Namespace = "http://schemas.garvino.com/starfish/starfishservicecore", ConfigurationName = "StarfishFirmwareUpdateService.FirmwareUpdateService" )]
	public interface FirmwareUpdateService
	{

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/NotifyDow" +
			"nloadComplete", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/NotifyDow" +
			"nloadCompleteResponse" )]
		[ServiceKnownTypeAttribute(typeof( StringServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( ChunkedDownloadServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( BinaryChunkServiceResult ))]
		ServiceResult NotifyDownloadComplete( System.Guid downloadId );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/NotifyUpd" +
			"ateComplete", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/NotifyUpd" +
			"ateCompleteResponse" )]
		[ServiceKnownTypeAttribute(typeof( StringServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( ChunkedDownloadServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( BinaryChunkServiceResult ))]
		ServiceResult NotifyUpdateComplete( System.Guid downloadId );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/GetNewer" +
			"FirmwareVersion2", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/GetNewer" +
			"FirmwareVersion2Response" )]
		StringServiceResult GetNewerFirmwareVersion2( int vid, int pid, string platform, string currentSoftwareVersion, string currentFirmwareVersion );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/GetNewer" +
			"FirmwareVersion", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/GetNewer" +
			"FirmwareVersionResponse" )]
		StringServiceResult GetNewerFirmwareVersion( int vid, int pid, string clientOS, string currentVersion );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/BeginDown" +
			"loadFirmware", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/BeginDown" +
			"loadFirmwareResponse" )]
		ChunkedDownloadServiceResult BeginDownloadFirmware( int vid, int pid, string clientOS, string clientId );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/Download" +
			"FirmwareChunk", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/FirmwareUpdateService/Download" +
			"FirmwareChunkResponse" )]
		BinaryChunkServiceResult DownloadFirmwareChunk( System.Guid downloadId, int chunkNumber );
	}

}
