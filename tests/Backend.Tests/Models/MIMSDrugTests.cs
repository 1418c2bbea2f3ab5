/*
 * Tests listing the MIMS catalogue and finding entries by a full name made of product name,
 * strength and unit.
 */
using System.Linq;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// The MIMS reference catalogue.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class MIMSDrugTests
    {
        public MIMSDrugTests(ModelsDatabase db)
        {
            db.Clear(typeof(MIMSDrug));
        }

        private static MIMSDrug NewMims(string product, string name, string strength, int form)
        {
            // Every entry shares the maker, unit, pack, item and sort codes, so entries differ
            // only in product code, name, strength and form code.
            var d = new MIMSDrug { Productcode = product, Mancode = "M1", Productname = name, Form = "tab", Nominalstrength = strength, Strengthunitcode = "mg", Formcode = form, Packcode = 1, Itemcode = 2, Acsort = 3 };
            d.CreateAndFlush();
            return d;
        }

        [Fact]
        public void CatalogueDrugsAreListedAndFoundByFullName()
        {
            NewMims("123", "Panadol", "500", 1);
            NewMims("124", "Panadol", "665", 2);
            NewMims("200", "Norvasc", "5", 1);

            Assert.Equal(new[] { "Norvasc", "Panadol", "Panadol" }, MIMSDrug.FindAll().Select(d => d.Productname).OrderBy(n => n));
            // "Panadol 665 mg" matches product 124's name, strength and unit. Its Code is expected
            // to be the product code padded to five digits followed by BABC.
            MIMSDrug found = Assert.Single(MIMSDrug.FindDrugsByName("Panadol 665 mg"));
            Assert.Equal("00124BABC", found.Code);
            // A name containing an apostrophe is expected to find nothing, without throwing.
            Assert.Empty(MIMSDrug.FindDrugsByName("Panadol's 500 mg"));
        }
    }
}
