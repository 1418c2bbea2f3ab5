/*
 * Checks packing bays against their facilities and user assignments, and the stock held at drug
 * locations through adjustment history. Both the constructor and Dispose empty the stock history,
 * location and assignment tables, so each fact starts and ends without those rows; facilities and
 * users saved here are left in place.
 */
using System;
using System.Linq;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Packing bays with their facilities and users, and the stock kept at a bay's drug locations.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class PackingBayTests : IDisposable
    {
        private readonly ModelsDatabase db;

        public PackingBayTests(ModelsDatabase db)
        {
            this.db = db;
            // Clearing on entry as well means rows left by an interrupted earlier run cannot break
            // the single-location and single-assignment counts.
            db.Clear(typeof(StockLevelHistory), typeof(DrugRankingLocation), typeof(PBFacilityUserAssignment));
        }

        /// <summary>
        /// The rows refer to patients, facilities and users that other tests empty.
        /// </summary>
        public void Dispose()
        {
            db.Clear(typeof(StockLevelHistory), typeof(DrugRankingLocation), typeof(PBFacilityUserAssignment));
        }

        private static int NewUser(string name)
        {
            // ID is zeroed, and SmartSave's return value is taken as the user's id.
            return new User { ID = 0, FirstName = name, LastName = "Packer", UserName = name.ToLower() }.SmartSave();
        }

        [Fact]
        public void BaysGrantTheUsersAssignedToTheirFacilities()
        {
            var bay = new PackingBay { BayName = "Bay 1" };
            // Flushed first so that PackingBayId is assigned before the facility and the
            // assignments use it.
            bay.CreateAndFlush();
            var oaks = new Facility { Code = "BAY-OAK", Name = "Oaks", PackingBay = bay };
            oaks.SmartSave();
            new Facility { Code = "BAY-ELM", Name = "Elms" }.SmartSave();
            int ann = NewUser("Ann"), bob = NewUser("Bob"), cat = NewUser("Cat");
            new PBFacilityUserAssignment { PackingBayId = bay.PackingBayId, FacilityId = oaks.Id, UserId = ann }.CreateAndFlush();
            new PBFacilityUserAssignment { PackingBayId = bay.PackingBayId, FacilityId = oaks.Id, UserId = bob }.CreateAndFlush();

            Assert.Equal("BAY-OAK", Assert.Single(Facility.FindFacilitiesByPackingId(bay.PackingBayId)).Code);
            Assert.Contains(Facility.FindAvailablePackingFac(), f => f.Code == "BAY-ELM");
            // Only the facility without a bay is listed as available.
            Assert.DoesNotContain(Facility.FindAvailablePackingFac(), f => f.Code == "BAY-OAK");
            // A null filter leaves that field unconstrained, so the next query finds bob's one
            // assignment across all bays.
            Assert.Equal(new[] { ann, bob }, PBFacilityUserAssignment.Query(bay.PackingBayId, oaks.Id, null).Select(a => a.UserId).OrderBy(i => i));
            Assert.Single(PBFacilityUserAssignment.Query(null, null, bob));
            PackingBay loaded = PackingBay.GetById(bay.PackingBayId);
            Assert.True(loaded.CheckPermission(bob));
            // Permission follows the assignment rows, and cat has none.
            Assert.False(loaded.CheckPermission(cat));
        }

        [Fact]
        public void StockFollowsAdjustmentsAndReverts()
        {
            int user = NewUser("Dan");
            var shelf = new DrugRankingLocation { PackingBayId = 7, DrugCode = "S1", Location = "A1" };
            shelf.CreateAndFlush();
            // No PackingBay is created for 7; the locations only carry the number. The archived
            // one is hidden from the default lookups below.
            new DrugRankingLocation { PackingBayId = 7, DrugCode = "S2", Location = "A2", IsArchive = true }.CreateAndFlush();

            shelf.CreateStockHistory(10, "delivery", "IN", user);
            StockLevelHistory wrong = shelf.CreateStockHistory(5, "miscount", "IN", user);
            shelf.RevertStockHistory(wrong.StockHistoryId, user);
            // Trace: +10, then +5 reverted, leaves 10.
            Assert.Equal(10, DrugRankingLocation.GetById(shelf.DrugRankingId).Quantity);
            shelf.CreateStockHistory(2, "delivery", "IN", user);
            Assert.ThrowsAny<Exception>(() => shelf.RevertStockHistory(wrong.StockHistoryId + 100, user));
            // Reverting an unknown id or an entry that is already reverted throws.
            Assert.ThrowsAny<Exception>(() => shelf.RevertStockHistory(wrong.StockHistoryId, user));
            StockLevelHistory breakage = shelf.CreateStockHistory(-3, "breakage", "OUT", user);
            shelf.RevertStockHistory(breakage.StockHistoryId, user);
            // Reverting the -3 restores the stock but keeps the row's own AdjustmentValue, so the
            // total stays at 10 + 2 = 12.
            Assert.Equal(-3, StockLevelHistory.GetById(breakage.StockHistoryId).AdjustmentValue);

            DrugRankingLocation found = DrugRankingLocation.GetRankingLocationByDrugCode(7, "S1");
            Assert.Equal(12, found.Quantity);
            Assert.True(StockLevelHistory.GetById(wrong.StockHistoryId).IsReverted);
            Assert.Null(DrugRankingLocation.GetRankingLocationByLocation(7, "A2"));
            Assert.Null(DrugRankingLocation.GetById(shelf.DrugRankingId + 100));
            // Passing true includes archived locations, which GetRankingLocationByLocation
            // otherwise skips.
            Assert.Equal("S2", DrugRankingLocation.GetRankingLocationByLocation(7, "A2", true).DrugCode);
            Assert.Single(DrugRankingLocation.GetRankingLocationByPackBayId(7));
            Assert.Equal(2, DrugRankingLocation.GetRankingLocationByPackBayIdIncludeArchived(7).Length);
        }
    }
}
