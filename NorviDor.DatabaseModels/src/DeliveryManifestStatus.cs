/*
 * Single-letter codes stored in a delivery record's status column; queries compare against these
 * exact strings.
 */
using System.Net.NetworkInformation;

namespace NorviDor.DatabaseModels
{
    public class DeliveryManifestStatus
    {
        public static readonly string Failed = "F";
        public static readonly string Checked = "C";
        public static readonly string Passed = "P";
        public static readonly string Actived = "A";
    }
}
