using System;

namespace WelteNex.Models
{
    /// <summary>
    /// A prescriber read from the PRESCRIBERS table, which holds first and last names apart.
    /// </summary>
    public class RalderexDoctorNew
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string Address2 { get; set; }
        public string Suburb { get; set; }
        public string Postcode { get; set; }
        public string State { get; set; }
        public string PhoneNumber { get; set; }
        public string FaxNumber { get; set; }
        public string RegistrationNumber { get; set; }
    }
}
