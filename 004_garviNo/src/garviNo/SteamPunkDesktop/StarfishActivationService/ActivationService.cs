using System.CodeDom.Compiler;
using System.ServiceModel;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.SteamPunkDesktop.StarfishActivationService
{
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://schemas.garvino.com/starfish/starfishservicecore", ConfigurationName="StarfishActivationService.ActivationService")]
    public interface ActivationService
    {
        
        [OperationContractAttribute(Action="http://schemas.garvino.com/starfish/starfishservicecore/ActivationService/ActivateSoftware", ReplyAction="http://schemas.garvino.com/starfish/starfishservicecore/ActivationService/ActivateSoftwareResponse")]
        ActivationServiceResult ActivateSoftware(ActivationDTO dto);
    }
    
}
