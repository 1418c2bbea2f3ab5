using System;
using System.Linq;
using System.Text;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// The pharmacy record and its PPP/DoseAid settings.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class PharmacyTests
    {
        public PharmacyTests(ModelsDatabase db)
        {
            db.Clear(typeof(PharmacySettings), typeof(Pharmacy));
        }

        [Fact]
        public void PharmacySettingsJsonIsSavedInItsOwnRowAndReadBack()
        {
            Guid guid = Guid.NewGuid();
            var main = new Pharmacy { Name = "Main St Pharmacy", PharmacyID = "MSP1", PharmacyGuid = guid, PPPSettingsJson = "{\"ppp\":1}", DoseAidSettingsJson = "{\"cassette\":\"A\"}" };
            int id = main.SmartSave();
            // A pharmacy from before the settings table keeps its JSON in the legacy columns.
            var legacy = new Pharmacy { Name = "Old Town Pharmacy", PharmacyID = "OTP2", PPPSettings = Encoding.UTF8.GetBytes("{\"ppp\":2}") };
            legacy.SmartSave();

            Assert.True((DateTime.UtcNow - main.LastUpdate.Value).TotalMinutes < 1);
            Assert.Equal(id, Pharmacy.FindByGuid(guid).ID);
            Assert.Equal("Old Town Pharmacy", Pharmacy.FindById("OTP2").Name);
            Assert.Null(Pharmacy.FindById("ZZZZ"));
            Assert.Equal(2, Pharmacy.FindAll().Length);
            Assert.NotNull(Pharmacy.First());

            Pharmacy found = Pharmacy.FindByGuid(guid);
            Assert.Equal("{\"ppp\":1}", found.PPPSettingsJson);
            Assert.Equal("{\"cassette\":\"A\"}", found.DoseAidSettingsJson);
            Assert.Equal("{\"ppp\":2}", Pharmacy.FindById("OTP2").PPPSettingsJson);
            Assert.Equal("", Pharmacy.FindById("OTP2").DoseAidSettingsJson);
            // Reading the legacy settings does not undo an edit that is not saved yet.
            var hill = new Pharmacy { Name = "Hill St Pharmacy", PharmacyID = "HSP3", PPPSettings = Encoding.UTF8.GetBytes("{\"ppp\":3}") };
            hill.SmartSave();
            hill.PPPSettingsJson = "{\"ppp\":4}";
            Assert.Equal("{\"ppp\":3}", hill.PPPSettingsJson);
            hill.SmartSave();
            Assert.Equal("{\"ppp\":4}", Pharmacy.FindById("HSP3").PPPSettingsJson);
            PharmacySettings settings = PharmacySettings.FindByPharmacy(found);
            Assert.Equal("{\"ppp\":1}", Encoding.UTF8.GetString(settings.PPPSettingsJson));

            found.DoseAidSettingsJson = "{\"cassette\":\"B\"}";
            found.SmartSave();
            Assert.Equal("{\"cassette\":\"B\"}", Pharmacy.FindByGuid(guid).DoseAidSettingsJson);
            Assert.Equal(settings.ID, PharmacySettings.FindByPharmacy(found).ID);
            Assert.True(PharmacySettings.IsExistingID(settings.ID));
            Assert.False(PharmacySettings.IsExistingID(0));
            // A row of no pharmacy between the two, so that no settings ID can follow its pharmacy's id.
            new PharmacySettings().SmartSave();
            new PharmacySettings { Pharmacy = legacy }.SmartSave();
            // A settings row without PPP settings leaves the legacy ones readable.
            Assert.Equal("{\"ppp\":2}", Pharmacy.FindById("OTP2").PPPSettingsJson);
            Assert.Equal(id, PharmacySettings.FindByPharmacyId(id).Pharmacy.ID);
            Assert.Equal(legacy.ID, PharmacySettings.FindByPharmacyId(legacy.ID).Pharmacy.ID);
        }
    }
}
