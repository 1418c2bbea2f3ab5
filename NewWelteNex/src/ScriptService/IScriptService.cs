namespace NewWelteNex.ScriptService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ScriptService.IScriptService")]
    public interface IScriptService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/SearchForScriptsByDispenseDate", ReplyAction="http://tempuri.org/IScriptService/SearchForScriptsByDispenseDateResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        ScriptIdentifier[] SearchForScriptsByDispenseDate(SearchForScriptsByDispenseDateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/SearchForScriptsByDispenseDate", ReplyAction="http://tempuri.org/IScriptService/SearchForScriptsByDispenseDateResponse")]
        System.Threading.Tasks.Task<ScriptIdentifier[]> SearchForScriptsByDispenseDateAsync(SearchForScriptsByDispenseDateRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/SearchForScriptsByCustomerCodes", ReplyAction="http://tempuri.org/IScriptService/SearchForScriptsByCustomerCodesResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        ScriptIdentifier[] SearchForScriptsByCustomerCodes(SearchForScriptsByCustomerCodesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/SearchForScriptsByCustomerCodes", ReplyAction="http://tempuri.org/IScriptService/SearchForScriptsByCustomerCodesResponse")]
        System.Threading.Tasks.Task<ScriptIdentifier[]> SearchForScriptsByCustomerCodesAsync(SearchForScriptsByCustomerCodesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/SearchForScriptsSinceTag", ReplyAction="http://tempuri.org/IScriptService/SearchForScriptsSinceTagResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        ScriptIdentifier[] SearchForScriptsSinceTag(SearchForScriptsSinceTagRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/SearchForScriptsSinceTag", ReplyAction="http://tempuri.org/IScriptService/SearchForScriptsSinceTagResponse")]
        System.Threading.Tasks.Task<ScriptIdentifier[]> SearchForScriptsSinceTagAsync(SearchForScriptsSinceTagRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/GetScripts", ReplyAction="http://tempuri.org/IScriptService/GetScriptsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(MaximumReturnSizeExceededFault), Action="", Name="MaximumReturnSizeExceededFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(ScriptRecordNotFoundFault), Action="", Name="ScriptRecordNotFoundFault")]
        Script[] GetScripts(GetScriptsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/GetScripts", ReplyAction="http://tempuri.org/IScriptService/GetScriptsResponse")]
        System.Threading.Tasks.Task<Script[]> GetScriptsAsync(GetScriptsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/QueueRepeat", ReplyAction="http://tempuri.org/IScriptService/QueueRepeatResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(ScriptHasNoOutstandingRepeatsFault), Action="", Name="ScriptHasNoOutstandingRepeatsFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(ProductNotEquivalentOfLastDispensedDrugFault), Action="", Name="ProductNotEquivalentOfLastDispensedDrugFault")]
        void QueueRepeat(QueueRepeatRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/QueueRepeat", ReplyAction="http://tempuri.org/IScriptService/QueueRepeatResponse")]
        System.Threading.Tasks.Task QueueRepeatAsync(QueueRepeatRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/CreateExtempScript", ReplyAction="http://tempuri.org/IScriptService/CreateExtempScriptResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(CustomerRecordNotFoundFault), Action="", Name="CustomerRecordNotFoundFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(PharmacistRecordNotFoundFault), Action="", Name="PharmacistRecordNotFoundFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(PrescriberRecordNotFoundFault), Action="", Name="PrescriberRecordNotFoundFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(ProductRecordNotFoundFault), Action="", Name="ProductRecordNotFoundFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(TimesDispensedExceedsNumberOfRepeatsFault), Action="", Name="TimesDispensedExceedsNumberOfRepeatsFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(CreateScriptFailedFault), Action="", Name="CreateScriptFailedFault")]
        bool CreateExtempScript(CreateExtempScriptRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IScriptService/CreateExtempScript", ReplyAction="http://tempuri.org/IScriptService/CreateExtempScriptResponse")]
        System.Threading.Tasks.Task<bool> CreateExtempScriptAsync(CreateExtempScriptRequest request);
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
