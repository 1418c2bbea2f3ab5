// Stand-in for the new Ralderex WCF services: the five services, implementing the repo's own
// contract interfaces over the records of a RalderexData.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using NewWelteNex.CustomerService;
using NewWelteNex.FacilityService;
using NewWelteNex.PrescriberService;
using NewWelteNex.ProductService;
using NewWelteNex.ScriptService;
using FacilityKey = NewWelteNex.CustomerService.FacilityKey;

namespace Stubs.RalderexServices
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class CustomerServiceStub : ICustomerService
    {
        private readonly RalderexData data;

        public CustomerServiceStub(RalderexData data)
        {
            this.data = data;
        }

        public CustomerIdentifier[] SearchForCustomersByName(SearchForCustomersByNameRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.LastName) && string.IsNullOrWhiteSpace(request.FirstName))
            {
                throw new FaultException<NewWelteNex.CustomerService.InvalidRequestFault>(new NewWelteNex.CustomerService.InvalidRequestFault(), "A name is required.");
            }
            return data.Customers
                .Where(c => StartsWith(c.LastName, request.LastName) && StartsWith(c.FirstName, request.FirstName))
                .Select(c => new CustomerIdentifier { Code = c.Code }).ToArray();
        }

        public CustomerIdentifier[] SearchForCustomersByFacility(SearchForCustomersByFacilityRequest request)
        {
            FacilityKey key = request.FacilityKey;
            return data.Customers
                .Where(c => c.FacilityKey != null && c.FacilityKey.Code == key.Code && c.FacilityKey.Type == key.Type)
                .Select(c => new CustomerIdentifier { Code = c.Code }).ToArray();
        }

        public CustomerIdentifier[] SearchForCustomersSinceTag(SearchForCustomersSinceTagRequest request)
        {
            // This stub does not serve tag searches. The call throws NotSupportedException, which
            // reaches the client as a fault with exception detail, where the contract declares a
            // CustomerIdentifier array.
            throw new NotSupportedException();
        }

        public Customer[] GetCustomers(GetCustomersRequest request)
        {
            return (request.CustomerCodes ?? new int[0])
                .SelectMany(code => data.Customers.Where(c => c.Code == code)).ToArray();
        }

        public Task<CustomerIdentifier[]> SearchForCustomersByNameAsync(SearchForCustomersByNameRequest request) { return Task.FromResult(SearchForCustomersByName(request)); }
        public Task<CustomerIdentifier[]> SearchForCustomersByFacilityAsync(SearchForCustomersByFacilityRequest request) { return Task.FromResult(SearchForCustomersByFacility(request)); }
        public Task<CustomerIdentifier[]> SearchForCustomersSinceTagAsync(SearchForCustomersSinceTagRequest request) { return Task.FromResult(SearchForCustomersSinceTag(request)); }
        public Task<Customer[]> GetCustomersAsync(GetCustomersRequest request) { return Task.FromResult(GetCustomers(request)); }

        private static bool StartsWith(string value, string prefix)
        {
            return string.IsNullOrWhiteSpace(prefix) || (value ?? "").StartsWith(prefix.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class FacilityServiceStub : IFacilityService
    {
        private readonly RalderexData data;

        public FacilityServiceStub(RalderexData data)
        {
            this.data = data;
        }

        public FacilityIdentifier[] SearchForFacilitiesSinceTag(SearchForFacilitiesSinceTagRequest request)
        {
            // This stub does not serve the facility tag search. It throws NotSupportedException
            // instead of returning the FacilityIdentifier array the contract declares.
            throw new NotSupportedException();
        }

        public Facility[] GetFacilities(GetFacilitiesRequest request)
        {
            // Each requested key that matches a loaded facility by code and type yields a new,
            // empty Facility. This stub fills in no field of the facility, and keys that match
            // nothing are dropped.
            return (request.FacilityKeys ?? new NewWelteNex.FacilityService.FacilityKey[0])
                .Where(k => data.Facilities.Any(f => f.Code == k.Code && f.Type == k.Type))
                .Select(k => new Facility()).ToArray();
        }

        public Task<FacilityIdentifier[]> SearchForFacilitiesSinceTagAsync(SearchForFacilitiesSinceTagRequest request) { return Task.FromResult(SearchForFacilitiesSinceTag(request)); }
        public Task<Facility[]> GetFacilitiesAsync(GetFacilitiesRequest request) { return Task.FromResult(GetFacilities(request)); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class PrescriberServiceStub : IPrescriberService
    {
        private readonly RalderexData data;

        public PrescriberServiceStub(RalderexData data)
        {
            this.data = data;
        }

        public PrescriberIdentifier[] SearchForPrescriberByName(SearchForPrescribersByNameRequest request)
        {
            // This stub serves neither prescriber search. Both throw NotSupportedException where
            // the contract declares PrescriberIdentifier arrays.
            throw new NotSupportedException();
        }

        public PrescriberIdentifier[] SearchForPrescriberByRegistrationNumber(SearchForPrescriberssByRegistrationNumberRequest request)
        {
            throw new NotSupportedException();
        }

        public Prescriber[] GetPrescribers(GetPrescribersRequest request)
        {
            return (request.PrescriberCodes ?? new int[0])
                .SelectMany(code => data.Prescribers.Where(p => p.Code == code)).ToArray();
        }

        public Task<PrescriberIdentifier[]> SearchForPrescriberByNameAsync(SearchForPrescribersByNameRequest request) { return Task.FromResult(SearchForPrescriberByName(request)); }
        public Task<PrescriberIdentifier[]> SearchForPrescriberByRegistrationNumberAsync(SearchForPrescriberssByRegistrationNumberRequest request) { return Task.FromResult(SearchForPrescriberByRegistrationNumber(request)); }
        public Task<Prescriber[]> GetPrescribersAsync(GetPrescribersRequest request) { return Task.FromResult(GetPrescribers(request)); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class ProductServiceStub : IProductService
    {
        private readonly RalderexData data;

        public ProductServiceStub(RalderexData data)
        {
            this.data = data;
        }

        public Product[] GetProducts(GetProductsRequest request)
        {
            return (request.ProductCodes ?? new int[0])
                .SelectMany(code => data.Products.Where(p => p.Code == code))
                .Select(p => request.IncludeFormAttributes ? p : WithoutFormAttributes(p)).ToArray();
        }

        /// <summary>
        /// This stub serves only GetProducts. These four throw NotSupportedException, so
        /// UpdateStockOnHand changes no stock here.
        /// </summary>
        public Product[] GetProductsByMnpns(GetProductsByMnpnsRequest request) { throw new NotSupportedException(); }
        public Product[] GetProductsByBarcode(GetProductsByBarcodeRequest request) { throw new NotSupportedException(); }
        public ProductIdentifier[] SearchForProductsByName(SearchForProductsByNameRequest request) { throw new NotSupportedException(); }
        public void UpdateStockOnHand(UpdateStockOnHandRequest request) { throw new NotSupportedException(); }

        public Task<Product[]> GetProductsAsync(GetProductsRequest request) { return Task.FromResult(GetProducts(request)); }
        public Task<Product[]> GetProductsByMnpnsAsync(GetProductsByMnpnsRequest request) { return Task.FromResult(GetProductsByMnpns(request)); }
        public Task<Product[]> GetProductsByBarcodeAsync(GetProductsByBarcodeRequest request) { return Task.FromResult(GetProductsByBarcode(request)); }
        public Task<ProductIdentifier[]> SearchForProductsByNameAsync(SearchForProductsByNameRequest request) { return Task.FromResult(SearchForProductsByName(request)); }
        public Task UpdateStockOnHandAsync(UpdateStockOnHandRequest request) { UpdateStockOnHand(request); return Task.FromResult(0); }

        private static Product WithoutFormAttributes(Product p)
        {
            return new Product
            {
                AustralianDrugNumber = p.AustralianDrugNumber, Code = p.Code, DrugSchedule = p.DrugSchedule, FormCode = p.FormCode,
                GenericCode = p.GenericCode, GenericName = p.GenericName, Mnpn = p.Mnpn, Name = p.Name, PrimaryBarcode = p.PrimaryBarcode,
                QuantityPerPackage = p.QuantityPerPackage
            };
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class ScriptServiceStub : IScriptService
    {
        private readonly RalderexData data;
        private readonly List<QueuedRepeat> queued;

        public ScriptServiceStub(RalderexData data, List<QueuedRepeat> queued)
        {
            this.data = data;
            this.queued = queued;
        }

        /// <summary>
        /// Scripts dispensed from FromDateTime up to, not including, ToDateTime.
        /// </summary>
        public ScriptIdentifier[] SearchForScriptsByDispenseDate(SearchForScriptsByDispenseDateRequest request)
        {
            return Identify(data.Scripts.Where(s => s.DispensedDate >= request.FromDateTime && s.DispensedDate < request.ToDateTime));
        }

        /// <summary>
        /// Scripts of the given customers; a missing From or To leaves that end open.
        /// </summary>
        public ScriptIdentifier[] SearchForScriptsByCustomerCodes(SearchForScriptsByCustomerCodesRequest request)
        {
            var codes = request.CustomerCodes ?? new int[0];
            return Identify(data.Scripts.Where(s => codes.Contains(s.CustomerCode)
                && (!request.FromDateTime.HasValue || s.DispensedDate >= request.FromDateTime.Value)
                && (!request.ToDateTime.HasValue || s.DispensedDate < request.ToDateTime.Value)));
        }

        public ScriptIdentifier[] SearchForScriptsSinceTag(SearchForScriptsSinceTagRequest request)
        {
            // This stub does not serve the script tag search. It throws NotSupportedException
            // instead of returning the ScriptIdentifier array the contract declares.
            throw new NotSupportedException();
        }

        public Script[] GetScripts(GetScriptsRequest request)
        {
            return (request.ScriptCodes ?? new int[0])
                .SelectMany(code => data.Scripts.Where(s => s.Code == code)).ToArray();
        }

        /// <summary>
        /// Records the repeat when the script has repeats left and the Mnpn is the one last dispensed.
        /// </summary>
        public void QueueRepeat(QueueRepeatRequest request)
        {
            var script = data.Scripts.FirstOrDefault(s => s.Code == request.ScriptCode);
            if (script == null || script.TimesDispensed >= script.NumberOfRepeats + (script.IsDeferred ? 1 : 0))
            {
                throw new FaultException<ScriptHasNoOutstandingRepeatsFault>(new ScriptHasNoOutstandingRepeatsFault(), "The script has no outstanding repeats.");
            }
            if (script.Mnpn != request.Mnpn)
            {
                throw new FaultException<ProductNotEquivalentOfLastDispensedDrugFault>(new ProductNotEquivalentOfLastDispensedDrugFault(), "The product is not the one last dispensed.");
            }
            lock (queued)
            {
                queued.Add(new QueuedRepeat { Mnpn = request.Mnpn, ScriptCode = request.ScriptCode });
            }
        }

        /// <summary>
        /// CreateExtempScript throws NotSupportedException in this stub instead of returning the
        /// bool the contract declares.
        /// </summary>
        public bool CreateExtempScript(CreateExtempScriptRequest request)
        {
            throw new NotSupportedException();
        }

        public Task<ScriptIdentifier[]> SearchForScriptsByDispenseDateAsync(SearchForScriptsByDispenseDateRequest request) { return Task.FromResult(SearchForScriptsByDispenseDate(request)); }
        public Task<ScriptIdentifier[]> SearchForScriptsByCustomerCodesAsync(SearchForScriptsByCustomerCodesRequest request) { return Task.FromResult(SearchForScriptsByCustomerCodes(request)); }
        public Task<ScriptIdentifier[]> SearchForScriptsSinceTagAsync(SearchForScriptsSinceTagRequest request) { return Task.FromResult(SearchForScriptsSinceTag(request)); }
        public Task<Script[]> GetScriptsAsync(GetScriptsRequest request) { return Task.FromResult(GetScripts(request)); }
        public Task QueueRepeatAsync(QueueRepeatRequest request) { QueueRepeat(request); return Task.FromResult(0); }
        public Task<bool> CreateExtempScriptAsync(CreateExtempScriptRequest request) { return Task.FromResult(CreateExtempScript(request)); }

        private static ScriptIdentifier[] Identify(IEnumerable<Script> scripts)
        {
            return scripts.Select(s => new ScriptIdentifier { Code = s.Code }).ToArray();
        }
    }
}
