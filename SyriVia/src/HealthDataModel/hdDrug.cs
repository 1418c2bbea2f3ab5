/*
 * Plain container for the drug fields carried by a medication: code, names, strength and form.
 */
namespace HealthDataModel
{
    public class hdDrug
    {
        public string Code { get; set; }
        public string TradeName { get; set; }
        public string AltName { get; set; }
        public string Strength { get; set; }
        public string FormAbbrev { get; set; }
    }
}
