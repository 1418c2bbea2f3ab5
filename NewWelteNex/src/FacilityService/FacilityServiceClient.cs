namespace NewWelteNex.FacilityService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class FacilityServiceClient : System.ServiceModel.ClientBase<IFacilityService>, IFacilityService {
        
        public FacilityServiceClient() {
        }
        
        public NewWelteNex.FacilityService.FacilityIdentifier[] SearchForFacilitiesSinceTag(NewWelteNex.FacilityService.SearchForFacilitiesSinceTagRequest request) {
            return base.Channel.SearchForFacilitiesSinceTag(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.FacilityService.FacilityIdentifier[]> SearchForFacilitiesSinceTagAsync(NewWelteNex.FacilityService.SearchForFacilitiesSinceTagRequest request) {
            return base.Channel.SearchForFacilitiesSinceTagAsync(request);
        }
        
        public NewWelteNex.FacilityService.Facility[] GetFacilities(NewWelteNex.FacilityService.GetFacilitiesRequest request) {
            return base.Channel.GetFacilities(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.FacilityService.Facility[]> GetFacilitiesAsync(NewWelteNex.FacilityService.GetFacilitiesRequest request) {
            return base.Channel.GetFacilitiesAsync(request);
        }
    }
}
