namespace NewWelteNex.PbsService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PbsService.IPbsService")]
    public interface IPbsService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPbsService/GetPbsDetailsForMnpn", ReplyAction="http://tempuri.org/IPbsService/GetPbsDetailsForMnpnResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ProductRecordNotFoundFault), Action="", Name="ProductRecordNotFoundFault")]
        PbsProduct GetPbsDetailsForMnpn(GetPbsDetailsForMnpnRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPbsService/GetPbsDetailsForMnpn", ReplyAction="http://tempuri.org/IPbsService/GetPbsDetailsForMnpnResponse")]
        System.Threading.Tasks.Task<PbsProduct> GetPbsDetailsForMnpnAsync(GetPbsDetailsForMnpnRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BioEquivalenceFlag", Namespace="http://schemas.datacontract.org/2004/07/BelsaZo.Midas.Servic" +
        "es.EntityServices.Pbs")]
    public enum BioEquivalenceFlag : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        A = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        B = 1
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductCodeType", Namespace="http://schemas.datacontract.org/2004/07/BelsaZo.Midas.Serv" +
        "ices.EntityServices.Pbs.Faults")]
    public enum ProductCodeType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Product = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mnpn = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ScriptType", Namespace="http://schemas.datacontract.org/2004/07/BelsaZo.Midas.Servic" +
        "es.EntityServices")]
    public enum ScriptType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Private = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Pbs = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Rpbs = 2,
    }
}
