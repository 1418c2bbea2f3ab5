namespace NewWelteNex.PrescriberService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PrescriberServiceClient : System.ServiceModel.ClientBase<IPrescriberService>, IPrescriberService {
        
        public PrescriberServiceClient() {
        }
        
        public NewWelteNex.PrescriberService.PrescriberIdentifier[] SearchForPrescriberByName(NewWelteNex.PrescriberService.SearchForPrescribersByNameRequest request) {
            return base.Channel.SearchForPrescriberByName(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.PrescriberService.PrescriberIdentifier[]> SearchForPrescriberByNameAsync(NewWelteNex.PrescriberService.SearchForPrescribersByNameRequest request) {
            return base.Channel.SearchForPrescriberByNameAsync(request);
        }
        
        public NewWelteNex.PrescriberService.PrescriberIdentifier[] SearchForPrescriberByRegistrationNumber(NewWelteNex.PrescriberService.SearchForPrescriberssByRegistrationNumberRequest request) {
            return base.Channel.SearchForPrescriberByRegistrationNumber(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.PrescriberService.PrescriberIdentifier[]> SearchForPrescriberByRegistrationNumberAsync(NewWelteNex.PrescriberService.SearchForPrescriberssByRegistrationNumberRequest request) {
            return base.Channel.SearchForPrescriberByRegistrationNumberAsync(request);
        }
        
        public NewWelteNex.PrescriberService.Prescriber[] GetPrescribers(NewWelteNex.PrescriberService.GetPrescribersRequest request) {
            return base.Channel.GetPrescribers(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.PrescriberService.Prescriber[]> GetPrescribersAsync(NewWelteNex.PrescriberService.GetPrescribersRequest request) {
            return base.Channel.GetPrescribersAsync(request);
        }
    }
}
