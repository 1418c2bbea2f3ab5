using System;

namespace AquariusService.Models
{
    /// <summary>
    /// One script of the Aquarius web service. Id is the native Aquarius script number.
    /// </summary>
    public class ScriptInfo
    {
        public string Id { get; set; }
        public string PatientId { get; set; }
        public string DrugId { get; set; }
        public string DrugName { get; set; }
        public string Instructions { get; set; }
        public DateTime DispensedDate { get; set; }
        public bool Deleted { get; set; }
        public bool Owing { get; set; }
        public bool NonSupply { get; set; }
        public double Quantity { get; set; }
        public int Repeats { get; set; }
        public int Supplied { get; set; }

        /// <summary>
        /// The script number used outside Aquarius: the branch id followed by the native number,
        /// e.g. branch 7 and Id 1001 give 71001.
        /// </summary>
        public long GetScriptNumber()
        {
            return long.Parse(AquariusHelper.BranchId + Id);
        }

        /// <summary>
        /// Back from a branch-prefixed script number to the native number. A number that does not
        /// start with the branch id, or holds nothing after it, cannot be mapped and gives "".
        /// </summary>
        public static string ConvertToScriptNumber(long scriptNumber)
        {
            string branch = AquariusHelper.BranchId ?? string.Empty;
            string number = scriptNumber.ToString();
            if (number.Length <= branch.Length || !number.StartsWith(branch))
                return string.Empty;
            return number.Substring(branch.Length);
        }
    }
}
