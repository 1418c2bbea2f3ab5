/*
 * Exposes fixed foil type codes as static read-only string properties that hold no state.
 */
namespace NorviDor.DatabaseModels
{
    public static class FoilTypes
    {
        // Smart foil
        public static string Smart { get { return "S"; } }

        // Normal foil
        public static string Normal { get { return string.Empty; } }

        // Newly imported 
        public static string NewlyImported { get { return "I"; } }
    }
}
