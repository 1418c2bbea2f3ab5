/*
 * Maps the stock adjustment history of a drug ranking location, with one row per change holding
 * its amount, note, entry type and user, plus an optional revert stamp. A revert is marked by
 * DateReverted being set, which IsReverted reads, and TotalBalanceChanged skips those rows when it
 * sums the adjustments. The report class beside it is a plain container, not mapped to any table.
 */
using Castle.ActiveRecord;
using Castle.ActiveRecord.Framework;
using Castle.ActiveRecord.Queries;
using NHibernate.Criterion;
using NLog;
using NorviDor.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord(Table = "STOCK_LEVEL_HISTORY")]
    public class StockLevelHistory : ActiveRecordLinqBase<StockLevelHistory>
    {
        /// <summary>
        /// Native lets the database generate the key, so no KeyKeeper call is needed before insert.
        /// </summary>
        [PrimaryKey(Castle.ActiveRecord.PrimaryKeyType.Native)]
        public int StockHistoryId { get; set; }

        [BelongsTo("DrugRankingId")]
        public DrugRankingLocation DrugRankingLocation { get; set; }

        [Property]
        public double AdjustmentValue { get; set; }

        [Property]
        public DateTime? RecordDate { get; set; }

        [Property]
        public string Note { get; set; }

        [Property]
        public string EntryType { get; set; }

        [Property]
        public int? UserId { get; set; }

        [Property]
        public DateTime? DateReverted { get; set; }

        [Property]
        public int? RevertUserId { get; set; }

        public bool IsReverted { get { return DateReverted.HasValue; } }

        public static IList<StockLevelHistory> GetHistoriesDateRange(int RankingId, DateTime from, DateTime to)
        {
            // Both restrictions apply together, and rows with a null RecordDate do not fall inside
            // the range.
            return (StockLevelHistory[])ActiveRecordBase.FindAll(typeof(StockLevelHistory), Restrictions.Eq("DrugRankingLocation.DrugRankingId", RankingId),
                    Restrictions.Between("RecordDate", from, to));
        }

        public static IList<StockLevelHistory> GetHistories(int rankingId)
        {
            return (StockLevelHistory[])ActiveRecordBase.FindAll(typeof(StockLevelHistory), Restrictions.Eq("DrugRankingLocation.DrugRankingId", rankingId));
        }

        /// <summary>
        /// Sums the rows for the ranking that are not reverted, and returns 0 when there are none.
        /// </summary>
        public static double TotalBalanceChanged(int rankingId)
        {            
            // For rows of +10, -3 and a reverted +5, the result is 7.
            return GetHistories(rankingId).Where(s => !s.IsReverted).Sum(s => s.AdjustmentValue);
        }

        public static StockLevelHistory GetById(int id)
        {
            return Queryable.FirstOrDefault(x => x.StockHistoryId == id);
        }

        public static void RemoveStockHistoryByDrugRanking(int drugRankingId)
        {
            // Removes in one delete every history row whose DrugRankingId equals the given ranking
            // id.
            ActiveRecordBase.DeleteAll(typeof(StockLevelHistory), string.Format(" DrugRankingId = {0}", drugRankingId));
        }
    }

    public class StockLevelHistoryDataReport
    {
        public int Id { get; set; }
        public double ChangedQty { get; set; }
        public DateTime? RecordedDate { get; set; }
        public double Balance { get; set; }
        public string Note { get; set; }
        public bool IsReverted { get; set; }        
    }
}
