/*
 * Checks ScriptTracking and ScriptMappingLog. The first test feeds AddScriptToTrack new, repeated,
 * cancelled and already-dispensed scripts, then reads the merged rows back through the lookups.
 * The second test logs drug-code mappings and checks the drug details and the user name that each
 * entry picks up. The constructor empties the three tables these tests write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.ActiveRecord;
using NorviDor.DatabaseModels;
using NorviDor.Tools;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Script tracking, script drug-code mapping log.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class ScriptTrackingTests
    {
        public ScriptTrackingTests(ModelsDatabase db)
        {
            // VPB_History is cleared as well because the first test seeds a dispensing row there.
            db.Clear(typeof(ScriptTracking), typeof(VPB_History), typeof(ScriptMappingLog));
        }

        [Fact]
        public void DispensedScriptsAreTrackedAndTheirChangesMerged()
        {
            var pat = new Patient { Firstname = "Ann", Lastname = "Lee", SolreniaPatientId = 5001 };
            pat.SmartSave();
            var day = new DateTime(2024, 3, 4);
            // A dispensing row for script 1004 already exists, so adding 1004 further down returns
            // false.
            new VPB_History { TransType = Consts.VPB_DISPENSING, ScriptNumber = "1004", TransactionDate = day, PatientNumber = pat.Id, DrugCode = "AMX500", Qty = 20 }.SmartSave();

            // Only the first two calls add rows. This call's directions are stored with the "RACF
            // ID 12" part removed, as the Dir assertion shows.
            Assert.True(ScriptTracking.AddScriptToTrack(pat, 1001, "AMX500", DispenseSystemStatus.Active, day, 20, "", "", 2, 1, false, "Take one RACF ID 12 daily"));
            Assert.True(ScriptTracking.AddScriptToTrack(pat, 1002, "PAN500", DispenseSystemStatus.Active, day, 100, "", "", 0, 1, false, ""));
            // Sending script 1001 again returns false but raises the stored quantity from 20 to
            // 30.
            Assert.False(ScriptTracking.AddScriptToTrack(pat, 1001, "AMX500", DispenseSystemStatus.Active, day, 30, "", "", 2, 1, false, ""));
            // Cancelling the tracked 1002 returns false and marks it ceased. The untracked 1003 is
            // not added at all, since FindByPatient lists only 1001 and 1002.
            Assert.False(ScriptTracking.AddScriptToTrack(pat, 1002, "PAN500", DispenseSystemStatus.Cancelled, day, 100, "", "", 0, 1, false, ""));
            Assert.False(ScriptTracking.AddScriptToTrack(pat, 1003, "PAN500", DispenseSystemStatus.Cancelled, day, 100, "", "", 0, 1, false, ""));
            Assert.False(ScriptTracking.AddScriptToTrack(pat, 1004, "AMX500", DispenseSystemStatus.Active, day, 20, "", "", 0, 1, false, ""));
            // The same script with quantity 60 and the last flag set leaves the stored quantity at
            // 30.
            Assert.False(ScriptTracking.AddScriptToTrack(pat, 1001, "AMX500", DispenseSystemStatus.Active, day, 60, "", "", 2, 1, true, ""));

            ScriptTracking amox = ScriptTracking.FindByScriptNumber(1001);
            Assert.Equal(30, amox.Quantity);
            Assert.Equal("Take one daily", amox.Dir);
            // ExternalPatientID is taken from the patient's SolreniaPatientId.
            Assert.Equal(5001, amox.ExternalPatientID);
            Assert.Equal(new long[] { 1001, 1002 }, ScriptTracking.FindByPatient(pat.Id).Select(s => s.ScriptNumber).OrderBy(n => n));
            Assert.True(ScriptTracking.HasScriptMarkedAsCeased(1002));
            // Only 1001, whose quantity changed, counts as changed, and it is also the first
            // script waiting for import.
            Assert.Equal(1001, Assert.Single(ScriptTracking.FindChanged()).ScriptNumber);
            Assert.Equal(1001, ScriptTracking.FirstNeedImportScript().ScriptNumber);
            Assert.Equal(1002, ScriptTracking.GetPatientLastScript(pat.Id));
            Assert.Equal(2, ScriptTracking.FindByDateRangeForST(day, day.AddDays(1)).Length);
            // An id with no row is skipped rather than failing the lookup.
            Assert.Single(ScriptTracking.FindByIds(new List<int> { amox.ID, amox.ID + 1000 }));
            // The lookups are repeated inside an ActiveRecord session scope to show they also work
            // while a session is open.
            using (new SessionScope())
            {
                Assert.Single(ScriptTracking.FindByIds(new List<int> { amox.ID }));
                Assert.Equal(30, ScriptTracking.FindByScriptNumber(1001).Quantity);
            }
            Assert.Null(ScriptTracking.LastScript(day));
            Assert.True(ScriptTracking.IsExistingID(amox.ID));
        }

        [Fact]
        public void MappingsAreLoggedWithTheirDrugAndUserNames()
        {
            var script = new Drug { Code = "SCR-TEV10", Name = "Teva Amlo", Genname = "amlodipine", PackSize = 30 };
            var myda = new Drug { Code = "MYD-AML10", Name = "Norvasc", Genname = "amlodipine", PackSize = 30 };
            script.SmartSave();
            myda.SmartSave();
            var user = new User { FirstName = "Anna", LastName = "Smith", UserName = "anna" };
            user.SmartSave();

            // A script code with no matching drug is still logged, with an empty drug name.
            ScriptMappingLog.AddLog("SCR-TEV10", "MYD-AML10", user.ID);
            ScriptMappingLog.AddLog("SCR-GONE", "MYD-AML10", user.ID);

            // Passing today as both bounds finds entries written today, so the range covers the
            // whole day; a window ending yesterday finds nothing.
            ScriptMappingLog[] logs = ScriptMappingLog.FindLogs(DateTime.Today, DateTime.Today);
            Assert.Equal(2, logs.Length);
            ScriptMappingLog mapped = logs.Single(l => l.ScriptDrugCode == "SCR-TEV10");
            // The script drug name starts with the trade name followed by the generic name, the
            // pack size comes back as text, and the user shows as "Last, First".
            Assert.StartsWith("Teva Amlo amlodipine", mapped.ScriptDrugName);
            Assert.Equal("30", mapped.MyDADrugPackSize);
            Assert.Equal("Smith, Anna", mapped.UserName);
            Assert.Equal("", logs.Single(l => l.ScriptDrugCode == "SCR-GONE").ScriptDrugName);
            Assert.Empty(ScriptMappingLog.FindLogs(DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-1)));
        }
    }
}
