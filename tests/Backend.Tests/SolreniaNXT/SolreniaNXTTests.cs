using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using dispenseSolreniaNXTService;
using dispenseSolreniaNXTService.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.SolreniaNXT
{
    public class SolreniaNXTTests : IClassFixture<SolreniaNXTApiFixture>
    {
        /// <summary>
        /// Short aliases for the fixture's access and subscription keys. Some calls pass the
        /// fixture's ApiKey instead, and the results differ by which key is sent.
        /// </summary>
        private const string Key = SolreniaNXTApiFixture.AccessKey;
        private const string Sub = SolreniaNXTApiFixture.SubscriptionKey;
        private readonly SolreniaNXTApiFixture api;

        public SolreniaNXTTests(SolreniaNXTApiFixture api)
        {
            this.api = api;
        }

        [Fact]
        public async Task Facilities_AllOrModifiedSince_AndWrongSubscriptionKeyGivesNone()
        {
            var all = await SolreniaNXTFacilityManager.GetAllFacilities(api.Url, Key, Sub, null, false);
            // Assert.Equal on sequences is order-sensitive, so the facilities must come back as
            // ROSE then OAKS.
            Assert.Equal(new[] { "ROSE", "OAKS" }, all.Select(f => f.FastCode));

            // A modified-since date narrows the list. Assert.Single fails unless exactly one
            // facility is left, then hands it back so its Id can be checked.
            var changed = await SolreniaNXTFacilityManager.GetAllFacilities(api.Url, Key, Sub, new DateTime(2024, 6, 1), false);
            Assert.Equal(12, Assert.Single(changed).Id);

            // A bad subscription key must give an empty list. A thrown exception or a null result
            // would fail here.
            Assert.Empty(await SolreniaNXTFacilityManager.GetAllFacilities(api.Url, Key, "wrong", null, false));
        }

        [Fact]
        public async Task Doctors_ListOneAndRow_AndNonNumericCodeGivesNull()
        {
            var changed = await SolreniaNXTDoctorManager.GetAllDoctors(api.Url, Key, Sub, new DateTime(2024, 6, 1), false);
            Assert.Equal("Patel", Assert.Single(changed).LastName);

            // This call uses ApiKey and true rather than Key and false. The prescriber number
            // comes back as an int on the typed model.
            var doctor = await SolreniaNXTDoctorManager.GetDoctor(api.Url, SolreniaNXTApiFixture.ApiKey, Sub, 501, true);
            Assert.Equal(2345671, doctor.PrescriberNumber);

            DataRow row = SolreniaNXTDoctorManager.GetDoctorBydrCode(api.Url, Key, Sub, "502", false);
            // Every value is compared as an object, so the row must hold strings, including the
            // prescriber number "3456782". An int column would not be equal to it.
            Assert.Equal(new object[] { "502", "Patel", "Ravi", "Specialist", "3456782" },
                new[] { "DRCODE", "DRSNAME", "DRFNAME", "DRPRESCTYP", "DRPRESCNO" }.Select(c => row[c]));

            // A code that is not numeric must yield null rather than throw.
            Assert.Null(SolreniaNXTDoctorManager.GetDoctorBydrCode(api.Url, Key, Sub, "abc", false));
        }

        [Fact]
        public async Task Patients_ByFacilityCodeAndNumber_AndUnknownCodeGivesEmptyTable()
        {
            DataTable tb = SolreniaNXTPatientManager.GetAllPatientsBynhCode(api.Url, Key, Sub, "ROSE", false);
            // String interpolation turns both DBNull and "" into nothing, so Brown's empty PNOTES
            // passes either way. IsCTGRegistered is expected as the letters Y and N.
            Assert.Equal(new[] { "Smith|Mrs|501|Y", "Brown|Mr||N" },
                tb.Rows.Cast<DataRow>().Select(r => $"{r["PSURNAME"]}|{r["PTITLE"]}|{r["PNOTES"]}|{r["IsCTGRegistered"]}"));

            DataRow one = SolreniaNXTPatientManager.GetPatientBypatNum(api.Url, Key, Sub, 9003, false);
            Assert.Equal("Jones", one["PSURNAME"]);

            // Facility 11 with the June date leaves only patient 9002.
            var changed = await SolreniaNXTPatientManager.GetAllPatientsByFacility(api.Url, Key, Sub, 11, new DateTime(2024, 6, 1), false);
            Assert.Equal(9002, Assert.Single(changed).Id);

            // An unknown code must still return a table. Rows.Count on null would throw.
            Assert.Equal(0, SolreniaNXTPatientManager.GetAllPatientsBynhCode(api.Url, Key, Sub, "NOPE", false).Rows.Count);
        }

        [Fact]
        public async Task Scripts_ByPatientAndByDateWindow_AndPiiWithoutApiKeyGivesNone()
        {
            var june = await SolreniaNXTScriptManager.GetScriptsByPatient(api.Url, Key, Sub, 9001, new DateTime(2024, 6, 1), new DateTime(2024, 6, 30), false);
            Assert.Equal(new[] { 1001, 1002, 1003, 1004 }, june.Select(s => s.ScriptNumber));

            // The end is 23:59:59 on 5 June so that scripts dated that day fall inside the window.
            // The window is by date only, so 1005 appears next to 1003 even though patient 9001's
            // June list stops at 1004.
            var days = await SolreniaNXTScriptManager.GetScriptsByDate(api.Url, Key, Sub, new DateTime(2024, 6, 4), new DateTime(2024, 6, 5, 23, 59, 59), false);
            Assert.Equal(new[] { 1003, 1005 }, days.Select(s => s.ScriptNumber));

            // The "Plus" call with ApiKey returns one row carrying the ErxScriptId column. The
            // same call with the plain Key on the next assertion must give zero rows, not null.
            DataTable pii = SolreniaNXTScriptManager.GetScriptsBypatNumPlus(api.Url, SolreniaNXTApiFixture.ApiKey, Sub, 9002, new DateTime(2024, 6, 1), new DateTime(2024, 6, 30));
            Assert.Equal("ERX1005", Assert.Single(pii.Rows.Cast<DataRow>())["ErxScriptId"]);

            Assert.Equal(0, SolreniaNXTScriptManager.GetScriptsBypatNumPlus(api.Url, Key, Sub, 9002, new DateTime(2024, 6, 1), new DateTime(2024, 6, 30)).Rows.Count);
        }

        [Fact]
        public void RepeatsLeft_StatusLettersAndDispenseCounts()
        {
            DataTable tb = SolreniaNXTScriptManager.GetScriptsBypatNum(api.Url, Key, Sub, 9001, new DateTime(2024, 6, 1), new DateTime(2024, 6, 30), false);
            // Each row is flattened to number, status letter, maximum dispenses and dispense
            // count, in that order, so any change in column values or row order fails.
            Assert.Equal(new[] { "1001|A|5|2", "1002|X|2|0", "1003|O|3|1", "1004|D|5|5" },
                tb.Rows.Cast<DataRow>().Select(r => $"{r["SRXNO"]}|{r["SSTATUS"]}|{r["SMAXDISP"]}|{r["SDISPNO"]}"));
        }

        [Fact]
        public void QueueDispense_PostsEachScript_AndBlankTokenIsRefused()
        {
            // A 1–2 June window leaves a single script (1001). The column values are read as
            // strings and parsed, so the cast would throw if the table stored them as numbers.
            DataTable tb = SolreniaNXTScriptManager.GetScriptsBypatNum(api.Url, Key, Sub, 9001, new DateTime(2024, 6, 1), new DateTime(2024, 6, 2), false);
            DataRow r = Assert.Single(tb.Rows.Cast<DataRow>());
            var entry = new SolreniaNXTQQueue
            {
                ErxScriptId = (string)r["ErxScriptId"],
                ScriptNumber = int.Parse((string)r["ScriptNumber"]),
                PrescriberName = (string)r["PrescriberName"],
                Repeats = int.Parse((string)r["Repeats"]),
                RepeatNumber = int.Parse((string)r["RepeatNumber"]),
                Description = (string)r["Description"],
                FacilityName = "Rosewood Lodge"
            };
            // The queue is shared with other tests on the same fixture, so only entries added
            // after this count are inspected.
            int before = api.Server.Queue.Count;

            string first = SolreniaNXTQQueueManager.PostSCIDToNXTQ(api.Url, Key, Sub, JsonConvert.SerializeObject(entry));
            entry.RepeatNumber++;
            // RepeatNumber is bumped between posts. With the row's RepeatNumber at 2, the two
            // bodies carry 2 and 3, which the check below reads back.
            string second = SolreniaNXTQQueueManager.PostSCIDToNXTQ(api.Url, Key, Sub, JsonConvert.SerializeObject(entry));
            Assert.Equal(1001, (int)JObject.Parse(first)["ScriptNumber"]);
            // Consecutive posts must get consecutive QueueIds, for example 7 then 8.
            Assert.Equal((int)JObject.Parse(first)["QueueId"] + 1, (int)JObject.Parse(second)["QueueId"]);

            // An empty access key gives back text mentioning "key" instead of throwing. Because
            // exactly two entries are queued after `before`, the refused post adds nothing.
            string refused = SolreniaNXTQQueueManager.PostSCIDToNXTQ(api.Url, "", Sub, JsonConvert.SerializeObject(entry));
            Assert.Contains("key", refused);
            var queued = api.Server.Queue.Skip(before).ToList();
            Assert.Equal(new[] { 2, 3 }, queued.Select(q => JObject.Parse(q.Body).Value<int>("RepeatNumber")));
            // The entry built above never sets SourceSystem, yet each queued item must carry
            // "MyPak".
            Assert.All(queued, q => Assert.Equal("MyPak", q.SourceSystem));
        }
    }
}
