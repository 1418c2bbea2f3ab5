/*
 * Maps a status name to a one-letter code, accepting two spellings each for owing and deferred.
 */
namespace Common.Helper
{
    public static class ConvertStatusTracking
    {
        /// <summary>
        /// Matching is exact and case-sensitive; unknown or null input returns an empty string.
        /// </summary>
        public static string GetStatus(string value)
        {
            string result = string.Empty;
            if (value == "Active")
                result = "A";
            if (value == "Cancelled")
                result = "X";
            if (value == "ScriptOwing" || value == "Owing")
                result = "O";
            if (value == "Deferred" || value == "ScriptDeferred")
                result = "D";
            if (value == "OnHold")
                result = "H";
            return result;
        }
    }
}
