/*
 * Checks the Prescription model against the shared models database: saving and the lookups that
 * find saved rows, the rules that decide on which days a course is packed, and the text shown for
 * doses, route and frequency. The constructor empties the Prescription table before each test.
 * NewFoil saves a facility, a patient and a foil as a chain that the tests hang prescriptions on,
 * and VpbTests reuses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Prescriptions stored and found, schedule and frequency rules, dose and label text.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class PrescriptionTests
    {
        public PrescriptionTests(ModelsDatabase db)
        {
            // xUnit builds a new instance for each test, so each test starts with no
            // prescriptions; patients, facilities and foils are not cleared here and pile up
            // between tests.
            db.Clear(typeof(Prescription));
        }

        /// <summary>
        /// Each object is saved before the object that points to it: facility, then patient, then
        /// foil. The last name lets callers tell the patients apart.
        /// </summary>
        internal static Foil NewFoil(string lastname)
        {
            var fac = new Facility { Name = "Rose Court", Code = "RC" };
            fac.SmartSave();
            var pat = new Patient { Firstname = "Ann", Lastname = lastname, Facility = fac };
            pat.SmartSave();
            var foil = new Foil { Patient = pat };
            foil.SmartSave();
            return foil;
        }

        [Fact]
        public void SavedPrescriptionsAreFoundByIdFoilAndDrugCode()
        {
            Foil foil = NewFoil("Lee");
            var amox = new Prescription { Foil = foil, DrugCode = "AMOX", DrugName = "Amoxil", Dose1 = 1 };
            var pana = new Prescription { Foil = foil, DrugCode = "PANA", DrugName = "Panadol", Dose1 = 2, Dose3 = 2 };
            int amoxId = amox.SmartSave();
            int panaId = pana.SmartSave();

            // Saving again after changing Dose3 must update the same row: FindById then reads 1,
            // and FoilPrescriptions still yields only the two ids.
            pana.Dose3 = 1;
            pana.SmartSave();

            Assert.Equal(1, Prescription.FindById(panaId).Dose3);
            Assert.Equal("Amoxil", Prescription.FindByIdCaching(amoxId).DrugName);
            Assert.Equal(new[] { amoxId, panaId }, Prescription.FoilPrescriptions(foil.Id).Select(p => p.Id).OrderBy(i => i));
            Assert.Equal(panaId, Assert.Single(Prescription.FindByDrugCode("PANA")).Id);
            Assert.Equal(2, Prescription.FindPrescriptionByFoil(foil).Length);
            Assert.Equal(amoxId, Assert.Single(Prescription.FindPrescriptionByFoils(new List<int> { foil.Id }, "AMOX", false)).Id);
            Assert.Equal(new[] { "AMOX", "PANA" }, Prescription.FindDrugCodesByPatientId(foil.Patient.Id).OrderBy(c => c));
            Assert.Equal(new[] { amoxId, panaId }, Prescription.FindByIds(new List<int> { amoxId, panaId }).Select(p => p.Id).OrderBy(i => i));
            Assert.True(Prescription.IsExistingID(amoxId));
            // A missing id is handled three ways: IsExistingID gives false, GetById gives null,
            // and FindById throws.
            Assert.False(Prescription.IsExistingID(panaId + 100));
            Assert.Null(Prescription.GetById(panaId + 100));
            Assert.ThrowsAny<Exception>(() => Prescription.FindById(panaId + 100));
        }

        [Fact]
        public void EveryTwoWeeksCourseHasPackDaysOnlyInItsOnWeeks()
        {
            Foil foil = NewFoil("Hart");
            // 2024-03-04 is a Monday, so day offsets map straight to weekdays.
            var start = new DateTime(2024, 3, 4); // a Monday
            var p = new Prescription
            {
                Foil = foil, DrugCode = "MTX", Freq = "EVERY_X_WEEKS", FreqXWeek = 2,
                ShortcourseStart = start, ShortcourseEnd = start.AddDays(60),
                Methotrexate = 1, Indication = "psoriasis", Swapped = true, NrmcScript = true
            };

            // With FreqXWeek 2 counted from the start, weeks 0, 2, 4 are on and the weeks between
            // are off: day 14 is packed and day 7 is not.
            Assert.True(p.IsOnThisDay(start.AddDays(14)));
            Assert.False(p.IsOnThisDay(start.AddDays(7)));
            Assert.True(p.HasPackDay(start, start.AddDays(7)));
            // The window from day 7 to day 14 reports no pack day although day 14 is one, so that
            // end bound does not count as inside the window.
            Assert.False(p.HasPackDay(start.AddDays(7), start.AddDays(14)));
            // From day 1 the next packed day is skipped forward over the off week to day 14.
            Assert.Equal(start.AddDays(14), p.CalculateStartDate(start.AddDays(1)));
            // There are seven positions from Monday, each a letter or an underscore followed by a
            // dot; only Monday shows because the course started on a Monday.
            Assert.Equal("M._._._._._._.", p.WeekdaysDescription(start));
            Assert.Equal("Every 2 weeks", p.FrequencyDescription);
            // The clone keeps the frequency, the on-week rule and the methotrexate, indication,
            // swapped and NRMC flags.
            Prescription copy = p.Clone();
            Assert.Equal("Every 2 weeks", copy.FrequencyDescription);
            Assert.False(copy.HasPackDay(start.AddDays(7), start.AddDays(14)));
            Assert.Equal(new object[] { (short)1, "psoriasis", true, true }, new object[] { copy.Methotrexate, copy.Indication, copy.Swapped, copy.NrmcScript });
            // The course counts from ShortcourseStart through ShortcourseEnd inclusive: day 60 is
            // still active, while day 61 and the day before the start are both out.
            Assert.False(p.hasExpiredOrCeasedOnThisDay(start.AddDays(60)));
            Assert.True(p.hasExpiredOrCeasedOnThisDay(start.AddDays(61)));
            Assert.True(p.hasExpiredOrCeasedOnThisDay(start.AddDays(-1)));
        }

        [Fact]
        public void SetDaysFollowTheWeekdayFlagsAndThePatientsSuspension()
        {
            Foil foil = NewFoil("Moss");
            var start = new DateTime(2024, 3, 4); // a Monday
            // Packing is suspended for days 7 to 9, so Monday day 7 is skipped even though Mon is
            // set.
            foil.Patient.SuspendPackingFromDate = start.AddDays(7);
            foil.Patient.SuspendPackingToDate = start.AddDays(9);
            var p = new Prescription { Foil = foil, DrugCode = "WARF", Freq = "SET_DAYS", Mon = true, Wed = true, ShortcourseStart = start };

            // Day 2 (Wednesday) is packed and day 1 (Tuesday) is not; day 14 is a Monday after the
            // suspension, so packing resumes.
            Assert.True(p.IsOnThisDay(start.AddDays(2)));
            Assert.False(p.IsOnThisDay(start.AddDays(1)));
            Assert.False(p.IsOnThisDay(start.AddDays(7)));
            Assert.True(p.IsOnThisDay(start.AddDays(14)));
            Assert.Equal("Mon,Wed", p.GetSpecificDaysDescription());
            Assert.Equal("M._.W._._._._.", p.WeekdaysDescription(start));
            // A SET_DAYS course is not daily even when it runs on several weekdays.
            Assert.False(p.IsDailyMedication);
        }

        [Fact]
        public void DosesPrintWithFractionGlyphsOnlyForWholeFractions()
        {
            // Fractional parts of .25, .5 and .75 become ¼, ½ and ¾ glyphs, zero prints as an
            // empty string, and other fractions such as 2.55 print as decimals.
            Assert.Equal("2½", Prescription.doseStr(2.5));
            Assert.Equal("¼", Prescription.doseStr(0.25));
            Assert.Equal("1¾", Prescription.doseStr(1.75));
            Assert.Equal("", Prescription.doseStr(0));
            Assert.Equal("2.55", Prescription.doseStr(2.55));
            // The glyphs parse back to numbers. With the second argument true, 2½ yields 3 rather
            // than 2.5, and text that is not a number yields 0.
            Assert.Equal(2.75, Prescription.DoseStrToD("2¾"));
            Assert.Equal(3, Prescription.DoseStrToD("2½", true));
            Assert.Equal(0, Prescription.DoseStrToD("two"));

            // This prescription is never saved. Route PO reads as Oral, and with no Freq set the
            // frequency reads Daily.
            var p = new Prescription { DrugCode = "LACT", Dose1 = 1.5, Route = "PO" };
            Assert.Equal("1½", p.Dose1z);
            Assert.Equal("Oral", p.RouteDescription);
            Assert.Equal("Daily", p.FrequencyDescription);
        }
    }
}
