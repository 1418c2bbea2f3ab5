namespace NewWelteNex.CustomerService {
    using System.Runtime.Serialization;
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CustomerService.ICustomerService")]
    public interface ICustomerService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICustomerService/SearchForCustomersByName", ReplyAction="http://tempuri.org/ICustomerService/SearchForCustomersByNameResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        CustomerIdentifier[] SearchForCustomersByName(SearchForCustomersByNameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICustomerService/SearchForCustomersByName", ReplyAction="http://tempuri.org/ICustomerService/SearchForCustomersByNameResponse")]
        System.Threading.Tasks.Task<CustomerIdentifier[]> SearchForCustomersByNameAsync(SearchForCustomersByNameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICustomerService/SearchForCustomersByFacility", ReplyAction="http://tempuri.org/ICustomerService/SearchForCustomersByFacilityResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        CustomerIdentifier[] SearchForCustomersByFacility(SearchForCustomersByFacilityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICustomerService/SearchForCustomersByFacility", ReplyAction="http://tempuri.org/ICustomerService/SearchForCustomersByFacilityResponse")]
        System.Threading.Tasks.Task<CustomerIdentifier[]> SearchForCustomersByFacilityAsync(SearchForCustomersByFacilityRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICustomerService/SearchForCustomersSinceTag", ReplyAction="http://tempuri.org/ICustomerService/SearchForCustomersSinceTagResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        CustomerIdentifier[] SearchForCustomersSinceTag(SearchForCustomersSinceTagRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICustomerService/SearchForCustomersSinceTag", ReplyAction="http://tempuri.org/ICustomerService/SearchForCustomersSinceTagResponse")]
        System.Threading.Tasks.Task<CustomerIdentifier[]> SearchForCustomersSinceTagAsync(SearchForCustomersSinceTagRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICustomerService/GetCustomers", ReplyAction="http://tempuri.org/ICustomerService/GetCustomersResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(MaximumReturnSizeExceededFault), Action="", Name="MaximumReturnSizeExceededFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(CustomerRecordNotFoundFault), Action="", Name="CustomerRecordNotFoundFault")]
        Customer[] GetCustomers(GetCustomersRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICustomerService/GetCustomers", ReplyAction="http://tempuri.org/ICustomerService/GetCustomersResponse")]
        System.Threading.Tasks.Task<Customer[]> GetCustomersAsync(GetCustomersRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RepatCardType", Namespace="http://schemas.datacontract.org/2004/07/BelsaZo.Midas.Services.EntityServices.Cust" +
        "omer")]
    public enum RepatCardType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Orange = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        White = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Gold = 3,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Sex", Namespace="http://schemas.datacontract.org/2004/07/BelsaZo.Midas.Services.EntityServices.Cust" +
        "omer")]
    public enum Sex : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Male = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Female = 2,
    }
}
