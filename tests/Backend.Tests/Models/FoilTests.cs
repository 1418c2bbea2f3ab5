/*
 * Tests foils: saving and finding them, their smart flags and headings, timeslot sorting, grouping
 * prescriptions into packs, and pack status worked out from packing history. It uses PatientTests'
 * static helpers NewPatient, NewFoil and Med. Each constructor run clears the tables through
 * PatientTests.Clear and creates one patient, Ann, at a new facility. Packing status comes from
 * VPB_History rows matched on patient number, drug code and date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using NorviDor.DatabaseModels;
using NorviDor.Tools;
using Xunit;
using static Backend.Tests.Models.PatientTests;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Foils, their packs and labels, and whether they were packed.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class FoilTests
    {
        /// <summary>
        /// Set fresh for every test, because xUnit builds a new class instance for each one.
        /// </summary>
        private readonly Patient ann;

        public FoilTests(ModelsDatabase db)
        {
            PatientTests.Clear(db);
            var rose = new Facility { Name = "Rose Court" };
            rose.SmartSave();
            ann = NewPatient("Ann", "Smith", rose);
        }

        [Fact]
        public void FoilsAreSavedFoundAndTheirTimeslotsSorted()
        {
            Foil first = NewFoil(ann, "Foil 1", Med("M2PAN", "P", 1, 2));
            first.Heading1 = "Noon";
            first.Heading2 = "Breakfast";
            // The foil is marked smart with manual packing, and the read-back below expects
            // IsSmartAutomaticPack to be false.
            first.SetAsSmartFoil();
            first.SetSmartManualPack();
            first.SmartSave();
            Foil second = NewFoil(ann, "Foil 2");
            // An inactive foil: PatientFoils is expected to return only the first foil, and
            // FindFoilData reports true and then false.
            second.Status = false;
            second.SmartSave();

            Assert.Equal(new[] { first.Id, second.Id }, Foil.FindByPatientId(ann.Id).Select(f => f.Id).OrderBy(i => i));
            Assert.Equal(first.Id, Assert.Single(Foil.FindByPatientFoilType(ann.Id, FoilTypes.Smart)).Id);
            Foil found = Foil.FindById(first.Id);
            Assert.True(found.IsSmartFoil && found.IsSmartManualPack && !found.IsSmartAutomaticPack);
            // For a missing id, FindById returns null rather than throwing.
            Assert.Null(Foil.FindById(second.Id + 1000));
            Assert.Same(first, Foil.FindByIdCaching(first.Id));
            Assert.Equal("Foil 1", Assert.Single(Foil.PatientFoils(ann.Id)).Label);
            Assert.Equal(new[] { true, false }, Foil.FindFoilData(ann.Id).OrderBy(f => f.FoilId).Select(f => f.Status));
            Assert.True(Foil.IsExistingID(second.Id));
            // sHeading cuts headings to seven characters: "Breakfast" becomes "Breakfa", while
            // "Noon" stays whole.
            Assert.Equal("Noon", found.sHeading1);
            Assert.Equal("Breakfa", found.sHeading2);

            // Sorting puts the headings in alphabetical order and carries each dose with its
            // heading. Med set Noon to 1 in slot one and Breakfast to 2 in slot two. After the
            // sort, Breakfast is in slot two and Noon in slot four, giving doses 0, 2, 0, 1.
            Foil.SortTimeslot(found);
            Foil sorted = Foil.FindById(first.Id);
            Assert.Equal(new[] { "Bedtime", "Breakfast", "Evening", "Noon" }, new[] { sorted.Heading1, sorted.Heading2, sorted.Heading3, sorted.Heading4 });
            Prescription moved = (Prescription)Assert.Single(sorted.Prescriptions);
            Assert.Equal(new[] { 0.0, 2.0, 0.0, 1.0 }, new[] { moved.Dose1, moved.Dose2, moved.Dose3, moved.Dose4 });

            // Removes every one of Ann's foils.
            Foil.DeleteAllByPatientID(ann.Id);
            Assert.Empty(Foil.FindByPatientId(ann.Id));
        }

        [Fact]
        public void CheckingSheetPacksFollowTheTimeslotsAndPackTypes()
        {
            Prescription noDescription = Med("M2ATO", "P", 1);
            Prescription unknownDescription = Med("M2MET", "P", 2);
            Foil foil = NewFoil(ann, "Foil 1", Med("M2PAN", "P", 1, 1), noDescription, unknownDescription, Med("M2LAC", "U", 0, 0), Med("M2PAR", "W", 1));
            new Drug { Code = "M2ATO", Name = "Atorvastatin 20mg", Genname = "atorvastatin", Description = "white round" }.SmartSave();
            new Drug { Code = "M2MET", Name = "Metformin 500mg", Genname = "metformin" }.SmartSave();

            // The three P items with a first dose form the REGULAR Morning pack. Only M2PAN has a
            // second dose, so Noon holds one item. The W item forms the PRN pack, and the U item
            // with zero doses is in no pack.
            List<FoilPack> packs = Foil.FindById(foil.Id).FoilTimeslotPacksRequired();
            Assert.Equal(new[] { "REGULAR Morning 3", "REGULAR Noon 1", "PRN PRN 1" }, packs.Select(p => p.PackType + " " + p.PackName + " " + p.Prescriptions.Count));
            // Morning total is 1 + 1 + 2 = 4, and the noon total is M2PAN's single dose.
            Assert.Equal(4, foil.TotalMorningDose);
            Assert.Equal(1, foil.TotalNoonDose);

            // The drugs are saved after the foil, so descriptions are looked up at check time.
            // M2ATO's description is copied onto its prescription, and M2MET, saved without one,
            // is the only code expected in the returned set.
            HashSet<string> missing = Foil.CheckDrugDescription(new List<Foil> { Foil.FindById(foil.Id) });
            Assert.Equal("M2MET", Assert.Single(missing));
            Assert.Equal("white round", Prescription.FindById(noDescription.Id).Description);
        }

        [Fact]
        public void PackStatusCountsTheFoilsItemsPackedToday()
        {
            var packer = new User { ID = 0, UserName = "packer1" };
            packer.SmartSave();
            Prescription warfarin = Med("M2WAR", "P", 1);
            warfarin.Warfarin = true;
            Foil foil = NewFoil(ann, "Foil 1", Med("M2PAN", "P", 1), Med("M2ATO", "P", 1), warfarin);
            DateTime today = DateTime.Today;
            // Today's history covers M2PAN and M2WAR. M2ATO's packing was three days ago, so it
            // does not count for today.
            foreach (string code in new[] { "M2PAN", "M2WAR" })
                new VPB_History { TransType = Consts.VPB_PACKING, PatientNumber = ann.Id, DrugCode = code, TransactionDate = today, UpdateUserID = packer.ID }.SmartSave();
            new VPB_History { TransType = Consts.VPB_PACKING, PatientNumber = ann.Id, DrugCode = "M2ATO", TransactionDate = today.AddDays(-3), UpdateUserID = packer.ID }.SmartSave();

            foil = Foil.FindById(foil.Id);
            DateTime last = Consts.EmptyDate;
            User who = null;
            // The regular items are M2PAN and M2ATO, and only M2PAN was packed today. The ref
            // arguments return the last packing date and the packing user.
            Assert.Equal(FoilPackStatus.PartiallyPacked, foil.GetRegularPackStatus(today, ref last, ref who));
            Assert.Equal(today, last);
            Assert.Equal("packer1", who.UserName);
            // The warfarin item alone, packed today, counts as fully packed.
            Assert.Equal(FoilPackStatus.FullPacked, foil.GetWarfarinPackStatus(today, ref last, ref who));
            // The foil has no PRN items, so it is EmptyFoil.
            Assert.Equal(FoilPackStatus.EmptyFoil, foil.GetPRNPackStatus(today, ref last, ref who));
            Assert.Equal(FoilPackStatus.PartiallyPacked, foil.GetRegularPackStatusForMypak(today, ref who));
            // Tomorrow no regular item has history, so the foil is not packed.
            Assert.Equal(FoilPackStatus.NotPacked, foil.GetRegularPackStatusForMypak(today.AddDays(1), ref who));
            Assert.Equal(FoilPackStatus.FullPacked, foil.GetWarfarinPackStatusForMypak(today, ref who));
        }
    }
}
