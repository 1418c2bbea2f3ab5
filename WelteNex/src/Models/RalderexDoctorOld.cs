using System;

namespace WelteNex.Models
{
    /// <summary>
    /// A prescriber that comes with one full Name (RXPERS type "2", or the new prescriber service).
    /// </summary>
    public class RalderexDoctorOld
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Address2 { get; set; }
        public string Suburb { get; set; }
        public string Postcode { get; set; }
        public string State { get; set; }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public string RegistrationNumber { get; set; }
        public string PrescriberNumber { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Taken from Name: "SMITH, JOHN" gives LastName "SMITH" and FirstName "JOHN"; a Name
        /// without a comma is all LastName.
        /// </summary>
        public string LastName
        {
            get
            {
                var name = Name ?? "";
                var comma = name.IndexOf(',');
                return (comma < 0 ? name : name.Substring(0, comma)).Trim();
            }
        }

        public string FirstName
        {
            get
            {
                var name = Name ?? "";
                var comma = name.IndexOf(',');
                return comma < 0 ? "" : name.Substring(comma + 1).Trim();
            }
        }
    }
}
