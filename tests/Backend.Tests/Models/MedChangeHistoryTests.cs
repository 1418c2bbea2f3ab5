/*
 * Tests recording a patient's medication changes and reading them back, plus the per-patient
 * profile comments. MedChangeHistory.Save takes the old and new prescription, a state constant, a
 * comment and the user. SaveManualNote adds a free-text note for a patient. The history is then
 * queried by patient, by state and by date range, and finally deleted.
 */
using System;
using System.Linq;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// The history of a patient's medication changes and the profile comments.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class MedChangeHistoryTests
    {
        [Fact]
        public void ChangesAreRecordedFoundByDateAndDeleted()
        {
            var user = new User { ID = 0, FirstName = "Eve", LastName = "Chemist", UserName = "eve" };
            user.SmartSave();
            var patient = new Patient { Firstname = "Ida", Lastname = "Hall" };
            patient.SmartSave();
            var foil = new Foil { Patient = patient, Label = "Regular" };
            var panadol = new Prescription { Foil = foil, DrugCode = "C1", DrugName = "Panadol", Dir = "one daily" };
            var panamax = new Prescription { Foil = foil, DrugCode = "C2", DrugName = "Panamax", Dir = "one daily" };

            // Four calls are expected to give five rows: two have state MNL, and one row has the
            // drug-change comment with drug code C2.
            MedChangeHistory.Save(null, panadol, MedChangeHistory.NEW, "started", user);
            MedChangeHistory.Save(panadol, panamax, MedChangeHistory.UPDATE, "changed brand", user);
            MedChangeHistory.Save(panamax, panamax, MedChangeHistory.DELETE, "stopped", null);
            MedChangeHistory.SaveManualNote("Family asked to pause", patient, user);

            MedChangeHistory[] changes = MedChangeHistory.Changes(patient);
            Assert.Equal(new[] { "D", "MNL", "MNL", "N", "U" }, changes.Select(c => c.State).OrderBy(s => s));
            Assert.Contains(changes, c => c.Comments == MedChangeHistory.CommentDrugChange && c.Dcode == "C2");
            // With no old prescription, OldValue is stored as {}.
            Assert.Equal("{}", changes.Single(c => c.State == MedChangeHistory.NEW).OldValue);
            Assert.Contains("Panamax", changes.Single(c => c.State == MedChangeHistory.UPDATE).NewValue);
            // Removes is expected to return only the DELETE row.
            Assert.Equal("stopped", Assert.Single(MedChangeHistory.Removes(patient)).Comments);
            // Both bounds are the current UTC time, yet all five rows saved moments earlier are
            // found. So the range is expected to cover whole days.
            Assert.Equal(5, MedChangeHistory.FindByDate(DateTime.UtcNow, DateTime.UtcNow, patient).Length);
            Assert.Empty(MedChangeHistory.FindByDate(DateTime.UtcNow.AddDays(-3), DateTime.UtcNow.AddDays(-2), patient));
            Assert.False(MedChangeHistory.IsExistingPatIdHasSwapped(patient.Id));

            // Deleting removes every history row for the patient.
            MedChangeHistory.DeletePatientChanges(patient);
            Assert.Empty(MedChangeHistory.GetChangesByPatient(patient.Id));
        }

        [Fact]
        public void ProfileCommentsAreKeptPerPatient()
        {
            var first = new MedProfileComment { PatientID = 501, DrugCode = "C1", Comments = "Crush tablets" };
            first.SmartSave();
            new MedProfileComment { PatientID = 501, Comments = "Lives alone" }.SmartSave();
            new MedProfileComment { PatientID = 502, Comments = "Other patient" }.SmartSave();
            first.Comments = "Crush tablets, mix with jam";
            // Saving first again updates its row rather than adding one, so patient 501 keeps two
            // comments.
            first.SmartSave();

            Assert.Equal(new[] { "Crush tablets, mix with jam", "Lives alone" },
                MedProfileComment.FindByPatientId(501).Select(c => c.Comments).OrderBy(c => c));
            // A patient with no comments gives an empty result.
            Assert.Empty(MedProfileComment.FindByPatientId(503));
        }
    }
}
