namespace NewWelteNex.CustomerService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class CustomerServiceClient : System.ServiceModel.ClientBase<ICustomerService>, ICustomerService {
        
        public CustomerServiceClient() {
        }
        
        public NewWelteNex.CustomerService.CustomerIdentifier[] SearchForCustomersByName(NewWelteNex.CustomerService.SearchForCustomersByNameRequest request) {
            return base.Channel.SearchForCustomersByName(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.CustomerService.CustomerIdentifier[]> SearchForCustomersByNameAsync(NewWelteNex.CustomerService.SearchForCustomersByNameRequest request) {
            return base.Channel.SearchForCustomersByNameAsync(request);
        }
        
        public NewWelteNex.CustomerService.CustomerIdentifier[] SearchForCustomersByFacility(NewWelteNex.CustomerService.SearchForCustomersByFacilityRequest request) {
            return base.Channel.SearchForCustomersByFacility(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.CustomerService.CustomerIdentifier[]> SearchForCustomersByFacilityAsync(NewWelteNex.CustomerService.SearchForCustomersByFacilityRequest request) {
            return base.Channel.SearchForCustomersByFacilityAsync(request);
        }
        
        public NewWelteNex.CustomerService.CustomerIdentifier[] SearchForCustomersSinceTag(NewWelteNex.CustomerService.SearchForCustomersSinceTagRequest request) {
            return base.Channel.SearchForCustomersSinceTag(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.CustomerService.CustomerIdentifier[]> SearchForCustomersSinceTagAsync(NewWelteNex.CustomerService.SearchForCustomersSinceTagRequest request) {
            return base.Channel.SearchForCustomersSinceTagAsync(request);
        }
        
        public NewWelteNex.CustomerService.Customer[] GetCustomers(NewWelteNex.CustomerService.GetCustomersRequest request) {
            return base.Channel.GetCustomers(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.CustomerService.Customer[]> GetCustomersAsync(NewWelteNex.CustomerService.GetCustomersRequest request) {
            return base.Channel.GetCustomersAsync(request);
        }
    }
}
