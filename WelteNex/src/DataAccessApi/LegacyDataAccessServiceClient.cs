namespace WelteNex.DataAccessApi {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class LegacyDataAccessServiceClient : System.ServiceModel.ClientBase<ILegacyDataAccessService>, ILegacyDataAccessService {
        
        public LegacyDataAccessServiceClient() {
        }
        
        public LegacyDataAccessServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public LegacyDataAccessServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LegacyDataAccessServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public LegacyDataAccessServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public WelteNex.DataAccessApi.FindRecordResponse LegacyFindRecord(WelteNex.DataAccessApi.FindRecordRequest FindRequest) {
            return base.Channel.LegacyFindRecord(FindRequest);
        }
        
        public System.Threading.Tasks.Task<WelteNex.DataAccessApi.FindRecordResponse> LegacyFindRecordAsync(WelteNex.DataAccessApi.FindRecordRequest FindRequest) {
            return base.Channel.LegacyFindRecordAsync(FindRequest);
        }
        
        public WelteNex.DataAccessApi.FindRecordsResponse LegacyFindRecords(WelteNex.DataAccessApi.FindRecordsRequest FindRequest) {
            return base.Channel.LegacyFindRecords(FindRequest);
        }
        
        public System.Threading.Tasks.Task<WelteNex.DataAccessApi.FindRecordsResponse> LegacyFindRecordsAsync(WelteNex.DataAccessApi.FindRecordsRequest FindRequest) {
            return base.Channel.LegacyFindRecordsAsync(FindRequest);
        }
    }
}
