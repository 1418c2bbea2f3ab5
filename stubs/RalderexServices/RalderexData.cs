// Stand-in for the new Ralderex WCF services: the records they serve, loaded from a JSON file.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using NewWelteNex.CustomerService;
using NewWelteNex.PrescriberService;
using NewWelteNex.ProductService;
using NewWelteNex.ScriptService;

namespace Stubs.RalderexServices
{
    /// <summary>
    /// The dispensing system's records: customers, facilities (code and type), prescribers,
    /// products and scripts, in the shapes of the service contracts.
    /// </summary>
    public class RalderexData
    {
        public List<Customer> Customers { get; set; } = new List<Customer>();
        public List<FacilityRecord> Facilities { get; set; } = new List<FacilityRecord>();
        public List<Prescriber> Prescribers { get; set; } = new List<Prescriber>();
        public List<Product> Products { get; set; } = new List<Product>();
        public List<Script> Scripts { get; set; } = new List<Script>();

        public static RalderexData Load(string path)
        {
            return JsonConvert.DeserializeObject<RalderexData>(File.ReadAllText(path));
        }
    }

    public class FacilityRecord
    {
        public int Code { get; set; }
        public NewWelteNex.FacilityService.FacilityType Type { get; set; }
    }

    /// <summary>
    /// One QueueRepeat call the script service accepted.
    /// </summary>
    public class QueuedRepeat
    {
        public int Mnpn { get; set; }
        public int ScriptCode { get; set; }
    }
}
