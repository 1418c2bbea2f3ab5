using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Script.Serialization;
using HealthDataModel;
using SyriVia;
using Xunit;

namespace Backend.Tests.SyriVia
{
    // The Solrenia tables are reached through OleDb, which Mono does not have; these tests cover
    // the logic that runs before any table is touched, so no connection is passed.
    public class SyriViaTests
    {
        private static hdMedication Med(string changeType, int id, string doseTimes)
        {
            return new hdMedication
            {
                Id = id,
                PatientId = 77,
                ChangeType = changeType,
                PackType = "P",
                Drug = new hdDrug { Code = "PAN500", TradeName = "PANADOL", AltName = "paracetamol" },
                zDoseTimes = doseTimes,
            };
        }

        [Fact]
        public void MedsBatchSkipsUnknownChangesAndStopsAtBadDoseTimes()
        {
            hdFacility facility = new hdFacility { Code = "NH1", TimeSlot1 = "08:00", TimeSlot3 = "12:00" };

            // Change types are case-sensitive: neither of these reaches the database.
            List<hdMedication> skipped = new List<hdMedication> { Med("Add", 1, "[]"), Med("removed", 2, "[]") };
            Assert.Null(FredpakManager.SaveMedsChanges(null, skipped, facility, Guid.NewGuid()).Message);

            // Dose times that are not JSON end the batch before the update is written, and the
            // error comes back in the response; the cease after it is never reached.
            string bad = "[{DoseTime:'08:00', Dosage:";
            string expected = Assert.ThrowsAny<Exception>(() => new JavaScriptSerializer().Deserialize<List<hdDose>>(bad)).Message;
            List<hdMedication> batch = new List<hdMedication> { Med("Add", 1, "[]"), Med("update", 3, bad), Med("ceased", 4, null) };
            hdResponse response = FredpakManager.SaveMedsChanges(null, batch, facility, Guid.NewGuid());
            Assert.Equal(expected, response.Message);
        }

        [Fact]
        public void CtgProjectionBecomesATypedTable()
        {
            var rows = new[]
            {
                new { PNUMBER = 12m, PNOTES = (string)null, PURNUMBER = (decimal?)null, ctgpat = true },
                new { PNUMBER = 15m, PNOTES = "DC[AB1]", PURNUMBER = (decimal?)4410m, ctgpat = false },
            };

            DataTable t = PatientManager.LINQResultToDataTable(rows);

            Assert.Equal(typeof(decimal), t.Columns["PURNUMBER"].DataType);
            Assert.Equal(typeof(bool), t.Columns["ctgpat"].DataType);
            Assert.Equal(2, t.Rows.Count);
            Assert.Equal(DBNull.Value, t.Rows[0]["PNOTES"]);
            Assert.Equal(DBNull.Value, t.Rows[0]["PURNUMBER"]);
            Assert.Equal(4410m, t.Rows[1]["PURNUMBER"]);
            Assert.Empty(PatientManager.LINQResultToDataTable(new List<object>()).Columns);
        }
    }
}
