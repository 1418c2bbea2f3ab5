/*
 * Declares an empty type with only a parameterless constructor and no other members.
 */
using NLog;
using System.Data.OleDb;

namespace LotsService.Manager
{
    public class LotsDrugManager
    {
        public LotsDrugManager()
        {

        }
    }
}
