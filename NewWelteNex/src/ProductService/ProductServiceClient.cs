namespace NewWelteNex.ProductService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class ProductServiceClient : System.ServiceModel.ClientBase<IProductService>, IProductService {
        
        public ProductServiceClient() {
        }
        
        public NewWelteNex.ProductService.Product[] GetProducts(NewWelteNex.ProductService.GetProductsRequest request) {
            return base.Channel.GetProducts(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.ProductService.Product[]> GetProductsAsync(NewWelteNex.ProductService.GetProductsRequest request) {
            return base.Channel.GetProductsAsync(request);
        }
        
        public NewWelteNex.ProductService.Product[] GetProductsByMnpns(NewWelteNex.ProductService.GetProductsByMnpnsRequest request) {
            return base.Channel.GetProductsByMnpns(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.ProductService.Product[]> GetProductsByMnpnsAsync(NewWelteNex.ProductService.GetProductsByMnpnsRequest request) {
            return base.Channel.GetProductsByMnpnsAsync(request);
        }
        
        public NewWelteNex.ProductService.Product[] GetProductsByBarcode(NewWelteNex.ProductService.GetProductsByBarcodeRequest request) {
            return base.Channel.GetProductsByBarcode(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.ProductService.Product[]> GetProductsByBarcodeAsync(NewWelteNex.ProductService.GetProductsByBarcodeRequest request) {
            return base.Channel.GetProductsByBarcodeAsync(request);
        }
        
        public NewWelteNex.ProductService.ProductIdentifier[] SearchForProductsByName(NewWelteNex.ProductService.SearchForProductsByNameRequest request) {
            return base.Channel.SearchForProductsByName(request);
        }
        
        public System.Threading.Tasks.Task<NewWelteNex.ProductService.ProductIdentifier[]> SearchForProductsByNameAsync(NewWelteNex.ProductService.SearchForProductsByNameRequest request) {
            return base.Channel.SearchForProductsByNameAsync(request);
        }
        
        public void UpdateStockOnHand(NewWelteNex.ProductService.UpdateStockOnHandRequest request) {
            base.Channel.UpdateStockOnHand(request);
        }
        
        public System.Threading.Tasks.Task UpdateStockOnHandAsync(NewWelteNex.ProductService.UpdateStockOnHandRequest request) {
            return base.Channel.UpdateStockOnHandAsync(request);
        }
    }
}
