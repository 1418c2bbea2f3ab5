/*
 * Plain data holder for one drug row in a list; it has no logic, so whatever fills it decides each
 * value, and anything left unset stays null, 0 or false.
 */
namespace NorviDor.DatabaseModels.Dto
{
    /// <summary>
    /// One drug in a search or picking list.
    /// </summary>
    public class DrugData
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Genname { get; set; }
        public string Supplier { get; set; }
        public string Strength { get; set; }
        public string Formulation { get; set; }
        public string GenericCode { get; set; }
        public string Austr { get; set; }
        public string DrugPhotoName { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// PackSize and ShelfLife are non-nullable ints, so a missing value cannot be told apart
        /// from a real 0.
        /// </summary>
        public int PackSize { get; set; }
        public int ShelfLife { get; set; }
        public bool IsPharmacistToInsert { get; set; }
        public bool AuthorisedMedicine { get; set; }
        public bool AuthorisedByAlpaca { get; set; }
        public bool RarelyDispensedVariant { get; set; }
    }
}
