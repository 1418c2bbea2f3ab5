/*
 * Persists one drug's slot in a packing bay with its stock quantity, and records each stock change
 * as a StockLevelHistory row. Most of the static finders leave out archived rows.
 * CreateStockHistory and RevertStockHistory each write a history change and then call
 * UpdateQuantity inside one transaction. As a result, the saved Quantity and the history commit or
 * roll back together.
 */
using Castle.ActiveRecord;
using Castle.ActiveRecord.Framework;
using Newtonsoft.Json;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord(Table = "DRUG_RANKING_LOCATION")]
    public class DrugRankingLocation : ActiveRecordLinqBase<DrugRankingLocation>
    {
        /// <summary>
        /// Starts as an empty list, so a new, unsaved location has a non-null collection before
        /// anything is loaded.
        /// </summary>
        [JsonIgnore]
        private IList<StockLevelHistory> _stockLevelHistories = new List<StockLevelHistory>();

        [PrimaryKey(PrimaryKeyType.Native)]
        public int DrugRankingId { get; set; }

        [Property]
        public int PackingBayId { get; set; }

        /// <summary>
        /// DrugId is the properties in the Item class
        /// </summary>
        [Property]
        public int DrugId { get; set; }

        [StringLength(255)]
        [Property]
        public string DrugCode { get; set; }

        [Property]
        public int NumberOfPatients { get; set; }

        [Property]
        public string Location { get; set; }

        [Property]
        public double Quantity { get; private set; } // Owned by StockLevelHistory

        [Property]
        public DateTime? LastUpdate { get; set; } // Owned by StockLevelHistory

        [Property]
        public bool IsArchive { get; set; }

        /// <summary>
        /// Inverse means the StockLevelHistory side holds the link, so a history attaches only when
        /// its DrugRankingLocation is set, as CreateStockHistory does; adding to this list alone
        /// saves nothing. Lazy loading needs an open session when the list is first read.
        /// </summary>
        [HasMany(typeof(StockLevelHistory), Inverse = true, Lazy = true)]
        [JsonIgnore]
        public virtual IList<StockLevelHistory> StockLevelHistories
        {
            get { return _stockLevelHistories; }
            set { _stockLevelHistories = value; }
        }

        /// <summary>
        /// Deletes every row for the bay, archived ones included, through a raw where clause on the
        /// PackingBayId column.
        /// </summary>
        public static void RemoveRankingLocation(int PackBayId)
        {
            string where = string.Format("PackingBayId = {0}", PackBayId);
            DeleteAll(typeof(DrugRankingLocation), where);
        }

        public static DrugRankingLocation[] GetRankingLocationByPackBayId(int PackBayId)
        {
            return (DrugRankingLocation[])DrugRankingLocation.FindAll(typeof(DrugRankingLocation), Restrictions.Eq("PackingBayId", PackBayId), Restrictions.Eq("IsArchive", false));
        }

        public static DrugRankingLocation[] GetRankingLocationByPackBayIdIncludeArchived(int PackBayId)
        {
            return (DrugRankingLocation[])DrugRankingLocation.FindAll(typeof(DrugRankingLocation), Restrictions.Eq("PackingBayId", PackBayId) );
        }


        /// <summary>
        /// Gives the first non-archived match for the bay and code, or null when none match.
        /// </summary>
        public static DrugRankingLocation GetRankingLocationByDrugCode(int PackBayId, string drugCode)
        {
            return (DrugRankingLocation)FindFirst(typeof(DrugRankingLocation), Restrictions.Eq("PackingBayId", PackBayId), Restrictions.Eq("DrugCode", drugCode), Restrictions.Eq("IsArchive", false));
        }

        /// <summary>
        /// With includedArchive true the IsArchive filter is left out, so an archived row at that
        /// location can be returned.
        /// </summary>
        public static DrugRankingLocation GetRankingLocationByLocation(int PackBayId, string location, bool includedArchive = false)
        {
            if (includedArchive)
                return (DrugRankingLocation)FindFirst(typeof(DrugRankingLocation), Restrictions.Eq("PackingBayId", PackBayId), Restrictions.Eq("Location", location));
            else
                return (DrugRankingLocation)FindFirst(typeof(DrugRankingLocation), Restrictions.Eq("PackingBayId", PackBayId), Restrictions.Eq("Location", location), Restrictions.Eq("IsArchive", false));
        }
        /// <summary>
        /// Archived locations come back as null just like missing ones. A missing row gives a
        /// null result from FindByPrimaryKey, which is returned as is.
        /// </summary>
        public static DrugRankingLocation GetById(int Id)
        {
            var res = (DrugRankingLocation)FindByPrimaryKey(typeof(DrugRankingLocation), Id, false);

            if (res == null || res.IsArchive) return null;

            return res;
        }
        /// <summary>
        /// Clamps a negative balance to 0 and adds qty: a balance of -4 with qty 10 gives 10, and a
        /// balance of 12 with qty -5 gives 7. With changedDrug true the new quantity is 0 whatever
        /// the balance, while the history still records qty.
        /// </summary>
        public StockLevelHistory CreateStockHistory(double qty, string note, string entryType, int userId, bool changedDrug = false)
        {
            // Read before the new history row is saved, so qty is added separately below.
            double qtyBalance = StockLevelHistory.TotalBalanceChanged(this.DrugRankingId);
            if (qtyBalance < 0)
                qtyBalance = 0;

            double newQty = qtyBalance + qty;
            if (changedDrug)
                newQty = 0;

            // The history insert and the quantity save share this scope: any exception votes
            // rollback and is rethrown, so neither change is kept.
            using (TransactionScope scope = new TransactionScope())
            {
                try
                {
                    StockLevelHistory history = new StockLevelHistory
                    {
                        DrugRankingLocation = this,
                        AdjustmentValue = qty,
                        Note = note,
                        EntryType = entryType,
                        RecordDate = DateTime.Now,
                        UserId = userId
                    };

                    history.Save();

                    UpdateQuantity(newQty);

                    scope.VoteCommit();

                    return history;
                }
                catch (Exception)
                {
                    scope.VoteRollBack();
                    throw;
                }
            }
        }

        /// <summary>
        /// Marks a history row as reverted instead of deleting it, and takes its AdjustmentValue
        /// back off the current balance. A missing id or an already reverted row throws, which
        /// rolls back the scope and reaches the caller.
        /// </summary>
        public StockLevelHistory RevertStockHistory(int historyId, int revertUserId)
        {
            using (TransactionScope scope = new TransactionScope())
            {
                using (var session = new SessionScope())
                {
                    try
                    {
                        // Reloads this location so the lazily loaded history list reflects the
                        // database within the session scope opened above.
                        this.Refresh();

                        StockLevelHistory origStockHistory = StockLevelHistories.ToList().FirstOrDefault(x => x.StockHistoryId == historyId);
                        if (origStockHistory == null)
                            throw new Exception("Can't find stock history with Id: " + historyId);
                        // A DateReverted set by an earlier call is what stops a second revert of
                        // the same row.
                        if (origStockHistory.DateReverted != null)
                            throw new Exception("Stock history with Id: " + historyId + " has already been reverted");

                        double qtyBalance = StockLevelHistory.TotalBalanceChanged(this.DrugRankingId);

                        // For example, a balance of 20 when reverting an adjustment of +5 gives
                        // 15, and reverting a removal of -3 gives 23.
                        double newQty = qtyBalance - origStockHistory.AdjustmentValue;

                        origStockHistory.DrugRankingLocation = this;
                        origStockHistory.RevertUserId = revertUserId;
                        origStockHistory.DateReverted = DateTime.Now;
                        origStockHistory.Update();

                        UpdateQuantity(newQty);

                        scope.VoteCommit();

                        return origStockHistory;
                    }
                    catch (Exception)
                    {
                        scope.VoteRollBack();
                        throw;
                    }
                }
            }
        }


        /// <summary>
        /// Sets the quantity and its timestamp and saves the whole record; this is the only method
        /// here that writes Quantity to the database.
        /// </summary>
        private double UpdateQuantity(double adjQty)
        {
            Quantity = adjQty;
            LastUpdate = DateTime.Now;

            Save();

            return Quantity;
        }
        /// <summary>
        /// Changes the value in memory only; it reaches the database when this record is next
        /// saved.
        /// </summary>
        public void ChangeQuantity(double qty)
        {
            Quantity = qty;
        }
    }
}
