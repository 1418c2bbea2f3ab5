/*
 * Holds one prescriber record: name, contact and address details, type and status.
 * PrescriberNumber is an int here, whereas SolreniaNXTDispenseScript keeps its PrescriberNumber as
 * a string, so a value taken from one must be converted before it is compared with the other.
 */
namespace dispenseSolreniaNXTService.Models
{
    public class SolreniaNXTPrescriber
    {
        public string StoreNumber { get; set; }
        public long Id { get; set; }
        public string ModifiedDateTime { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public int PrescriberNumber { get; set; }
        public string StreetAddress { get; set; }
        public string Suburb { get; set; }
        public string State { get; set; }
        public string Postcode { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Fax { get; set; }
        public string FastCode { get; set; }
        public string PrescriberType { get; set; }
        public string Status { get; set; }
    }
}
