namespace NewWelteNex.FacilityService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="FacilityService.IFacilityService")]
    public interface IFacilityService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFacilityService/SearchForFacilitiesSinceTag", ReplyAction="http://tempuri.org/IFacilityService/SearchForFacilitiesSinceTagResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        FacilityIdentifier[] SearchForFacilitiesSinceTag(SearchForFacilitiesSinceTagRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFacilityService/SearchForFacilitiesSinceTag", ReplyAction="http://tempuri.org/IFacilityService/SearchForFacilitiesSinceTagResponse")]
        System.Threading.Tasks.Task<FacilityIdentifier[]> SearchForFacilitiesSinceTagAsync(SearchForFacilitiesSinceTagRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFacilityService/GetFacilities", ReplyAction="http://tempuri.org/IFacilityService/GetFacilitiesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(MaximumReturnSizeExceededFault), Action="", Name="MaximumReturnSizeExceededFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(FacilityRecordNotFoundFault), Action="", Name="FacilityRecordNotFoundFault")]
        Facility[] GetFacilities(GetFacilitiesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFacilityService/GetFacilities", ReplyAction="http://tempuri.org/IFacilityService/GetFacilitiesResponse")]
        System.Threading.Tasks.Task<Facility[]> GetFacilitiesAsync(GetFacilitiesRequest request);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="FacilityType", Namespace="http://schemas.datacontract.org/2004/07/BelsaZo.Midas.Services.EntityServices.Facilit" +
        "y")]
    public enum FacilityType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NursingHome = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Hospital = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ThirdParty = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ThirdPartyPackingProviderType", Namespace="http://schemas.datacontract.org/200" +
        "4/07/BelsaZo.Midas.Services.EntityServices.Facility")]
    public enum ThirdPartyPackingProviderType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Meditec = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DoseAid = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Quantum = 3,
    }
}
