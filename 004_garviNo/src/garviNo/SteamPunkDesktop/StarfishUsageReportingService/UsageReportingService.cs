using System.CodeDom.Compiler;
using System.ServiceModel;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.SteamPunkDesktop.StarfishUsageReportingService

{

	[GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]

	[ServiceContractAttribute(Namespace="http://schemas.garvino.com/starfish/starfishservicecore", ConfigurationName="StarfishUsageReportingService.UsageReportingService")]

	public interface UsageReportingService {

        [OperationContractAttribute(Action="http://schemas.garvino.com/starfish/starfishservicecore/UsageReportingService/ReportU" +

            "sage", ReplyAction="http://schemas.garvino.com/starfish/starfishservicecore/UsageReportingService/ReportU" +

            "sageResponse")]

		ServiceResult ReportUsage(UsageDTO dto);

	}
}
