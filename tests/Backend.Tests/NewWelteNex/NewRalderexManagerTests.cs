/*
 * Calls the NewWelteNex manager classes against the host that RalderexServicesFixture starts,
 * shared by every test in the "RalderexServices" collection. Each call passes fx.Url with the
 * fixture's User and Password from the static import. Tables are compared through Column, so row
 * order does not matter. The records come from ralderex_services.json with $TODAY set to today's
 * date. The repeat test adds to the host's QueuedRepeats, which lasts for the whole collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NewWelteNex.Manager;
using Xunit;
using static Backend.Tests.NewWelteNex.RalderexServicesFixture;

namespace Backend.Tests.NewWelteNex
{
    [Collection("RalderexServices")]
    public class NewRalderexManagerTests
    {
        private readonly RalderexServicesFixture fx;

        public NewRalderexManagerTests(RalderexServicesFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Turns every cell of the column into a string with Convert.ToString and sorts the values,
        /// so a DBNull cell becomes an empty string.
        /// </summary>
        private static string[] Column(DataTable tb, string name)
        {
            return tb.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[name])).OrderBy(x => x).ToArray();
        }

        // A facility's living patients of every facility type; a name search kept to the facility; one patient.
        [Fact]
        public void Patients_ByFacility_ByName_AndOne()
        {
            // Facility "10" with an empty name filter gives all three of its patients.
            var all = NewRalderexPatientManager.LoadAllPatients(fx.Url, User, Password, "10", "");
            Assert.Equal(new[] { "1001", "1002", "1003" }, Column(all, "PNUMBER"));
            DataRow john = all.Rows.Cast<DataRow>().Single(r => (string)r["PNUMBER"] == "1001");
            Assert.Equal("Smith", john["PSURNAME"]);
            Assert.Equal("M", john["PSEX"]);
            Assert.Equal("Ryde", john["PSUBURB"]);
            Assert.Equal("NSW", john["pstate"]);
            Assert.Equal("10", john["PNURSECODE"]);

            Assert.Equal(new[] { "1001", "1002" }, Column(NewRalderexPatientManager.LoadPatients(fx.Url, User, Password, "10", "Smith"), "PNUMBER"));
            // "Smith, Mary" is read as surname, then first name, and narrows the two Smiths to
            // 1002.
            Assert.Equal(new[] { "1002" }, Column(NewRalderexPatientManager.LoadPatients(fx.Url, User, Password, "10", "Smith, Mary"), "PNUMBER"));

            Assert.Equal("Mary", NewRalderexPatientManager.GetPatient(fx.Url, User, Password, 1002)["PFIRSTNAME"]);
            // A patient number with no record gives null.
            Assert.Null(NewRalderexPatientManager.GetPatient(fx.Url, User, Password, 1004));
        }

        [Fact]
        public void NonNumericFacilityCode_GivesNoRows()
        {
            // A facility code that is not a number gives an empty table that still has its
            // columns, so callers can read column names without rows.
            var tb = NewRalderexPatientManager.LoadAllPatients(fx.Url, User, Password, "ten", "");
            Assert.Equal(0, tb.Rows.Count);
            Assert.True(tb.Columns.Contains("PNUMBER"));
        }

        // The prescriber's full name split into surname and first name; an unknown code gives null.
        [Fact]
        public void DoctorByCode()
        {
            DataRow dr = NewRalderexDoctorManager.GetDoctor(fx.Url, User, Password, "501");
            Assert.Equal("WATSON", dr["DRSNAME"]);
            Assert.Equal("JAMES", dr["DRFNAME"]);
            Assert.Equal("1234567", dr["DRPRESCNO"]);
            Assert.Equal("Ryde", dr["DRSUBURB"]);
            Assert.Equal("CRANE", NewRalderexDoctorManager.GetDoctor(fx.Url, User, Password, "502")["DRSNAME"]);
            // An unknown prescriber code gives null.
            Assert.Null(NewRalderexDoctorManager.GetDoctor(fx.Url, User, Password, "999"));
        }

        // The drug code is the Mnpn, or Z + product code without one; the form comes from the form attributes.
        [Fact]
        public void DrugByCode()
        {
            var drug = NewRalderexDrugManager.GetDrug(fx.Url, User, Password, "7001");
            Assert.Equal("11111", drug.Code);
            Assert.Equal("TAB", drug.Form);
            Assert.Equal("2", drug.Schedule);
            Assert.Equal(100, drug.PackSize);
            // 7002 has no Mnpn, so its code is "Z" followed by the product code.
            Assert.Equal("Z7002", NewRalderexDrugManager.GetDrug(fx.Url, User, Password, "7002").Code);

            DataRow dr = NewRalderexDrugManager.GetDrugDataRow(fx.Url, User, Password, "7002");
            Assert.Equal("COMPOUNDED CREAM", dr["SDRUGDESC"]);
            Assert.Equal("CRM", dr["FORM"]);
            Assert.Null(NewRalderexDrugManager.GetDrug(fx.Url, User, Password, "7999"));
        }

        // Only a nursing home with that code counts.
        [Fact]
        public void FacilityCheck()
        {
            Assert.True(NewRalderexFacilityManager.IsExistingNursingCode(fx.Url, User, Password, "10"));
            Assert.False(NewRalderexFacilityManager.IsExistingNursingCode(fx.Url, User, Password, "20"));
            // A code that is not a number is rejected, as is "20", which is not a nursing home
            // with that code.
            Assert.False(NewRalderexFacilityManager.IsExistingNursingCode(fx.Url, User, Password, "x10"));
        }

        // Scripts by patient, by patients and dates, by dates, one script by its code.
        [Fact]
        public void Scripts()
        {
            // DaysSince counts the days from 1 Mar 2024 to today, so the window reaches back to
            // that date whatever day the test runs. Script 9005, with status "X", is still listed.
            var byPatient = NewRalderexScriptManager.LoadScripts(fx.Url, User, Password, 1001L, DaysSince(2024, 3, 1));
            Assert.Equal(new[] { "9001", "9002", "9005" }, Column(byPatient, "SCRIPTCODE"));
            Assert.Equal("X", byPatient.Rows.Cast<DataRow>().Single(r => (string)r["SCRIPTCODE"] == "9005")["SSTATUS"]);

            // Patients 1001 and 1002 over 1 Mar–2 Apr give two scripts, compared by their Rx
            // numbers.
            var byPatients = NewRalderexScriptManager.LoadScripts(fx.Url, User, Password, new[] { 1001L, 1002L }, new DateTime(2024, 3, 1), new DateTime(2024, 4, 2));
            Assert.Equal(new[] { "300001", "300002" }, Column(byPatients, "SRXNO"));

            var byDates = NewRalderexScriptManager.LoadScripts(fx.Url, User, Password, new DateTime(2024, 4, 1), new DateTime(2024, 4, 3));
            Assert.Equal(new[] { "1001", "1002" }, Column(byDates, "SPATNO"));
            // A deferred script counts one more repeat.
            Assert.Equal("2", byDates.Rows.Cast<DataRow>().Single(r => (string)r["SPATNO"] == "1002")["SMAXDISP"]);

            DataRow one = NewRalderexScriptManager.GetScript(fx.Url, User, Password, 9002);
            Assert.Equal("300002", one["SRXNO"]);
            Assert.Equal("300001", one["SORIGRXNO"]);
            // GetScript takes a script code, so an Rx number passed as the code finds nothing.
            Assert.Null(NewRalderexScriptManager.GetScript(fx.Url, User, Password, 300002));
        }

        // One repeat per original script, from its latest dispense that is not cancelled; then queue it.
        [Fact]
        public void RepeatsLeft_AndQueueRepeat()
        {
            var repeats = NewRalderexScriptManager.GetRepeatsLeft(fx.Url, User, Password, 1001).Repeats;
            // Only one repeat is expected: 9002, from the latest dispense that is not cancelled,
            // with 3 repeats left.
            var repeat = Assert.Single(repeats);
            Assert.Equal(9002, repeat.ScriptCode);
            Assert.Equal(3, repeat.RepeatsLeft);

            // The host records each queued repeat, and the next line finds it by script code and
            // Mnpn.
            NewRalderexScriptManager.QueueRepeat(fx.Url, User, Password, repeat.ScriptCode);
            Assert.Contains(fx.Host.QueuedRepeats, q => q.ScriptCode == 9002 && q.Mnpn == 11111);

            // No repeats left: the service's fault reaches the caller (under Mono as a SerializationException,
            // since its client reads every fault detail as the first fault type the operation declares).
            Assert.ThrowsAny<Exception>(() => NewRalderexScriptManager.QueueRepeat(fx.Url, User, Password, 9003));
            // A failed request leaves nothing queued for that script.
            Assert.DoesNotContain(fx.Host.QueuedRepeats, q => q.ScriptCode == 9003);
        }

        // On-demand by facility (today only) and by script number.
        [Fact]
        public void OnDemand()
        {
            // This call adds a trailing slash to the base URL, which the call also accepts.
            // lastMaxDays "0" limits the query to today.
            var byFacility = NewRalderexOnDemandScriptService.QueryScriptsOnDemand(fx.Url + "/", User, Password,
                new Dictionary<string, string> { { "facilityCode", "10" }, { "lastMaxDays", "0" } });
            Assert.True((bool)byFacility["success"]);
            Assert.Equal(new[] { 1001, 1002, 1003, 1004 }, ((List<object>)byFacility["patients"]).Cast<global::NewWelteNex.CustomerService.Customer>().Select(c => c.Code).OrderBy(c => c));
            Assert.Equal(new[] { 9003 }, ((List<object>)byFacility["scripts"]).Cast<global::NewWelteNex.ScriptService.Script>().Select(s => s.Code));

            var byNumber = NewRalderexOnDemandScriptService.QueryScriptsOnDemand(fx.Url, User, Password,
                new Dictionary<string, string> { { "scriptNumber", "9001;9004" } });
            // Script numbers are separated by semicolons; two numbers give a scriptCount of 2 and
            // patients 1001 and 1002.
            Assert.Equal(2, ((Dictionary<string, object>)byNumber["summary"])["scriptCount"]);
            Assert.Equal(new[] { 1001, 1002 }, ((List<object>)byNumber["patients"]).Cast<global::NewWelteNex.CustomerService.Customer>().Select(c => c.Code).OrderBy(c => c));
        }
    }
}
