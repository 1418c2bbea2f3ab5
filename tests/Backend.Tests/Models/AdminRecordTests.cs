/*
 * Tests three record types in the shared models database. Subscription and its SubscriptionB form
 * are saved and found with FindFirst, along with card checks. VersionInformation.Record keeps one
 * row per computer name. TrackerLog entries are added, found by time range and cleared.
 */
using System;
using System.Linq;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Subscription, workstation version registry, tracker log.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class AdminRecordTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with these three tables
        /// empty and its counts do not depend on the others.
        /// </summary>
        public AdminRecordTests(ModelsDatabase db)
        {
            db.Clear(typeof(Subscription), typeof(VersionInformation), typeof(TrackerLog));
        }

        [Fact]
        public void TheActiveSubscriptionIsFoundAndAnIncompleteCardIsNotValid()
        {
            var old = new Subscription { CustomerName = "Main St Pharmacy", Email = "a@example.org", DateSubscribed = new DateTime(2023, 1, 5), State = "Z" };
            var current = new SubscriptionB { CustomerName = "Main St Pharmacy", Email = "a@example.org", DateSubscribed = new DateTime(2024, 2, 1), PlanId = "GOLD" };
            int oldId = old.SmartSave();
            int currentId = current.SmartSave();

            Assert.NotEqual(oldId, currentId);
            // Subscription.FindFirst returns the SubscriptionB row saved second, not the 2023
            // Subscription.
            Assert.Equal(currentId, Subscription.FindFirst().ID);
            Assert.Equal("GOLD", SubscriptionB.FindFirst().PlanId);
            // Name, email and date suffice for a customer update, but the card check fails until
            // all four card fields below are set.
            Assert.True(current.IsValidForUpdateCustomer);
            Assert.False(current.IsValidWithCreditCard);
            current.ExpiryMonth = "12"; current.ExpiryYear = "27"; current.NameOnCard = "J Cole"; current.CVC = "123";
            Assert.True(current.IsValidWithCreditCard);
        }

        [Fact]
        public void EachWorkstationHasOneVersionRowUpdatedOnEveryLogin()
        {
            var other = new VersionInformation { ComputerName = "PACK-02", AppVersion = "4.0.1", LocalIP = "10.0.0.2", LastLogin = new DateTime(2024, 1, 2), Role = "Packer" };
            other.SmartSave();

            // Both calls write the row for Environment.MachineName. The second updates it rather
            // than adding one, so the count is 2 with PACK-02.
            VersionInformation.Record("4.1.0", "Pharmacist");
            VersionInformation.Record("4.1.1", "Administrator");

            Assert.Equal(2, VersionInformation.FindAll().Length);
            VersionInformation mine = VersionInformation.GetByComputerName(Environment.MachineName);
            Assert.Equal("4.1.1", mine.AppVersion);
            Assert.Equal("Administrator", mine.Role);
            Assert.Equal("4.0.1", VersionInformation.GetByComputerName("PACK-02").AppVersion);
            // An unknown computer name gives null.
            Assert.Null(VersionInformation.GetByComputerName("NO-SUCH-PC"));
        }

        [Fact]
        public void LogEntriesAreAddedFoundByPeriodAndOldOnesCleared()
        {
            DateTime start = DateTime.Now.AddMinutes(-1);
            TrackerLog.AddLog("Import started");
            TrackerLog.AddLog("Import finished");
            var old = new TrackerLog { Date = DateTime.Now.AddDays(-45), Note = "Old import" };
            old.Save();

            // FindAll lists the newer entry first.
            Assert.Equal(new[] { "Import finished", "Import started" }, TrackerLog.FindAll(start, DateTime.Now.AddMinutes(1)).Select(l => l.Note));
            // ClearLog removes the 45-day-old entry and keeps the two just added.
            TrackerLog.ClearLog();
            Assert.Equal(2, TrackerLog.FindAll(DateTime.Now.AddDays(-60), DateTime.Now.AddMinutes(1)).Length);
            Assert.Empty(TrackerLog.FindAll(DateTime.Now.AddDays(1), DateTime.Now.AddDays(2)));
        }
    }
}
