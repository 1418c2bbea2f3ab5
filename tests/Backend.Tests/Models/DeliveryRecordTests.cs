/*
 * Checks the queries over delivery and pickup records against the shared test database. The
 * constructor and Dispose both empty the DeliveryRecord table, so each test starts with no such
 * rows and leaves none behind. The patients, facility and user it saves stay in place. The single
 * test saves three records with different times, types and statuses, then checks which IDs each
 * finder returns, in what order, and which display fields come from the related rows.
 */
using System;
using System.Linq;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// The delivery and pickup manifests of patients' packs.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class DeliveryRecordTests : IDisposable
    {
        private readonly ModelsDatabase db;

        public DeliveryRecordTests(ModelsDatabase db)
        {
            this.db = db;
            // Emptying the table first keeps the ID lists asserted below free of rows from earlier
            // tests.
            db.Clear(typeof(DeliveryRecord));
        }

        /// <summary>
        /// The rows refer to patients, facilities and users that other tests empty.
        /// </summary>
        public void Dispose()
        {
            db.Clear(typeof(DeliveryRecord));
        }

        [Fact]
        public void ManifestRecordsAreFoundByStatusTypeAndPatient()
        {
            var oaks = new Facility { Code = "DLV-OAK", Name = "Oaks" };
            oaks.SmartSave();
            var ida = new Patient { Firstname = "Ida", Lastname = "Hall", Facility = oaks };
            ida.SmartSave();
            var jon = new Patient { Firstname = "Jon", Lastname = "Ames", Facility = oaks };
            jon.SmartSave();
            // The SmartSave result is taken as the driver's id. The name checks below expect it
            // shown as "Driver, Ann", last name first.
            int driver = new User { ID = 0, FirstName = "Ann", LastName = "Driver", UserName = "ann.d" }.SmartSave();
            DateTime now = DateTime.Now;

            // The times are spread so the date filters split them: five minutes ago, two days ago,
            // and now.
            var checkedIn = new DeliveryRecord { Patient = ida, RecordTime = now.AddMinutes(-5), Type = DeliveryManifestType.Delivery, Status = DeliveryManifestStatus.Checked, CheckedUserId = driver };
            var failed = new DeliveryRecord { Patient = ida, RecordTime = now.AddDays(-2), Type = DeliveryManifestType.Pickup, Status = DeliveryManifestStatus.Failed };
            var delivered = new DeliveryRecord { Patient = jon, RecordTime = now, Type = DeliveryManifestType.Delivery, Status = DeliveryManifestStatus.Passed, DateDelivered = now, DeliveredUserId = driver };
            checkedIn.SmartSave();
            failed.SmartSave();
            int deliveredId = delivered.SmartSave();

            // Only the Checked and Failed rows are expected, newest first: checkedIn, five minutes
            // old, comes before failed, two days old.
            Assert.Equal(new[] { checkedIn.ID, failed.ID }, DeliveryRecord.FindUnPassed().Select(r => r.ID));
            // With a cutoff one day back, the two-day-old Pickup row falls out, leaving delivered
            // (now) and then checkedIn.
            Assert.Equal(new[] { deliveredId, checkedIn.ID }, DeliveryRecord.FindByType(DeliveryManifestType.Delivery, now.AddDays(-1)).Select(r => r.ID));
            Assert.Equal(2, DeliveryRecord.FindByPatientId(ida.Id).Count);
            Assert.Equal(failed.ID, Assert.Single(DeliveryRecord.FindByPatientId(ida.Id, DeliveryManifestType.Pickup)).ID);
            // Of Ida's two rows, only checkedIn falls on today's date; failed is two days back.
            DeliveryRecord today = Assert.Single(DeliveryRecord.FindByPatientId(ida.Id, null, null, now));
            Assert.Equal("Oaks", today.FacilityName);
            Assert.Equal("Driver, Ann", today.CheckedUserName);
            Assert.EndsWith("Driver, Ann", DeliveryRecord.FindByPatientId(jon.Id).Single().DateDeliveredAndUser);
            Assert.True(DeliveryRecord.IsExistingID(deliveredId));
            Assert.False(DeliveryRecord.IsExistingID(deliveredId + 100));
        }
    }
}
