namespace NewWelteNex.ProductService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ProductService.IProductService")]
    public interface IProductService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductService/GetProducts", ReplyAction="http://tempuri.org/IProductService/GetProductsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(MaximumReturnSizeExceededFault), Action="", Name="MaximumReturnSizeExceededFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(ProductRecordNotFoundFault), Action="", Name="ProductRecordNotFoundFault")]
        Product[] GetProducts(GetProductsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductService/GetProducts", ReplyAction="http://tempuri.org/IProductService/GetProductsResponse")]
        System.Threading.Tasks.Task<Product[]> GetProductsAsync(GetProductsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductService/GetProductsByMnpns", ReplyAction="http://tempuri.org/IProductService/GetProductsByMnpnsResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(MaximumReturnSizeExceededFault), Action="", Name="MaximumReturnSizeExceededFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(ProductRecordNotFoundFault), Action="", Name="ProductRecordNotFoundFault")]
        Product[] GetProductsByMnpns(GetProductsByMnpnsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductService/GetProductsByMnpns", ReplyAction="http://tempuri.org/IProductService/GetProductsByMnpnsResponse")]
        System.Threading.Tasks.Task<Product[]> GetProductsByMnpnsAsync(GetProductsByMnpnsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductService/GetProductsByBarcode", ReplyAction="http://tempuri.org/IProductService/GetProductsByBarcodeResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(MaximumReturnSizeExceededFault), Action="", Name="MaximumReturnSizeExceededFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(ProductRecordNotFoundFault), Action="", Name="ProductRecordNotFoundFault")]
        Product[] GetProductsByBarcode(GetProductsByBarcodeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductService/GetProductsByBarcode", ReplyAction="http://tempuri.org/IProductService/GetProductsByBarcodeResponse")]
        System.Threading.Tasks.Task<Product[]> GetProductsByBarcodeAsync(GetProductsByBarcodeRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductService/SearchForProductsByName", ReplyAction="http://tempuri.org/IProductService/SearchForProductsByNameResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(WelteNex.DataAccessApi.LegacyDatabaseFault), Action="", Name="LegacyDatabaseFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(InvalidRequestFault), Action="", Name="InvalidRequestFault")]
        ProductIdentifier[] SearchForProductsByName(SearchForProductsByNameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductService/SearchForProductsByName", ReplyAction="http://tempuri.org/IProductService/SearchForProductsByNameResponse")]
        System.Threading.Tasks.Task<ProductIdentifier[]> SearchForProductsByNameAsync(SearchForProductsByNameRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductService/UpdateStockOnHand", ReplyAction="http://tempuri.org/IProductService/UpdateStockOnHandResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(ProductRecordNotFoundFault), Action="", Name="ProductRecordNotFoundFault")]
        [System.ServiceModel.FaultContractAttribute(typeof(DatabaseLookupFailedFault), Action="", Name="DatabaseLookupFailedFault")]
        void UpdateStockOnHand(UpdateStockOnHandRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductService/UpdateStockOnHand", ReplyAction="http://tempuri.org/IProductService/UpdateStockOnHandResponse")]
        System.Threading.Tasks.Task UpdateStockOnHandAsync(UpdateStockOnHandRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductCodeType", Namespace="http://schemas.datacontract.org/2004/07/BelsaZo.Midas.Serv" +
        "ices.EntityServices.Product.Faults")]
    public enum ProductCodeType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Product = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mnpn = 1,
    }
}
