using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.SteamPunkDesktop.StarfishSoftwareUpdateService
{
	[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[ServiceContractAttribute( Namespace = "http://schemas.garvino.com/starfish/starfishservicecore", ConfigurationName = "StarfishSoftwareUpdateService.SoftwareUpdateService" )]
	public interface SoftwareUpdateService
	{

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/NotifyDown" +
			"loadComplete", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/NotifyDown" +
			"loadCompleteResponse" )]
		[ServiceKnownTypeAttribute(typeof( StringServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( ChunkedDownloadServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( BinaryChunkServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( GuidServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( SoftwareVersionServiceResult ))]
		ServiceResult NotifyDownloadComplete( System.Guid downloadId );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/NotifyUpda" +
			"teComplete", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/NotifyUpda" +
			"teCompleteResponse" )]
		[ServiceKnownTypeAttribute(typeof( StringServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( ChunkedDownloadServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( BinaryChunkServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( GuidServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( SoftwareVersionServiceResult ))]
		ServiceResult NotifyUpdateComplete( System.Guid downloadId );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/GetNewer" +
			"SoftwareVersion", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/GetNewer" +
			"SoftwareVersionResponse" )]
		StringServiceResult GetNewerSoftwareVersion( string clientOS, string currentVersion );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/BeginDown" +
			"loadDelta", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/BeginDown" +
			"loadDeltaResponse" )]
		ChunkedDownloadServiceResult BeginDownloadDelta( string clientOS, string clientId, string currentVersion );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/Download" +
			"DeltaChunk", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/Download" +
			"DeltaChunkResponse" )]
		BinaryChunkServiceResult DownloadDeltaChunk( System.Guid downloadId, int chunkNumber );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/BeginUploa" +
			"dRelease", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/BeginUploa" +
			"dReleaseResponse" )]
		GuidServiceResult BeginUploadRelease( System.Guid authId, string version, string platform );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/UploadRel" +
			"easeChunk", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/UploadRel" +
			"easeChunkResponse" )]
		[ServiceKnownTypeAttribute(typeof( StringServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( ChunkedDownloadServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( BinaryChunkServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( GuidServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( SoftwareVersionServiceResult ))]
		ServiceResult UploadReleaseChunk( System.Guid uploadId, byte[] chunk, bool isLastChunk );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/PublishRe" +
			"lease", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/PublishRe" +
			"leaseResponse" )]
		[ServiceKnownTypeAttribute(typeof( StringServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( ChunkedDownloadServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( BinaryChunkServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( GuidServiceResult ))]
		[ServiceKnownTypeAttribute(typeof( SoftwareVersionServiceResult ))]
		ServiceResult PublishRelease( System.Guid authId, System.Guid softwareReleaseId );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/GetNe" +
			"werStandardsDatabaseVersion", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/GetNe" +
			"werStandardsDatabaseVersionResponse" )]
		StringServiceResult GetNewerStandardsDatabaseVersion( string currentVersion );

		[OperationContractAttribute( Action = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/GetVersi" +
			"onInformation", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/SoftwareUpdateService/GetVersi" +
			"onInformationResponse" )]
		SoftwareVersionServiceResult GetVersionInformation( string clientOS, string currentVersion );
	}

}
