/*
 * Flattens a Facility into a list row: the copying constructor takes the fields a list shows,
 * while the empty constructor leaves every property at its default for code that fills it by hand.
 */
using System;

namespace NorviDor.DatabaseModels.Dto
{
    /// <summary>
    /// One facility in a list; Freq holds the display name of the pack format.
    /// </summary>
    public class FacilityData
    {
        public FacilityData()
        {
        }

        /// <summary>
        /// fac is dereferenced at once, so a null facility throws NullReferenceException.
        /// </summary>
        public FacilityData(Facility fac)
        {
            ID = fac.Id;
            Code = fac.Code;
            Name = fac.Name;
            // Only Address, Suburb and PackType get an empty-string fallback; Code, Name, Freq and
            // DispenseCode can stay null.
            Address = fac.Address ?? string.Empty;
            Suburb = fac.Suburb ?? string.Empty;
            Freq = fac.zFreq;
            PharmacyGuid = fac.PharmacyGuid;
            DispenseCode = fac.DispenseCode;
            AutoImportPatientsScripts = fac.AutoImportPatientsScripts;
            PackType = fac.PackType ?? string.Empty;
        }

        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Suburb { get; set; }
        public string Freq { get; set; }
        public Guid PharmacyGuid { get; set; }
        public string DispenseCode { get; set; }
        public bool AutoImportPatientsScripts { get; set; }
        public string PackType { get; set; }
    }
}
