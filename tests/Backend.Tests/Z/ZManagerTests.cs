using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common;
using Newtonsoft.Json.Linq;
using Xunit;
using ZService.Manager;
using ZService.Model;

namespace Backend.Tests.Z
{
    public class ZManagerTests : IClassFixture<ZApiFixture>
    {
        private const string Alice = "c1000000-0000-4000-8000-000000001001";
        /// <summary>
        /// Drug code shared by the script chain of patient 1001, used both as an expected SDRUGCODE
        /// and as a search key.
        /// </summary>
        private const string Amlodipine = "E1A0000000004000800000000000AAA1";
        private readonly ZApiFixture z;

        public ZManagerTests(ZApiFixture z)
        {
            this.z = z;
        }

        [Fact]
        public void GetToken_GivesATokenOnlyForTheStoreKeyOfTheDay()
        {
            Assert.False(string.IsNullOrWhiteSpace(z.Token));
            // A wrong store key gives a null token, not an exception.
            Assert.Null(ZAPIManager.GetToken(z.Url, ZApiFixture.UserName, ZApiFixture.VendorKey, "WRONG-KEY"));
        }

        [Fact]
        public void BatchDispensing_SendsEveryScriptIdAsOneBatch()
        {
            var ids = new List<string> { "5c000000-0000-4000-8000-000000005001", "5c000000-0000-4000-8000-000000005002" };

            string reply = ZAPIManager.BatchDispensing(z.Url, z.Token, "B-77", "packer", ids);

            // The reply echoes the accepted ids in the order they were sent.
            Assert.Equal(ids, JObject.Parse(reply)["accepted"].Values<string>());
            JObject batch = z.Server.Batches.Single(b => (string)b["batchId"] == "B-77");
            Assert.Equal(ids, batch["scripts"].Select(s => (string)s["scriptId"]));
            // The caller passes only ids, yet every script in the recorded batch carries
            // isCombination set to true.
            Assert.All(batch["scripts"], s => Assert.True((bool)s["isCombination"]));
        }

        [Fact]
        public void LoadPatients_FindsResidentsOfTheHomeByNamePrefix_AndGetPatientByNumber()
        {
            // The prefix "Smi" matches both Alice and Bob, whose surname is Smithers. Names are
            // sorted because row order is not asserted.
            DataTable tb = ZPatientManager.LoadPatients(z.Url, z.Token, "ROSE", "Smi", 10);

            Assert.Equal(new[] { "Alice", "Bob" }, tb.Rows.Cast<DataRow>().Select(r => (string)r["pfirstname"]).OrderBy(n => n));
            Assert.All(tb.Rows.Cast<DataRow>(), r => Assert.Equal("ROSE", r["Code"]));

            DataRow bob = ZPatientManager.GetPatient(z.Url, z.Token, 1002);
            Assert.Equal("Smithers", bob["psurname"]);
            Assert.Equal("c1000000-0000-4000-8000-000000001002", bob["PatientId"]);
            // An unknown patient number gives null.
            Assert.Null(ZPatientManager.GetPatient(z.Url, z.Token, 9999));
        }

        [Fact]
        public void GetDoctor_OfThePatientsDefaultOrLastDoctor()
        {
            DataRow alice = ZPatientManager.GetPatient(z.Url, z.Token, 1001);
            DataRow bob = ZPatientManager.GetPatient(z.Url, z.Token, 1002);

            // The patient's pnotes value is the key passed to the doctor lookup.
            DataRow aliceDoctor = ZDoctorManager.GetDoctor(z.Url, z.Token, (string)alice["pnotes"]);
            DataRow bobDoctor = ZDoctorManager.GetDoctor(z.Url, z.Token, (string)bob["pnotes"]);

            Assert.Equal("Hart", aliceDoctor["DRSNAME"]);
            Assert.Equal("123456", aliceDoctor["DRPRESCNO"]);
            Assert.Equal("Lowe", bobDoctor["DRSNAME"]);
            // A doctor id that is not known gives null.
            Assert.Null(ZDoctorManager.GetDoctor(z.Url, z.Token, "d0c70000-0000-4000-8000-000000000009"));
        }

        [Fact]
        public void LoadScripts_OfAPatientWithinTheWindow_WithBarcodesFromStock()
        {
            // For example, 40.6 elapsed days truncates to 40, and the +1 makes 41, so 1 June 2025
            // stays in the window.
            DataTable tb = ZScriptManager.LoadScripts(z.Url, z.Token, 1001, ZApiFixture.DaysSince(new DateTime(2025, 6, 1)));

            // ToDictionary throws on a repeated key, so SRXNO must be unique within the result.
            var rows = tb.Rows.Cast<DataRow>().ToDictionary(r => (string)r["SRXNO"]);
            Assert.Equal(new[] { "5001", "5002", "5003" }, rows.Keys.OrderBy(k => k));
            Assert.Equal(Amlodipine, rows["5001"]["SDRUGCODE"]);
            Assert.Equal("O", rows["5002"]["SSTATUS"]);
            Assert.Equal("9320002000019", rows["5002"]["BARCODE"]);
            // 001 Drug.FindDrugByOtherMeans splits BARCODE on ',' as the SQL path writes it.
            Assert.Equal(new[] { "9310001000011", "9310001000028" }, ((string)rows["5001"]["BARCODE"]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void GetScriptsByScriptNumbers_AndGetScriptByDrugCode()
        {
            List<ZScript> byNumber = ZScriptManager.GetScriptsByScriptNumbers(z.Url, z.Token, new List<long> { 5002, 5005 });
            // Scripts 5002 and 5005 belong to patients 1001 and 1004, and the list order is
            // ignored.
            Assert.Equal(new[] { 1001, 1004 }, byNumber.Select(s => s.PatientNo).OrderBy(n => n));

            DataTable byDrug = ZScriptManager.GetScriptByDrugCode(z.Url, z.Token, 1001, Amlodipine);
            // Script 5004 appears here even though LoadScripts above returned only 5001–5003.
            Assert.Equal(new[] { "5001", "5003", "5004" }, byDrug.Rows.Cast<DataRow>().Select(r => (string)r["SRXNO"]).OrderBy(n => n));
            // Unlike the empty tables elsewhere, an unknown patient gives null here.
            Assert.Null(ZScriptManager.GetScriptByDrugCode(z.Url, z.Token, 9999, Amlodipine));
        }

        [Fact]
        public void GetRepeatsLeft_CountsTheLiveLinkOfEachChainOfTheDrug()
        {
            RepeatManager man = ZRepeatManager.GetRepeatsLeft(z.Url, z.Token, 1001, 5001);

            // Chain 5001: 5 repeats, 1 dispensed so far (script 5003); 5004 is cancelled.
            Assert.Equal(4, man.RepeatsLeft(120));
            // DateDispensed is exact to the minute, 9:00 on 10 July 2025.
            Assert.Equal(new DateTime(2025, 7, 10, 9, 0, 0), man.DateDispensed);
        }
    }
}
