/*
 * Tests reading the licence row and listing the drug swap mappings. Each test starts from the
 * tables the constructor empties.
 */
using System.Linq;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// The licence row and the small lookup tables.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class LicenseAndLookupTests
    {
        private readonly ModelsDatabase db;

        public LicenseAndLookupTests(ModelsDatabase db)
        {
            this.db = db;
            db.Clear(typeof(License), typeof(MyscriptDrugSwapMapping));
        }

        [Fact]
        public void TheLicenceIsTheFirstRowAndNullWhenThereIsNone()
        {
            // With no licence row, null is returned rather than an exception.
            Assert.Null(License.GetLincense());

            new License { Registration = "REG-0001" }.SmartSave();
            new License { Registration = "REG-0002" }.SmartSave();

            // Of two rows, the first one saved is returned.
            Assert.Equal("REG-0001", License.GetLincense().Registration);
        }

        [Fact]
        public void DrugSwapMappingsAreAllListed()
        {
            Assert.Empty(MyscriptDrugSwapMapping.FindAll());

            // These rows take explicit IDs and are written with CreateAndFlush instead of
            // SmartSave.
            new MyscriptDrugSwapMapping { ID = 1, SolreniaDrugCode = "S100", MyScriptDrugCode = "M100" }.CreateAndFlush();
            new MyscriptDrugSwapMapping { ID = 2, SolreniaDrugCode = "S200", MyScriptDrugCode = "M200" }.CreateAndFlush();

            Assert.Equal(new[] { "M100", "M200" }, MyscriptDrugSwapMapping.FindAll().Select(m => m.MyScriptDrugCode).OrderBy(c => c));
        }
    }
}
