/*
 * Saves four facilities whose cycles and start dates are offsets from today, then checks the
 * finders and the schedule properties against them. The class clears no tables, so list results
 * are narrowed by code or by the fixed pharmacy GUID before they are compared.
 */
using System;
using System.Linq;
using Castle.ActiveRecord;
using NorviDor.DatabaseModels;
using NorviDor.Tools;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Facilities found and saved, their pack format and their packing schedule.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class FacilityTests
    {
        /// <summary>
        /// Only oaks and elms carry this GUID, so FindFacilityByPharmacy must return exactly those
        /// two.
        /// </summary>
        private static readonly Guid Pharmacy = new Guid("22222222-2222-3333-4444-555555555555");

        [Fact]
        public void FacilitiesAreSavedFoundAndScheduled()
        {
            DateTime today = DateTime.Today;
            var oaks = new Facility { Code = "SCH-OAK", Name = "Oaks", PharmacyGuid = Pharmacy, Frequency = "APAF", UseMyPakBlisterFormat = true, MyPakBlisterFormat = "MPKP",
                PackingCycle = "W", BlisterPackingCycle = "W", BlisterPackingStartDate = today.AddDays(-10) };
            oaks.SetPackTypeBlister();
            var elms = new Facility { Code = "SCH-ELM", Name = "Elms", PharmacyGuid = Pharmacy, DispenseCode = "SCH-E1", Frequency = "SPAK",
                PackingCycle = "F", PackingStartDate = today.AddDays(-13), LeadTime = 1 };
            elms.SetPackTypeSachet();
            var pines = new Facility { Code = "SCH-PIN", Name = "Pines", Frequency = "RWU", BlisterPackingStartDate = today.AddDays(-1),
                PackingCycle = "W", PackingStartDate = today.AddDays(-14) };
            var willows = new Facility { Name = "Willows", PackingStartDate = today.AddDays(-3) };
            int oaksId = oaks.SmartSave();
            elms.SmartSave();
            pines.SmartSave();
            willows.SmartSave();

            Assert.Equal("Elms", Assert.Single(Facility.FindByDispenseCode("SCH-E1")).Name);
            Assert.Equal(oaksId, Assert.Single(Facility.FindByCode("SCH-OAK")).Id);
            Assert.Equal(new[] { "SCH-ELM", "SCH-OAK" }, Facility.FindFacilityByPharmacy(Pharmacy).Select(f => f.Code).OrderBy(c => c));
            // Intersect drops dispense codes of rows saved elsewhere. Oaks and pines have no
            // DispenseCode set, yet they appear under their Code, so the data list falls back to
            // the code; willows, with neither, gives the empty string.
            Assert.Equal(new[] { "SCH-E1", "SCH-OAK", "SCH-PIN" }, Facility.FindAllFacilityData().Select(f => f.DispenseCode).Intersect(new[] { "SCH-E1", "SCH-OAK", "SCH-PIN" }).OrderBy(c => c));
            Assert.Equal("", Facility.FindAllFacilityData().Single(f => f.ID == willows.Id).DispenseCode);
            using (new SessionScope())
                Assert.Equal(Consts.TAG_MYPAK_PERF_FORTNIGHTLY, Facility.GetFacilityDataList().Single(f => f.Code == "SCH-OAK").Freq);
            Assert.Equal("APAF", Facility.FindById(oaksId).Frequency);

            Facility loaded = Facility.FindById(oaksId);
            Assert.True(loaded.IsBlister && loaded.IsFortnightly && loaded.IsAlpaca);
            // Start 10 days ago, a fortnight on, is 4 days ahead, and the range from there runs
            // today+4 through today+10.
            Assert.Equal(today.AddDays(4), loaded.NextPackCycle);
            PackingDateRange range = loaded.CalculateDateRange(today, loaded.DaysInCycle);
            Assert.Equal(new[] { today.AddDays(4), today.AddDays(10) }, new[] { range.FromDate, range.ToDate });
            Assert.False(loaded.IsPackingDueTodayOrTomorrow);

            Facility sachet = Facility.FindByCode("SCH-ELM")[0];
            // Start 13 days ago plus 14 is tomorrow, so packing is due, and the range runs to
            // today+14; oaks, 4 days ahead, is not due.
            Assert.Equal(today.AddDays(1), sachet.NextPackCycle);
            Assert.Equal(today.AddDays(14), sachet.CalculateDateRange(today, sachet.DaysInCycle).ToDate);
            Assert.True(sachet.IsPackingDueTodayOrTomorrow);

            Facility any = Facility.FindByCode("SCH-PIN")[0];
            Assert.True(any.IsAnyPackType && any.IsUnitDose);
            Assert.Null(any.BlisterNextPackCycle);
            // The start 14 days back puts the next cycle on today itself, so today counts as a
            // next date; no blister cycle is set, so the blister date is null even though a start
            // date exists.
            Assert.Equal(today, any.NextPackCycle);

            // Start 3 days ago plus the 7 days passed in gives a range starting 4 days ahead.
            Assert.Equal(today.AddDays(4), willows.CalculateDateRange(today, 7, true).FromDate);
            // An unrecognised cycle letter yields null for both the sachet and the blister next
            // dates.
            var unknownCycle = new Facility { PackingCycle = "X", PackingStartDate = today.AddDays(-3), BlisterPackingCycle = "X", BlisterPackingStartDate = today.AddDays(-3) };
            Assert.Null(unknownCycle.SachetNextPackCycle);
            Assert.Null(unknownCycle.BlisterNextPackCycle);
        }
    }
}
