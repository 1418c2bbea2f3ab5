/*
 * Tests the drug usage report, which counts prescriptions per drug over a set of patients, and the
 * bulk update of drug descriptions. Each patient gets one foil, and each prescription is saved
 * against a foil with a drug code, pack type and state. Only Drug is cleared before each test, so
 * the counts are kept to this test's patients by passing only their ids.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using NorviDor.DatabaseModels;
using NorviDor.DatabaseModels.Dto;
using NorviDor.Tools;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// The drug usage report over patients' prescriptions and the description update.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class DrugUsageTests
    {
        public DrugUsageTests(ModelsDatabase db)
        {
            db.Clear(typeof(Drug));
        }

        private static Foil NewFoil(string first, string last)
        {
            var patient = new Patient { Firstname = first, Lastname = last };
            patient.SmartSave();
            var foil = new Foil { Patient = patient, Label = "Regular" };
            foil.SmartSave();
            return foil;
        }

        /// <summary>
        /// The state defaults to New unless a caller passes another, such as "D".
        /// </summary>
        private static void Prescribe(Foil foil, string drugCode, string packType, string state = PrescriptionState.New)
        {
            new Prescription { Foil = foil, DrugCode = drugCode, PackType = packType, State = state }.SmartSave();
        }

        [Fact]
        public void UsageCountsPrescriptionsPerDrugOfTheGivenPatients()
        {
            new Drug { Code = "U1", Name = "Panadol", Genname = "paracetamol", Strength = "500mg" }.SmartSave();
            new Drug { Code = "U2", Name = "Norvasc", Genname = "amlodipine", Strength = "5mg" }.SmartSave();
            new Drug { Code = "U3", Name = "Endone", Genname = "oxycodone", Strength = "5mg" }.SmartSave();
            Foil ann = NewFoil("Ann", "Lee");
            Foil bob = NewFoil("Bob", "Ray");
            Foil cat = NewFoil("Cat", "Moe");
            Prescribe(ann, "U1", "P");
            Prescribe(bob, "U1", "P");
            Prescribe(bob, "U2", "P");
            Prescribe(ann, "U2", "P", "D");
            Prescribe(ann, "U3", "W");
            Prescribe(cat, "U2", "P");

            // For Ann and Bob, U1 has two New P prescriptions, so its count is 2. U2 has Bob's P
            // prescription plus Ann's in state D, and only 1 is counted. U3 is a W pack and does
            // not appear, and Cat's U2 lies outside the ids. Rows are expected sorted by generic
            // name.
            var packed = Drug.GetDrugUsage(new[] { ann.Patient.Id, bob.Patient.Id });
            Assert.Equal(new[] { "amlodipine 5mg Norvasc 1", "paracetamol 500mg Panadol 2" },
                packed.Select(u => string.Join(" ", u.GenericName, u.Strength, u.Brand, u.Usage)));
            // With the flag set, only the W-pack drug, Endone, is expected.
            Assert.Equal("Endone", Assert.Single(Drug.GetDrugUsage(new[] { ann.Patient.Id, bob.Patient.Id }, true)).Brand);
            // An id with no patient behind it gives an empty report.
            Assert.Empty(Drug.GetDrugUsage(new[] { cat.Patient.Id + 100 }));

            // One item: several are sent as one unseparated batch, which only SQL Server runs.
            Drug.UpdateDescription((DbConnection)Utils.GetConnection(), new List<DrugData> { new DrugData { Code = "U2", Description = "white O'Round" } });
            // The apostrophe is expected to come back exactly as given.
            Assert.Equal("white O'Round", Drug.FindByCode2("U2").Description);
        }
    }
}
