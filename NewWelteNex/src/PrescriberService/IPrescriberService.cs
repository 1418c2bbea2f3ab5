namespace NewWelteNex.PrescriberService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PrescriberService.IPrescriberService")]
    public interface IPrescriberService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrescriberService/SearchForPrescriberByName", ReplyAction="http://tempuri.org/IPrescriberService/SearchForPrescriberByNameResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        PrescriberIdentifier[] SearchForPrescriberByName(SearchForPrescribersByNameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrescriberService/SearchForPrescriberByName", ReplyAction="http://tempuri.org/IPrescriberService/SearchForPrescriberByNameResponse")]
        System.Threading.Tasks.Task<PrescriberIdentifier[]> SearchForPrescriberByNameAsync(SearchForPrescribersByNameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrescriberService/SearchForPrescriberByRegistrationNumber", ReplyAction="http://tempuri.org/IPrescriberService/SearchForPrescriberByRegistrationNumberResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        PrescriberIdentifier[] SearchForPrescriberByRegistrationNumber(SearchForPrescriberssByRegistrationNumberRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrescriberService/SearchForPrescriberByRegistrationNumber", ReplyAction="http://tempuri.org/IPrescriberService/SearchForPrescriberByRegistrationNumberResponse")]
        System.Threading.Tasks.Task<PrescriberIdentifier[]> SearchForPrescriberByRegistrationNumberAsync(SearchForPrescriberssByRegistrationNumberRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrescriberService/GetPrescribers", ReplyAction="http://tempuri.org/IPrescriberService/GetPrescribersResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(MaximumReturnSizeExceededFault), Action="", Name="MaximumReturnSizeExceededFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(PrescriberRecordNotFoundFault), Action="", Name="PrescriberRecordNotFoundFault")]
        Prescriber[] GetPrescribers(GetPrescribersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPrescriberService/GetPrescribers", ReplyAction="http://tempuri.org/IPrescriberService/GetPrescribersResponse")]
        System.Threading.Tasks.Task<Prescriber[]> GetPrescribersAsync(GetPrescribersRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PrescriberType", Namespace="http://schemas.datacontract.org/2004/07/BelsaZo.Midas.Servic" +
        "es.EntityServices")]
    public enum PrescriberType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Medical = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Dental = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Vet = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Optometrist = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pharmacy = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Other = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Nurse = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Midwife = 7,
    }
}
