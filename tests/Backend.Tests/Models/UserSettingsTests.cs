/*
 * Saves a pharmacy, loads its PPP and DoseAid config into a UserSettings over the temp folder,
 * sets four keys and saves. A new instance then reloads the same pharmacy by its Guid and reads
 * the keys back. No table is cleared first, so rows from other tests may remain.
 */
using System;
using System.IO;
using Common;
using NorviDor.DatabaseModels;
using NorviDor.DatabaseModels.Services;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// A pharmacy's settings loaded, changed by key and saved.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class UserSettingsTests
    {
        public UserSettingsTests(ModelsDatabase db)
        {
        }

        [Fact]
        public void SettingsSetByKeyAreSavedWithThePharmacyAndLoadedBack()
        {
            var pharmacy = new Pharmacy { Name = "Main St Pharmacy", Phone = "03 9000 0000", PharmacyGuid = Guid.NewGuid(), DoseAidSettingsJson = "{\"cassette\":\"A\",\"printer\":\"\"}" };
            pharmacy.SmartSave();
            string folder = Path.GetTempPath();

            var settings = new UserSettings(folder) { CurrentPharmacy = pharmacy };
            settings.LoadPPPConfig();
            settings.LoadDoseAidConfig();
            settings.Set(CommonConsts.LIST_PATIENT_BY_ROOM, "Y");
            settings.Set(CommonConsts.SETTING_DAA_COMMUNITY_PATIENT_ONLY, "Y");
            settings.Set(CommonConsts.FOIL_MAX_ITEM_PER_BLISTER, "6");
            // "Y" reads back as "True", "maybe" reads back as "False", and "6" is kept as written.
            settings.Set(CommonConsts.PRINT_GENERIC_NAME_FIRST, "maybe");
            settings.Save();

            var reloaded = new UserSettings(folder) { CurrentPharmacy = Pharmacy.FindByGuid(pharmacy.PharmacyGuid) };
            reloaded.LoadPPPConfig();
            reloaded.LoadDoseAidConfig();
            Assert.Equal("True", reloaded.Get(CommonConsts.LIST_PATIENT_BY_ROOM));
            Assert.True(reloaded.IsSortPatientByRoom);
            Assert.Equal("True", reloaded.Get(CommonConsts.SETTING_DAA_COMMUNITY_PATIENT_ONLY));
            Assert.Equal("6", reloaded.Get(CommonConsts.FOIL_MAX_ITEM_PER_BLISTER));
            Assert.Equal("False", reloaded.Get(CommonConsts.PRINT_GENERIC_NAME_FIRST));
            Assert.Equal("A", (string)reloaded.DoseAidConfigurations.Settings["cassette"]);
            // The saved DoseAid JSON has an empty printer, and the reloaded settings are expected
            // to count as incomplete.
            Assert.False(reloaded.IsDoseAidSettingComplete());
            // PharmacyName is read only after loadPharmacySetting.
            reloaded.loadPharmacySetting();
            Assert.Equal("Main St Pharmacy", reloaded.PharmacyName);
        }
    }
}
