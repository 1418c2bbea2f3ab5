/*
 * Single-letter codes written to and compared against Prescription.State: new is N, updated U,
 * ceased Z.
 */
namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Prescription.State (PSTATE) codes.
    /// </summary>
    public static class PrescriptionState
    {
        public const string New = "N";
        public const string Update = "U";
        public const string Ceased = "Z";
    }
}
