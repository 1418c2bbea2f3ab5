using Castle.ActiveRecord;
using NLog;
using NorviDor.Tools;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Maps a drug code on the Solrenia side to a MyScript drug code. The key is assigned, so
    /// MAPPING_ID must be set before insert.
    /// </summary>
    [ActiveRecord(Table = "MYSCRIPT_DRUG_SWAP_MAPPING")]
    public class MyscriptDrugSwapMapping : ActiveRecordBase
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        [PrimaryKey(PrimaryKeyType.Assigned, "MAPPING_ID")]
        public int ID { get; set; }

        [Property("SOLRENIA_DRUG_CODE")]
        public string SolreniaDrugCode { get; set; }

        [Property("MYSCRIPT_DRUG_CODE")]
        public string MyScriptDrugCode { get; set; }

        public static MyscriptDrugSwapMapping[] FindAll()
        {
            return (MyscriptDrugSwapMapping[])FindAll(typeof(MyscriptDrugSwapMapping));
        }
   
    }
}
