/*
 * Holds one drug's details as filled in by RalderexDrugManager, and ToString formats all of them.
 */
using System;

namespace WelteNex.Models {
    public class RalderexDrug
    {
        /// <summary>
        /// Every string property starts empty except Supplier, which stays null, and PackSize
        /// starts at 0. GetDrugDataRow depends on this default, because Strength is never set
        /// elsewhere.
        /// </summary>
        public RalderexDrug()
        {
            Code = string.Empty;
            DrugName = string.Empty;
            AUSTR = string.Empty;
            Schedule = string.Empty;
            Barcode = string.Empty;
            GenericCode = string.Empty;
            AltName = string.Empty;
            Form = string.Empty;
            Strength = string.Empty;
        }
        public string Code { get; set; }
        public string DrugName { get; set; }
        public string AUSTR { get; set; }
        public string Schedule { get; set; }
        public string Barcode { get; set; }
        public string GenericCode { get; set; }
        public string AltName { get; set; }
        public string Form { get; set; }
        public int PackSize { get; set; }
        public string Strength { get; set; }
        public string Supplier { get; set; }

        /// <summary>
        /// Prints all eleven properties; a null Supplier appears as an empty value.
        /// </summary>
        public override string ToString()
        {
            return
                String.Format(
                    "Code: {0}, DrugName: {1}, AUSTR: {2}, Schedule: {3}, Barcode: {4}, GenericCode: {5}, AltName: {6}, " +
                    "Form: {7}, PackSize: {8}, Strength: {9}, Supplier: {10}",
                    Code, DrugName, AUSTR, Schedule, Barcode, GenericCode,
                    AltName, Form, PackSize, Strength, Supplier);
        }
    }
}
