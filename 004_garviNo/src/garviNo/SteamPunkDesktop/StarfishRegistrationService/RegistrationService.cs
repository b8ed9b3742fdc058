using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.SteamPunkDesktop.StarfishRegistrationService
{
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://schemas.garvino.com/starfish/starfishservicecore", ConfigurationName="StarfishRegistrationService.RegistrationService")]
    public interface RegistrationService
    {
        [OperationContractAttribute(Action="http://schemas.garvino.com/starfish/starfishservicecore/RegistrationService/RegisterP" +
            "roduct", ReplyAction="http://schemas.garvino.com/starfish/starfishservicecore/RegistrationService/RegisterP" +
            "roductResponse")]
        RegisterProductServiceResult RegisterProduct(ProductRegistrationDTO dto);
        
        [OperationContractAttribute(Action="http://schemas.garvino.com/starfish/starfishservicecore/RegistrationService/GetAllNc" +
            "esDistrictsForState", ReplyAction="http://schemas.garvino.com/starfish/starfishservicecore/RegistrationService/GetAllNc" +
            "esDistrictsForStateResponse")]
        NcesDistrictListServiceResult GetAllNcesDistrictsForState(string state);
        
        [OperationContractAttribute(Action="http://schemas.garvino.com/starfish/starfishservicecore/RegistrationService/GetAllNc" +
            "esSchoolsForDistrict", ReplyAction="http://schemas.garvino.com/starfish/starfishservicecore/RegistrationService/GetAllNc" +
            "esSchoolsForDistrictResponse")]
        NcesSchoolListServiceResult GetAllNcesSchoolsForDistrict(string districtId);
    }
}
