/*
 * Checks VPB balances and the VPB history rows that record each change to them. The first test
 * drives balances through script events (added, changed), whole-row upserts and sachet updates.
 * The second test records an opening adjustment, packing subtractions and an addition for one
 * patient and drug, then queries them by date, script, prescription and slot. It also checks the
 * running balance report and the copy constructor. The constructor clears balances, history and
 * script tracking before each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Models;
using NorviDor.DatabaseModels;
using NorviDor.Tools;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// VPB balances, VPB history and the packing history.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class VpbTests
    {
        public VpbTests(ModelsDatabase db)
        {
            db.Clear(typeof(VPB_Balance), typeof(VPB_History), typeof(ScriptTracking));
        }

        [Fact]
        public void ScriptEventsAndWeeklyUsageUpdateTheBalances()
        {
            var pat = new Patient { Firstname = "Ann", Lastname = "Lee", SolreniaPatientId = 7001 };
            pat.SmartSave();
            // The drug row is saved first so the new balance can pick up its generic name,
            // amlodipine.
            new Drug { Code = "VPB-AML5", Name = "Norvasc", Genname = "amlodipine" }.SmartSave();
            var st = new ScriptTracking { PatientID = pat.Id, ScriptNumber = 2001, DrugCode = "VPB-AML5", Quantity = 30, DateDispensed = new DateTime(2024, 3, 4) };
            st.SmartSave();

            // UpdatePillBalance returns the quantity it applied. ADDED puts on the full 30, and
            // CHANGED with NewQuantity 40 puts on only the difference of 10, so the balance ends
            // at 40. A drug code with no drug row returns 0.
            Assert.Equal(30, VPB_Balance.UpdatePillBalance(st, CurrentScriptStatus.ADDED, 0, 1));
            st.NewQuantity = 40;
            Assert.Equal(10, VPB_Balance.UpdatePillBalance(st, CurrentScriptStatus.CHANGED, 0, 1));
            Assert.Equal(0, VPB_Balance.UpdatePillBalance(new ScriptTracking { PatientID = pat.Id, DrugCode = "VPB-NONE" }, CurrentScriptStatus.ADDED, 0, 1));

            VPB_Balance aml = Assert.Single(VPB_Balance.FindByPatientNumberDrugCode(pat.Id, "VPB-AML5"));
            Assert.Equal(40, aml.Balance);
            Assert.Equal("amlodipine", aml.GenericName);
            // One history row is written per event; the 10 row comes back first, so the list is
            // reversed to read 30 then 10.
            Assert.Equal(new[] { 30.0, 10.0 }, VPB_History.FindByPatientNumberDrugCode(pat.Id, "VPB-AML5").Select(h => h.Qty).Reverse());

            VPB_Balance.UpdateVPBBalanceToDB(new VPB_Balance { PatientNumber = pat.Id, DrugCode = "VPB-PAN", DrugName = "Panadol", Balance = 10, WeeklyQty = 14 });
            // A second call for the same patient and drug updates the one row instead of adding
            // another: WeeklyQty becomes 7 and NewScriptNeeded stays 0.
            VPB_Balance.UpdateVPBBalanceToDB(new VPB_Balance { PatientNumber = pat.Id, DrugCode = "VPB-PAN", DrugName = "Panadol", WeeklyQty = 7 });
            VPB_Balance pan = Assert.Single(VPB_Balance.FindByPatientNumberDrugCode(pat.Id, "VPB-PAN", false));
            Assert.Equal(7, pan.WeeklyQty);
            Assert.Equal(0, pan.NewScriptNeeded);

            // After the call with -14 and SACHET, WeeklyQty reads 14 (not 7 - 14), ImportSource is
            // SACHET and NewScriptNeeded turns to 1.
            VPB_Balance.UpdateVPBSachetById(pan.Id, -14, "SACHET", pan.Balance);
            VPB_Balance sachet = VPB_Balance.FindVPB_BalanceById(pan.Id);
            Assert.Equal(14, sachet.WeeklyQty);
            Assert.Equal("SACHET", sachet.ImportSource);
            Assert.Equal(1, VPB_Balance.FindById(pan.Id).NewScriptNeeded);
            // Codes with no balance row, such as VPB-X, simply drop out of the result.
            Assert.Equal(new[] { "VPB-AML5", "VPB-PAN" }, VPB_Balance.ListVPB_BalanceByCodeAndPATNum(new List<string> { "VPB-AML5", "VPB-PAN", "VPB-X" }, new List<int> { pat.Id }).Select(b => b.DrugCode).OrderBy(c => c));
            // A missing id gives back an object whose Id is 0 rather than null.
            Assert.Equal(0, VPB_Balance.FindVPB_BalanceById(pan.Id + 1000).Id);
        }

        [Fact]
        public void PackingRowsAreRecordedAndReportedPerPatientAndDrug()
        {
            Foil foil = PrescriptionTests.NewFoil("Hart");
            Patient pat = foil.Patient;
            var p = new Prescription { Foil = foil, DrugCode = "VPB-ASP", DrugName = "Cartia", AltName = "aspirin", PackType = "R" };
            p.SmartSave();
            var monday = new DateTime(2024, 3, 4);
            var bal = new VPB_Balance { PatientNumber = pat.Id, DrugCode = "VPB-ASP", DrugName = "Cartia", GenericName = "aspirin" };

            // A 28-unit adjustment a week before Monday serves as the opening stock for the report
            // below.
            VPB_History.AddTransaction(Consts.VPB_ADJUST, monday.AddDays(-7), pat, bal, "", 28, "Import from Excel", 1);
            // This subtraction stores a quantity of -1, and its PackEndDateOnWeek is seven days
            // after the Monday pack start.
            VPB_History packed = VPB_History.Subtract(pat, p, monday, "08:00", 0, 1, "B7", 1, "SACHET", false, monday, 1, false);
            VPB_History.Subtract(pat, p, monday.AddDays(1), "08:00", 0, 1, "B7", 1, "SACHET", false, monday, 1, false);
            VPB_History added = VPB_History.Addition(pat, p, monday.AddDays(2), "20:00", 3, 3, "B7", 1);
            // With 0 in place of 1 in that argument, Subtract returns null and writes nothing: the
            // week still holds only three rows.
            Assert.Null(VPB_History.Subtract(pat, p, monday, "08:00", 0, 0, "B7", 1, "SACHET", false, monday, 1, false));

            Assert.Equal(-1, packed.Qty);
            Assert.Equal(monday.AddDays(7), packed.PackEndDateOnWeek);
            // The Addition, written last, is the one returned as the last pack transaction.
            Assert.Equal(added.Id, VPB_History.FindLastPackTransaction(pat.Id, "VPB-ASP").Id);
            Assert.Equal(3, VPB_History.FindByTransactionDate(pat.Id, "VPB-ASP", monday, monday.AddDays(6)).Length);
            Assert.Equal(3, VPB_History.FindByScriptNumber("B7").Length);
            // Only two of the three rows in the week match the prescription id.
            Assert.Equal(2, VPB_History.FindByPrescriptionId(pat.Id, "VPB-ASP", p.Id, monday, monday.AddDays(6)).Length);
            short anySlot = -1, slot3 = 3, slot1 = 1;
            // A slot of -1 matches any slot; slot 3 matches and slot 1 does not.
            Assert.True(VPB_History.IsInHistory(pat.Id, "VPB-ASP", monday, ref anySlot));
            Assert.True(VPB_History.IsInHistory(pat.Id, "VPB-ASP", monday, ref slot3));
            Assert.False(VPB_History.IsInHistory(pat.Id, "VPB-ASP", monday, ref slot1));
            Assert.True(VPB_History.IsInHistory(pat.Id, monday.AddDays(2)));

            VPB_History.UpdateImportSourceAndUserIdVPB_HistoryByIds(new List<int> { packed.Id }, "EXCEL", 9);
            VPB_History reread = VPB_History.FindById(packed.Id);
            Assert.Equal("EXCEL", reread.ImportSource);
            Assert.Equal(9, reread.UpdateUserID);
            // A row that has not been reverted shows the text "Revert".
            Assert.False(reread.HasReverted);
            Assert.Equal("Revert", reread.Revert);
            Assert.Equal(new[] { "VPB-ASP" }, VPB_History.HistoriesByIds(new List<int> { packed.Id, added.Id }).Select(h => h.DrugCode).Distinct());

            // The report opens with an "Opening Balance" row and then lists 28, -1, -1 and 3 in id
            // order. The next day's opening balance is 28 - 1 - 1 + 3 = 29.
            VPB_History[] report = VPB_History.PatientBalanceHistories(pat.Id, "VPB-ASP", DateTime.Today, DateTime.Today, true);
            Assert.Equal("Opening Balance", report[0].Note);
            Assert.Equal(new[] { 28.0, -1, -1, 3 }, report.Skip(1).OrderBy(h => h.Id).Select(h => h.Qty));
            Assert.Equal(29, VPB_History.PatientBalanceHistories(pat.Id, "VPB-ASP", DateTime.Today.AddDays(1), DateTime.Today.AddDays(1), true)[0].Qty);

            packed.IsUnitDose = true;
            packed.DrugScannedSameGenericAsThePackedOne = "VPB-ASP2";
            // The copy constructor carries the unit-dose flag, the pack end date and the scanned
            // same-generic drug code.
            var copy = new VPB_History(packed);
            Assert.True(copy.IsUnitDose);
            Assert.Equal(packed.PackEndDateOnWeek, copy.PackEndDateOnWeek);
            Assert.Equal("VPB-ASP2", copy.DrugScannedSameGenericAsThePackedOne);
            // A 600-character note is longer than the stored column allows, so the save throws.
            copy.Note = new string('n', 600);
            Assert.ThrowsAny<Exception>(() => copy.SmartSave());
        }
    }
}
