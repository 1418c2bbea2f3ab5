/*
 * Runs the Ralderex facility, patient, doctor, drug and script managers through the WCF client of
 * a shared fixture, which stands in for the legacy data-access service using a JSON data file.
 * Every call takes that client, and most also take the pharmacy code PH1. Table results are
 * flattened to string columns by one helper so that order and values can be compared directly.
 * Several tests line up with each other, for example the script 1002 values read back as the
 * repeat details of the same script.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelteNex.Manager;
using Xunit;

namespace Backend.Tests.WelteNex
{
    public class RalderexLegacyTests : IClassFixture<LegacyStandInFixture>
    {
        private const string Pharmacy = "PH1";
        private readonly LegacyStandInFixture fx;

        public RalderexLegacyTests(LegacyStandInFixture fx)
        {
            this.fx = fx;
        }

        /// <summary>
        /// Convert.ToString maps DBNull to "" and numbers to their text, so columns of any type
        /// compare as strings in row order.
        /// </summary>
        private static string[] Column(DataTable tb, string column)
        {
            return tb.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])).ToArray();
        }

        [Fact]
        public void NursingHomesAreFoundByPaddedUpperCaseCode()
        {
            // A lower-case code still finds the OAKS home.
            Assert.True(RalderexFacilityManager.IsExistingNursingCode(fx.Client, "oaks"));
            Assert.False(RalderexFacilityManager.IsExistingNursingCode(fx.Client, "ELMS"));
            var homes = RalderexFacilityManager.GetAllNusingHomes(fx.Client);
            // The homes come back keyed by their numeric ids as strings, and ELMS, which is not a
            // home, is absent.
            Assert.Equal(new Dictionary<string, string> { { "11", "OAKS" }, { "12", "PINES" } }, homes);
        }

        [Fact]
        public void ResidentsOfHomesLoadOnceAcrossPages()
        {
            // Customers 12 (not a resident), 15 (status 05) and PH2's customer are left out.
            var all = RalderexPatientManager.LoadAllNhPatients(fx.Client, Pharmacy);
            Assert.Equal(new[] { "7", "9", "10" }, Column(all, "PNUMBER"));
            Assert.Equal(new[] { "OAKS", "OAKS", "PINES" }, Column(all, "PNURSECODE"));
            // Expiry values carry padding, so they are trimmed before comparison.
            Assert.Equal(new[] { "05/2026", "07/2027", "01/2026" }, Column(all, "MedicareExpiryDate").Select(e => e.Trim()));

            // An empty name filter returns every resident of OAKS, here patients 7 and 9.
            var oaks = RalderexPatientManager.LoadPatients(fx.Client, Pharmacy, "oaks", "", 10);
            Assert.Equal(new[] { "7", "9" }, Column(oaks, "PNUMBER"));
            Assert.Equal("05/2026", oaks.Rows[0]["MedicareExpiryDate"].ToString().Trim());
            // "smi" matches the surname Smith, so the name filter is case-insensitive.
            var byName = RalderexPatientManager.LoadPatients(fx.Client, Pharmacy, "oaks", "smi", 10);
            Assert.Equal(new[] { "Smith" }, Column(byName, "PSURNAME"));
            var pines = RalderexPatientManager.LoadAllNhPatientsByFacilities(fx.Client, Pharmacy, new List<string> { "PINES" });
            Assert.Equal(new[] { "10" }, Column(pines, "PNUMBER"));
            // An unknown home must give an empty table, not null.
            Assert.Empty(RalderexPatientManager.LoadPatients(fx.Client, Pharmacy, "ELMS", "", 10).Rows);
        }

        [Fact]
        public void OnePatientWithIhiAndPackedFields()
        {
            // Passing true returns the PIHI column. The value is compared without trimming, so it
            // must carry no padding.
            var smith = RalderexPatientManager.GetPatient(fx.Client, Pharmacy, 7, true);
            Assert.Equal("8003608166690503", smith["PIHI"]);
            Assert.Equal("MR", smith["PTITLE"].ToString().Trim());
            Assert.Equal("21234567011", smith["PMEDICARE"].ToString().Trim());
            Assert.Equal("05/2026", smith["MedicareExpiryDate"].ToString().Trim());
            Assert.Equal("DC[501]", smith["PNOTES"]);
            // The birth date is stored as text and parsed back, so the stored form must be
            // parseable as a DateTime.
            Assert.Equal(new DateTime(1941, 2, 14), DateTime.Parse(smith["PBIRTHDATE"].ToString()));

            // Patient 9 has no IHI note; patient 8 does not exist.
            Assert.Equal("", RalderexPatientManager.GetPatient(fx.Client, Pharmacy, 9, true)["PIHI"]);
            // This call omits the flag, and a missing patient gives null rather than an empty row.
            Assert.Null(RalderexPatientManager.GetPatient(fx.Client, Pharmacy, 8));
        }

        [Fact]
        public void DoctorsFromNewAndOldTables()
        {
            var nguyen = RalderexDoctorManager.GetDoctorNew(fx.Client, "301");
            Assert.Equal(new[] { "NGUYEN", "LINH" }, new[] { nguyen["DRSNAME"], nguyen["DRFNAME"] });
            var jones = RalderexDoctorManager.GetDoctorOld(fx.Client, "501");
            // In the old table the seven-digit value sits in DRPRESCTYP.
            Assert.Equal(new[] { "JONES", "MARY", "2345678" }, new[] { jones["DRSNAME"], jones["DRFNAME"], jones["DRPRESCTYP"] });
            Assert.Equal("KING", RalderexDoctorManager.GetDoctorOld(fx.Client, "507")["DRSNAME"]);

            // Code 303 is absent from the new table and 502 from the old one, and each lookup
            // gives null.
            Assert.Null(RalderexDoctorManager.GetDoctorNew(fx.Client, "303"));
            Assert.Null(RalderexDoctorManager.GetDoctorOld(fx.Client, "502"));
        }

        [Fact]
        public void DrugsWithFormAndGeneric()
        {
            var paramol = RalderexDrugManager.GetDrug(fx.Client, Pharmacy, "100");
            Assert.Equal(new[] { "8254", "PARACETAMOL 500MG", "TABLET", "4", "AUST R 12345" },
                new[] { paramol.Code, paramol.AltName, paramol.Form, paramol.Schedule, paramol.AUSTR });
            // PackSize is typed as a number, unlike the string fields above.
            Assert.Equal(100, paramol.PackSize);

            // No PRODUCT7 entry gives a "Z" code; no generic gives no alternative name.
            var amoxil = RalderexDrugManager.GetDrug(fx.Client, Pharmacy, "200");
            // The code is "Z" followed by the requested 200, and missing schedule and generic
            // values come back as empty strings, not null.
            Assert.Equal(new[] { "Z200", "", "CAPSULE", "" }, new[] { amoxil.Code, amoxil.AltName, amoxil.Form, amoxil.Schedule });

            var row = RalderexDrugManager.GetDrugDataRow(fx.Client, Pharmacy, "300");
            Assert.Equal(new[] { "2011", "SIMVATAB 20MG TAB", "SIMVASTATIN" }, new[] { row["SDRUGCODE"], row["SDRUGDESC"], row["SALTDESC"] });
            Assert.Null(RalderexDrugManager.GetDrug(fx.Client, Pharmacy, "999"));
        }

        [Fact]
        public void ScriptsByPatientAfterNumberAndByDate()
        {
            // Only the patient's 2024 scripts fall inside the window; 990 is from 2023.
            int days = (DateTime.Today - new DateTime(2024, 1, 1)).Days;
            // The long 7L is a patient number here, and `days` reaches back to 1 January 2024
            // whatever today is. The two-argument overload on the next call takes a starting
            // script number instead.
            var byPatient = RalderexScriptManager.LoadScripts(fx.Client, Pharmacy, 7L, days, 50);
            Assert.Equal(new[] { "1001", "1002" }, Column(byPatient, "SRXNO"));

            // 1004 has no status and gives no row; 1003 is cancelled and 1006 deferred.
            var after = RalderexScriptManager.LoadScripts(fx.Client, Pharmacy, 1003L, 10);
            // The starting script 1003 is itself included, and later scripts follow in number
            // order.
            Assert.Equal(new[] { "1003", "1006", "1008" }, Column(after, "SRXNO"));
            Assert.Equal(new[] { "X", "D", "A" }, Column(after, "SSTATUS"));

            // A 10–12 March window returns scripts 1002 and 1003.
            var byDate = RalderexScriptManager.LoadScripts(fx.Client, Pharmacy, new DateTime(2024, 3, 10), new DateTime(2024, 3, 12), 50);
            Assert.Equal(new[] { "1002", "1003" }, Column(byDate, "SRXNO"));
        }

        [Fact]
        public void OneScriptByNumber()
        {
            var script = RalderexScriptManager.GetScript(fx.Client, Pharmacy, 1002);
            Assert.Equal(new[] { "300", "O", "1002", "30", "5", "2", "7" },
                new[] { "SDRUGCODE", "SSTATUS", "SORIGRXNO", "SQTY", "SMAXDISP", "SDISPNO", "SPATNO" }.Select(c => script[c].ToString()));
            Assert.Null(RalderexScriptManager.GetScript(fx.Client, Pharmacy, 1005));
        }

        [Fact]
        public void RepeatsLeftOfAScript()
        {
            // Single() requires exactly one repeat entry for patient 7 and script 1002.
            var repeat = RalderexScriptManager.GetRepeatsLeft(fx.Client, Pharmacy, 7, 1002).Repeats.Single();
            Assert.Equal(1002, repeat.ScriptNumber);
            // The array is typed as double, so the values are compared as doubles. They match
            // SMAXDISP 5, SDISPNO 2 and SQTY 30 from script 1002 above.
            Assert.Equal(new[] { 5.0, 2, 30 }, new[] { repeat.MaxDispense, repeat.RepeatCounter, repeat.Qty });
            Assert.Equal("O", repeat.ScriptStatus);

            // A patient and script that do not match, or a script that does not exist (1005 gives
            // null above), give an empty Repeats list rather than null.
            Assert.Empty(RalderexScriptManager.GetRepeatsLeft(fx.Client, Pharmacy, 9, 1003).Repeats);
            Assert.Empty(RalderexScriptManager.GetRepeatsLeft(fx.Client, Pharmacy, 7, 1005).Repeats);
        }
    }
}
