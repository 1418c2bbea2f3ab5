/*
 * Holds one facility record with its main and alternate addresses, contact numbers and provider
 * identifiers, all as plain settable properties. ModifiedDateTime is a string here, not a DateTime
 * as in SolreniaNXTDispenseScript, so any parsing is left to the code that reads it.
 */
namespace dispenseSolreniaNXTService.Models
{
    public class SolreniaNXTFacility
    {
        public string StoreNumber { get; set; }
        public long Id { get; set; }
        public string ModifiedDateTime { get; set; }
        public string Name { get; set; }
        public string FacilityType { get; set; }
        public string RACFId { get; set; }
        public string FastCode { get; set; }
        public string StreetAddress { get; set; }
        public string Suburb { get; set; }
        public string State { get; set; }
        public string Postcode { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Fax { get; set; }
        public string AltStreetAddress { get; set; }
        public string AltSuburb { get; set; }
        public string AltState { get; set; }
        public string AltPostCode { get; set; }
        public string HospitalProviderNumber { get; set; }
    }
}
