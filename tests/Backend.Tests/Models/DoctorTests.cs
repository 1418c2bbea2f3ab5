/*
 * Tests importing doctors from rows in a dispensing system's DR column layout, finding them by
 * name, code and pharmacy, and mapping old doctor ids and codes to new ones. Import rows are built
 * in an in-memory DataTable whose column names match the ones SaveDoctor reads. Only DoctorMap is
 * cleared before each test, so the doctor checks are narrowed by pharmacy Guid: a fixed one in the
 * first test and a fresh one in the Z test.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Doctors found, saved and imported from a dispensing system's DR* row; the old-id map.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class DoctorTests
    {
        /// <summary>
        /// Assertions filter on this Guid so that doctors saved by other tests are left out.
        /// </summary>
        private static readonly Guid Pharmacy = new Guid("11111111-2222-3333-4444-555555555555");

        public DoctorTests(ModelsDatabase db)
        {
            db.Clear(typeof(DoctorMap));
        }

        private static DataRow DoctorRow(DataTable t, string code, string last, string first, string phone, string fax, string mobile)
        {
            return t.Rows.Add(code, last, first, "1 High St", "Kew", "VIC", "3101", phone, fax, mobile, "PR123", code.ToLower() + "@clinic.test");
        }

        [Fact]
        public void ImportedDoctorsAreSavedOnceAndFoundByNameAndCode()
        {
            var t = new DataTable();
            foreach (string c in new[] { "DRCODE", "DRSNAME", "DRFNAME", "DRADDRESS", "DRSUBURB", "DRSTATE", "DRPOSTCODE", "DRPHONENO", "DRFAXNO", "DRMOBILE", "DRPRESCNO", "DREMAIL" })
                t.Columns.Add(c);

            Doctor smith = Doctor.SaveDoctor("SM1", DoctorRow(t, "SM1", "Smith", "John", "0390001111", "0390002222", "0400003333"), Pharmacy);
            Doctor.SaveDoctor("JO2", DoctorRow(t, "JO2", "Jones", "Mary", "0390004444", "", ""), Pharmacy);
            // A second save of SM1 with a new phone number is expected to update the first row,
            // not add another.
            Doctor again = Doctor.SaveDoctor("SM1", DoctorRow(t, "SM1", "Smith", "John", "0390009999", "0390002222", "0400003333"), Pharmacy);
            // An empty code makes SaveDoctor return null instead of saving.
            Assert.Null(Doctor.SaveDoctor("", DoctorRow(t, "XX", "Nobody", "", "", "", ""), Pharmacy));

            Assert.Equal(smith.Id, again.Id);
            Doctor saved = Doctor.FindByID(smith.Id);
            Assert.Equal("0390009999", saved.Phone);
            Assert.Equal("0400003333", saved.Mobile);
            // The address is the street, suburb, state and postcode joined with spaces.
            Assert.Equal("1 High St Kew VIC 3101", saved.Address);
            Assert.Equal(new[] { "Jones", "Smith" }, Doctor.FindAll().Where(d => d.PharmacyGuid == Pharmacy).Select(d => d.Lastname));
            // Both parts must match, case-insensitively and in part: "jo" fits John and "SM" fits
            // Smith. Mary Jones fails on the first name.
            Assert.Equal(smith.Id, Assert.Single(Doctor.FindByFirstNameAndLastName("jo", "SM", Pharmacy)).Id);
            // "o" matches John by first name and Jones by last name, and the results are expected
            // in last-name order.
            Assert.Equal(new[] { "Jones", "Smith" }, Doctor.FindByFirstNameOrLastName("o").Where(d => d.PharmacyGuid == Pharmacy).Select(d => d.Lastname));
            Assert.Equal("Mary", Assert.Single(Doctor.FindByExternalCode("JO2", Pharmacy)).Firstname);
            Assert.Empty(Doctor.FindByExternalCode("JO2", Guid.NewGuid()));
            Assert.Equal(2, Doctor.FindByPharmacyGuid(Pharmacy).Length);
            Assert.True(Doctor.IsExistingID(smith.Id));
        }

        [Fact]
        public void ZDispenseDoctorsAreMatchedByPrescriberTypeThenDoctorId()
        {
            var t = new DataTable();
            foreach (string c in new[] { "DRCODE", "DRSNAME", "DRFNAME", "DRPRESCTYP", "DOCTORID" })
                t.Columns.Add(c);
            Guid pharmacy = Guid.NewGuid();
            int id = new Doctor { Lastname = "Brown", ExternalCode = "77", PharmacyGuid = pharmacy }.SmartSave();

            // For the Z system, this row is matched through DRPRESCTYP 77, which equals the saved
            // ExternalCode.
            Doctor byType = Doctor.SaveDoctor("", t.Rows.Add("77", "Brown", "Ann", "77", "5"), pharmacy, DispensingSystem.Z);
            // Here the prescriber type is 1, so the match comes through DOCTORID 77. Both rows
            // resolve to the saved doctor, and the single-row check below shows that no doctor was
            // added.
            Doctor byDoctorId = Doctor.SaveDoctor("", t.Rows.Add("77", "Brown", "Ann", "1", "77"), pharmacy, DispensingSystem.Z);

            Assert.Equal(id, byType.Id);
            Assert.Equal(id, byDoctorId.Id);
            Assert.Single(Doctor.GetDoctors(), d => d.PharmacyGuid == pharmacy);
        }

        [Fact]
        public void OldDoctorIdsAndCodesAreMapped()
        {
            // Map rows take explicit IDs and are written with CreateAndFlush. Both share OldID 10,
            // so FindByOldID should return both.
            new DoctorMap { ID = 1, OldID = 10, NewID = 20, OldDRCode = "OLD10" }.CreateAndFlush();
            new DoctorMap { ID = 2, OldID = 10, NewID = 21, OldDRCode = "OLD11" }.CreateAndFlush();

            Assert.Equal(new[] { 20, 21 }, DoctorMap.FindByOldID(10).Select(m => m.NewID).OrderBy(i => i));
            Assert.Equal(21, DoctorMap.FindByOldCode("OLD11").NewID);
            // A code with no map row gives null.
            Assert.Null(DoctorMap.FindByOldCode("OLD12"));
        }
    }
}
