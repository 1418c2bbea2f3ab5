/*
 * Single-letter codes for a delivery record's type column, passed to FindByType.
 */
using System.Net.NetworkInformation;

namespace NorviDor.DatabaseModels
{
    public class DeliveryManifestType
    {
        public static readonly string Pickup = "P";
        public static readonly string Delivery = "D";
    }
}
