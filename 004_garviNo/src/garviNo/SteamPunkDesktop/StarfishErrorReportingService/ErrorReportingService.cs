using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.SteamPunkDesktop.StarfishErrorReportingService
{
	[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
	[ServiceContractAttribute(Namespace = "http://schemas.garvino.com/starfish/starfishservicecore", ConfigurationName = "StarfishErrorReportingService.ErrorReportingService")]
	public interface ErrorReportingService
	{

		[OperationContractAttribute(Action = "http://schemas.garvino.com/starfish/starfishservicecore/ErrorReportingService/ReportError" +
			"", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/ErrorReportingService/ReportErrorResp" +
			"onse")]
		ServiceResult ReportError( Cornerstone.Services.ServiceModel.Starfish.ErrorLogDTO dto );

		[OperationContractAttribute(Action = "http://schemas.garvino.com/starfish/starfishservicecore/ErrorReportingService/UploadLogC" +
			"hunk", ReplyAction = "http://schemas.garvino.com/starfish/starfishservicecore/ErrorReportingService/UploadLogC" +
			"hunkResponse")]
		ServiceResult UploadLogChunk( string uniqueSystemId, System.Guid uploadId, byte[] chunk, bool isLastChunk );
	}

}
