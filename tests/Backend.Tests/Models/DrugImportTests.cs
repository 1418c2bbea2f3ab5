/*
 * Tests how an import row from a dispensing system is matched to a catalogue drug, or added as a
 * new one. Three drugs, two barcodes and one foreign-code mapping are saved first. Rows from a
 * DataTable with the import's column names are then passed to FindDrugByOtherMeans, each one aimed
 * at a single route: barcode, register number, mapping, or no match, which adds the drug.
 */
using System.Data;
using System.Linq;
using Common;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Matching a dispensing system's import row to a drug, or adding it.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class DrugImportTests
    {
        public DrugImportTests(ModelsDatabase db)
        {
            db.Clear(typeof(DrugAPN), typeof(LotsDrugMapping), typeof(Drug));
        }

        private static DataRow Row(DataTable t, string code, string barcode, string austr, string sigs, string desc = "")
        {
            // Values follow the column order: code, barcode, register number, directions,
            // description, alternate description, strength, pack size, form, schedule.
            return t.Rows.Add(code, barcode, austr, sigs, desc, "generic of " + desc, "10mg", "28", "Tablet", "4");
        }

        [Fact]
        public void ImportRowsAreMatchedByBarcodeRegisterNumberOrMappingElseAdded()
        {
            new Drug { Code = "I1", Name = "Lipitor", Genname = "atorvastatin", Austr = "5001" }.SmartSave();
            new Drug { Code = "I2", Name = "Norvasc", Genname = "amlodipine", Austr = "5002" }.SmartSave();
            new Drug { Code = "I3", Name = "Zoloft", Genname = "sertraline" }.SmartSave();
            new DrugAPN { Code = "I1", APN = "93000011" }.SmartSave();
            new DrugAPN { Code = "I2", APN = "93000022" }.SmartSave();
            new LotsDrugMapping { DispensingSystem = (int)DispensingSystem.Lots_SQL, ForeignDrugCode = "L77", DrugCode = "I3" }.CreateAndFlush();

            var t = new DataTable();
            foreach (string c in new[] { "SDRUGCODE", "BARCODE", "AUSTR", "SSIGS", "SDRUGDESC", "SALTDESC", "STRENGTH", "PACKSIZE", "FORM", "SCHEDULE" })
                t.Columns.Add(c);

            // A barcode match also copies the row's SSIGS onto the found drug's Direction, as the
            // next line checks.
            Assert.Equal("I1", Drug.FindDrugByOtherMeans(Row(t, "X1", "93000011", "", "Take one at night"), DispensingSystem.Z).Code);
            Assert.Equal("Take one at night", Drug.FindByCode2("I1").Direction);
            // The barcode list is comma-separated and searched item by item: 123 misses, and
            // 93000022 finds I2.
            Assert.Equal("I2", Drug.FindDrugByOtherMeans(Row(t, "X2", "123,93000022", "", ""), DispensingSystem.Z).Code);
            Assert.Equal("I2", Drug.FindDrugByOtherMeans(Row(t, "X3", "", "5002", ""), DispensingSystem.Z).Code);
            // For Lots_SQL, the foreign code goes through LotsDrugMapping: L77 maps to I3.
            Assert.Equal("I3", Drug.FindDrugByOtherMeans(Row(t, "L77", "", "", ""), DispensingSystem.Lots_SQL).Code);
            Assert.Equal("I3", Drug.FindDrugByOtherMeans("L77", "", DispensingSystem.Lots_SQL).Code);

            // No route matches N1, so it is added under the row's code with the description as its
            // name. Both barcodes are kept in APNList as -9311-9322-, with hyphens around each
            // one, and either barcode then finds it.
            Drug added = Drug.FindDrugByOtherMeans(Row(t, "N1", "9311,9322", "", "Take two daily", "Crestor"), DispensingSystem.Z);
            Assert.Equal("Crestor", Drug.FindByCode2("N1").Name);
            Assert.Equal("Take two daily", Drug.FindByCode2("N1").Direction);
            Assert.Equal("-9311-9322-", added.APNList);
            Assert.Equal("N1", Drug.FindByAPN("9322").Code);
            // A row with no code and no other match returns null and adds nothing.
            Assert.Null(Drug.FindDrugByOtherMeans(Row(t, "", "", "", "", "Unknown"), DispensingSystem.Z));

            Assert.Equal("I3", Drug.FindOrAddNewDrug("I3", "Zoloft", "sertraline").Code);
            Drug created = Drug.FindOrAddNewDrug("N2", "Lasix", "frusemide", "40mg", "white", "round", "L40");
            // The description comes from the last three arguments in the order shape, colour,
            // marking.
            Assert.Equal("round white L40", Drug.FindByCode2("N2").Description);
            Assert.True(Drug.IsExistingID(created.Id));
        }
    }
}
