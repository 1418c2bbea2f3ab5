using System.Collections.Generic;

namespace AquariusService.Models
{
    /// <summary>
    /// One drug of the Aquarius web service.
    /// </summary>
    public class DrugInfo
    {
        public string Scode { get; set; }
        public string GenericDescription { get; set; }
        public string Strength { get; set; }
        public string PackSize { get; set; }
        public string Form { get; set; }
        public string Schedule { get; set; }
        public List<string> Barcodes { get; set; } = new List<string>();

        /// <summary>
        /// The barcodes joined with ',', the separator the drug import splits BARCODE on.
        /// </summary>
        public string GetBarcodeList()
        {
            return string.Join(",", Barcodes);
        }
    }
}
